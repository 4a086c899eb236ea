using System.Collections.Generic;
using System.Reflection;
using System.Text.RegularExpressions;

namespace UReact
{
	/// <summary>Told when the value of the view field it is registered on changes.</summary>
	public abstract class ValueObserver
	{
		public abstract void Notify(ViewFieldData viewFieldData, List<ViewFieldData> callstack);
	}

	/// <summary>A binding source: a view field, read negated when the binding says "!".</summary>
	public class ViewFieldBindingSource
	{
		public ViewFieldData ViewFieldData;
		public bool IsNegated;

		public ViewFieldBindingSource(ViewFieldData viewFieldData, bool isNegated)
		{
			ViewFieldData = viewFieldData;
			IsNegated = isNegated;
		}

		public object GetValue()
		{
			bool hasValue;
			object value = ViewFieldData.GetValue(out hasValue);
			if (IsNegated)
				return !(bool)ValueConverter.Convert(value, typeof(bool));
			return value;
		}
	}

	/// <summary>
	/// Sets its target field from its sources: the single source's value, or the format string
	/// filled with every source's value.
	/// </summary>
	public class BindingValueObserver : ValueObserver
	{
		public ViewFieldData Target;
		public List<ViewFieldBindingSource> Sources = new List<ViewFieldBindingSource>();
		public BindingType BindingType;
		public string FormatString;

		public override void Notify(ViewFieldData viewFieldData, List<ViewFieldData> callstack)
		{
			object value;
			if (BindingType == BindingType.MultiBindingFormatString)
			{
				object[] values = new object[Sources.Count];
				for (int i = 0; i < values.Length; i++)
					values[i] = Sources[i].GetValue() ?? "";
				value = string.Format(FormatString, values);
			}
			else
			{
				value = Sources[0].GetValue();
			}
			Target.SetValue(value, callstack, true);
		}
	}

	/// <summary>Queues its view's change handler, or runs it at once.</summary>
	public class ChangeHandlerValueObserver : ValueObserver
	{
		public View ParentView;
		public string ChangeHandlerName;
		public bool TriggerImmediately;
		private MethodInfo _method;

		public ChangeHandlerValueObserver(View parentView, string changeHandlerName, bool triggerImmediately)
		{
			ParentView = parentView;
			ChangeHandlerName = changeHandlerName;
			TriggerImmediately = triggerImmediately;
			_method = parentView.GetType().GetMethod(changeHandlerName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
		}

		public bool IsValid
		{
			get { return _method != null; }
		}

		public override void Notify(ViewFieldData viewFieldData, List<ViewFieldData> callstack)
		{
			if (TriggerImmediately)
				_method.Invoke(ParentView, null);
			else
				ParentView.QueueChangeHandler(ChangeHandlerName);
		}
	}

	/// <summary>
	/// A binding from a layout: Text="{Title}", "{LevelProgress}%", "${Golds_1:0.00}". A field may
	/// start with "#" (on this view), "!" (negated) or "=" (one way).
	/// </summary>
	public class ViewFieldBinding
	{
		public string ViewField;
		public string BindingString;

		public static readonly Regex BindingRegex = new Regex(@"{(?<field>[^{}:]+)(?<format>:[^{}]*)?}");

		/// <summary>The whole string is one binding without a format.</summary>
		public static bool IsSimpleBindings(string binding)
		{
			Match match = BindingRegex.Match(binding);
			return match.Success && match.Length == binding.Length && match.Groups["format"].Length == 0;
		}

		public static string SimpleMatch(string binding)
		{
			return BindingRegex.Match(binding).Groups["field"].Value;
		}
	}
}
