using System;
using System.Collections.Generic;
using System.Reflection;

namespace UReact
{
	/// <summary>
	/// The fields a view field path runs through, the type of the value at its end, and the shorter
	/// paths it depends on ("A" for "A.B").
	/// </summary>
	public class ViewFieldPathInfo
	{
		public List<FieldInfo> Fields = new List<FieldInfo>();
		public Type ValueType;
		public List<string> Dependencies = new List<string>();
	}

	/// <summary>
	/// A field path such as "Enabled", "Title" or "Card1.X" resolved on a view. A path that runs into
	/// a child view ("Card1.X") is not owned here: it leads to the target view and the rest of the
	/// path, which the target resolves itself. An owned path is read and set by reflection, a
	/// ViewField through its value, and a set value is converted to the field's type; observers are
	/// told only when the value changes.
	/// </summary>
	public class ViewFieldData
	{
		public View SourceView;
		public string ViewFieldPath;
		public ViewFieldPathInfo ViewFieldPathInfo = new ViewFieldPathInfo();
		public bool IsOwner;
		public string TargetViewFieldPath;
		public bool PropagateFirst;

		private List<ValueObserver> _valueObservers = new List<ValueObserver>();
		private bool _isSet;

		/// <summary>Null when a field on the path does not exist.</summary>
		public static ViewFieldData FromViewFieldPath(View view, string viewFieldPath)
		{
			ViewFieldData data = new ViewFieldData { SourceView = view, ViewFieldPath = viewFieldPath };
			List<FieldInfo> fields = data.ViewFieldPathInfo.Fields;
			string[] names = viewFieldPath.Split('.');
			Type type = view.GetType();
			for (int i = 0; i < names.Length; i++)
			{
				FieldInfo field = GetField(type, names[i]);
				if (field == null)
					return null;
				fields.Add(field);
				type = field.FieldType;
				if (i == names.Length - 1)
					break;
				if (typeof(View).IsAssignableFrom(type))
				{
					data.TargetViewFieldPath = string.Join(".", names, i + 1, names.Length - i - 1);
					return data;
				}
				data.ViewFieldPathInfo.Dependencies.Add(string.Join(".", names, 0, i + 1));
			}
			if (typeof(ViewFieldBase).IsAssignableFrom(type))
			{
				FieldInfo valueField = GetField(type, "_value");
				fields.Add(valueField);
				type = valueField.FieldType;
			}
			data.ViewFieldPathInfo.ValueType = type;
			data.IsOwner = true;
			return data;
		}

		static FieldInfo GetField(Type type, string name)
		{
			string key = type.FullName + "." + name;
			FieldInfo field;
			if (!View.ViewFieldCache.TryGetValue(key, out field))
			{
				field = type.GetField(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
				View.ViewFieldCache[key] = field;
			}
			return field;
		}

		/// <summary>The view the path leads into, read now (null while that field is empty).</summary>
		public View GetTargetView()
		{
			object obj = SourceView;
			foreach (FieldInfo field in ViewFieldPathInfo.Fields)
			{
				if (obj == null)
					return null;
				obj = field.GetValue(obj);
			}
			return obj as View;
		}

		public View TargetView
		{
			get { return IsOwner ? SourceView : GetTargetView(); }
		}

		public object GetValue(out bool hasValue)
		{
			hasValue = false;
			if (!IsOwner)
				return null;
			object obj = SourceView;
			foreach (FieldInfo field in ViewFieldPathInfo.Fields)
			{
				if (obj == null)
					return null;
				obj = field.GetValue(obj);
			}
			hasValue = true;
			return obj;
		}

		/// <summary>
		/// A field already in the call stack is not set again, which ends the round trip of a two-way
		/// binding.
		/// </summary>
		public object SetValue(object value, List<ViewFieldData> callstack, bool notifyObservers)
		{
			if (!IsOwner)
				throw new Exception("Target view of \"" + ViewFieldPath + "\" not found.");
			if (callstack.Contains(this))
				return null;
			callstack.Add(this);
			value = ValueConverter.Convert(value, ViewFieldPathInfo.ValueType);
			List<FieldInfo> fields = ViewFieldPathInfo.Fields;
			object obj = SourceView;
			for (int i = 0; i < fields.Count - 1; i++)
				obj = fields[i].GetValue(obj);
			FieldInfo last = fields[fields.Count - 1];
			_isSet = true;
			if (Equals(last.GetValue(obj), value))
				return value;
			last.SetValue(obj, value);
			if (notifyObservers)
				NotifyValueObservers(callstack);
			return value;
		}

		public void RegisterValueObserver(ValueObserver observer)
		{
			_valueObservers.Add(observer);
		}

		public void NotifyValueObservers(List<ViewFieldData> callstack)
		{
			if (!callstack.Contains(this))
				callstack.Add(this);
			foreach (ValueObserver observer in _valueObservers.ToArray())
				observer.Notify(this, callstack);
		}

		/// <summary>Pushes the value to the fields bound to it, changed or not.</summary>
		public void NotifyBindingValueObservers(List<ViewFieldData> callstack)
		{
			if (!callstack.Contains(this))
				callstack.Add(this);
			foreach (ValueObserver observer in _valueObservers.ToArray())
				if (observer is BindingValueObserver)
					observer.Notify(this, callstack);
		}

		public void SetIsSet()
		{
			_isSet = true;
		}

		/// <summary>Set by a layout or by a set since.</summary>
		public bool IsSet()
		{
			return _isSet || SourceView.GetIsSetFieldValue(ViewFieldPath);
		}
	}
}
