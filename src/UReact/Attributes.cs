using System;

namespace UReact
{
	/// <summary>Marks a view class that belongs to the framework itself.</summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class InternalViewAttribute : Attribute
	{
	}

	/// <summary>A component the presenter adds to every view of the class (and of its subclasses).</summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class AddComponentAttribute : Attribute
	{
		public Type ComponentType;

		public AddComponentAttribute(Type componentType)
		{
			ComponentType = componentType;
		}
	}

	/// <summary>
	/// The view method that runs when the field changes: queued to the view's next LateUpdate, or
	/// run at once when triggerImmediately is set.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)]
	public class ChangeHandlerAttribute : Attribute
	{
		public string Name;
		public bool TriggerImmediately;

		public ChangeHandlerAttribute(string name, bool triggerImmediately = false)
		{
			Name = name;
			TriggerImmediately = triggerImmediately;
		}
	}

	/// <summary>A field that a layout may not set.</summary>
	[AttributeUsage(AttributeTargets.Field)]
	public class NotSetFromXmlAttribute : Attribute
	{
	}

	/// <summary>A field holding data set in code or the editor (a curve), not converted from a string.</summary>
	[AttributeUsage(AttributeTargets.Field)]
	public class StaticDataFieldAttribute : Attribute
	{
	}
}
