using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace UReact
{
	/// <summary>
	/// An action of a view, bound in a layout to handlers. One named after an input event (Click,
	/// Drag, Press, Touch...) is raised by that NGUI event.
	/// </summary>
	public class ViewAction
	{
		public string Name;
		public EventTriggerType EventTriggerType;
		private List<ViewActionEntry> _entries = new List<ViewActionEntry>();

		public ViewAction(string name)
		{
			Name = name;
			Enum.TryParse(name, out EventTriggerType);
		}

		public void AddEntry(ViewActionEntry entry)
		{
			_entries.Add(entry);
		}

		public void Trigger(Views.ActionData data)
		{
			foreach (ViewActionEntry entry in _entries.ToArray())
				entry.Invoke(data);
		}
	}

	/// <summary>
	/// A handler of an action: the method of that name on the layout root (public or not), given the
	/// action data when it takes a parameter. A throwing handler is logged.
	/// </summary>
	public class ViewActionEntry
	{
		public string ViewActionFieldName;
		public string ViewActionHandlerName;
		public View ComponentParentView;
		public View SourceView;

		public void Invoke(Views.ActionData data)
		{
			try
			{
				MethodInfo method = ComponentParentView.GetType().GetMethod(ViewActionHandlerName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
				method.Invoke(ComponentParentView, method.GetParameters().Length == 0 ? null : new object[] { data });
			}
			catch (Exception ex)
			{
				Debug.LogError(string.Format("[UReact] {0}: Exception thrown in view action handler \"{1}.{2}()\": {3}", SourceView ? SourceView.name : "", ComponentParentView.ViewTypeName, ViewActionHandlerName, Utils.GetError(ex)));
			}
		}
	}
}

namespace UReact.Views
{
	public class ActionData
	{
		public GameObject go;
	}

	public class VoidActionData : ActionData
	{
	}

	public class Vector2ActionData : ActionData
	{
		public Vector2 delta;
	}

	public class FloatActionData : ActionData
	{
		public float delta;
	}

	public class BoolActionData : ActionData
	{
		public bool state;
	}

	public class KeyCodeActionData : ActionData
	{
		public KeyCode key;
	}

	public class GameObjectActionData : ActionData
	{
		public GameObject draggedObject;
	}

	public class EnabledChangedActionData : ActionData
	{
		public bool Enabled;
	}
}
