using System;
using System.Collections.Generic;
using System.Reflection;

namespace UReact
{
	/// <summary>A field's change handler, from its [ChangeHandler] attribute.</summary>
	public class ViewFieldChangeHandler
	{
		public string ViewField;
		public string ChangeHandlerName;
		public bool TriggerImmediately;
	}

	/// <summary>
	/// What the framework needs to know of a view class, read once by reflection: its action fields
	/// (ViewActionFields are those named after an input event), its ViewField fields, its change
	/// handlers, the fields a layout may not set and the components its views get.
	/// </summary>
	public class ViewTypeData
	{
		public string ViewTypeName;
		public Type ViewType;
		public List<string> ActionFields = new List<string>();
		public List<string> ViewActionFields = new List<string>();
		public List<FieldInfo> ViewFields = new List<FieldInfo>();
		public List<ViewFieldChangeHandler> ViewFieldChangeHandlers = new List<ViewFieldChangeHandler>();
		public List<string> NotSetFromXmlFields = new List<string>();
		public List<Type> AddComponents = new List<Type>();

		public ViewTypeData(Type type)
		{
			ViewType = type;
			ViewTypeName = type.Name;
			foreach (FieldInfo field in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
			{
				EventTriggerType trigger;
				if (field.FieldType == typeof(ViewAction))
				{
					ActionFields.Add(field.Name);
					if (Enum.TryParse(field.Name, out trigger))
						ViewActionFields.Add(field.Name);
				}
				if (typeof(ViewFieldBase).IsAssignableFrom(field.FieldType))
					ViewFields.Add(field);
				ChangeHandlerAttribute changeHandler = (ChangeHandlerAttribute)Attribute.GetCustomAttribute(field, typeof(ChangeHandlerAttribute));
				if (changeHandler != null)
					ViewFieldChangeHandlers.Add(new ViewFieldChangeHandler { ViewField = field.Name, ChangeHandlerName = changeHandler.Name, TriggerImmediately = changeHandler.TriggerImmediately });
				if (field.IsDefined(typeof(NotSetFromXmlAttribute), true) || field.IsDefined(typeof(StaticDataFieldAttribute), true))
					NotSetFromXmlFields.Add(field.Name);
			}
			// The class's own components first, so a Label's UILabel is the UIWidget that View asks for.
			for (Type t = type; t != typeof(UnityEngine.MonoBehaviour); t = t.BaseType)
				foreach (AddComponentAttribute addComponent in t.GetCustomAttributes(typeof(AddComponentAttribute), false))
					AddComponents.Add(addComponent.ComponentType);
		}

		/// <summary>Field names map to themselves.</summary>
		public string GetMappedViewField(string viewField)
		{
			return viewField;
		}
	}

	/// <summary>The type data of every view class in the game, by class name.</summary>
	public class ViewData
	{
		private Dictionary<string, ViewTypeData> _viewTypeData = new Dictionary<string, ViewTypeData>();

		public ViewData()
		{
			foreach (Type type in typeof(View).Assembly.GetTypes())
				if (typeof(View).IsAssignableFrom(type))
					_viewTypeData[type.Name] = new ViewTypeData(type);
		}

		public ViewTypeData GetViewTypeData(string viewTypeName)
		{
			return _viewTypeData.Get(viewTypeName);
		}
	}
}
