using UnityEngine;

namespace UReact
{
	/// <summary>The view and field name a ViewField belongs to; the presenter fills them.</summary>
	public class ViewFieldBase
	{
		public View ParentView;
		public string ViewFieldPath;
	}

	/// <summary>
	/// A view field set through Value: the set goes through its view, so the layout's bindings to it
	/// hear of the change.
	/// </summary>
	public class ViewField<T> : ViewFieldBase
	{
		public T _value;

		public T Value
		{
			get { return _value; }
			set { ParentView.SetValue(ViewFieldPath, value); }
		}
	}

	public class _string : ViewField<string>
	{
	}

	public class _int : ViewField<int>
	{
	}

	public class _Color : ViewField<Color>
	{
	}
}
