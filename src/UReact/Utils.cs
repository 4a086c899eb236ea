using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace UReact
{
	/// <summary>The items added (each once), with a fast Contains.</summary>
	public class BestList<T>
	{
		private HashSet<T> _set = new HashSet<T>();

		public void Add(T item)
		{
			_set.Add(item);
		}

		public bool Contains(T item)
		{
			return _set.Contains(item);
		}
	}

	public static class Utils
	{
		/// <summary>The message and stack of the exception, of the handler's own one for a reflected call.</summary>
		public static string GetError(Exception ex)
		{
			if (ex is TargetInvocationException && ex.InnerException != null)
				ex = ex.InnerException;
			return ex.Message + "\n" + ex.StackTrace;
		}
	}

	public static class Extensions
	{
		/// <summary>The value of the key, or the default when it is missing.</summary>
		public static TValue Get<TKey, TValue>(this Dictionary<TKey, TValue> dictionary, TKey key)
		{
			return dictionary.GetValueOrDefault(key);
		}

		/// <summary>The first view below this one (depth first) with that Id, or null.</summary>
		public static View FindView(this View view, string id)
		{
			return GetChildren(view, true, false).Find(x => x.Id == id);
		}

		/// <summary>
		/// Runs the action on the child views of type T (with recursive, on every view below), in the
		/// order of the search algorithm; with parent set, only on views of that layout root.
		/// </summary>
		public static void ForEachChild<T>(this View view, Action<T> action, bool recursive = true, View parent = null, SearchAlgorithm traversalAlgorithm = SearchAlgorithm.Default) where T : View
		{
			bool breadthFirst = traversalAlgorithm == SearchAlgorithm.BreadthFirst || traversalAlgorithm == SearchAlgorithm.ReverseBreadthFirst;
			List<View> children = GetChildren(view, recursive, breadthFirst);
			if (traversalAlgorithm == SearchAlgorithm.ReverseDepthFirst || traversalAlgorithm == SearchAlgorithm.ReverseBreadthFirst)
				children.Reverse();
			foreach (View child in children)
			{
				T t = child as T;
				if (t != null && (parent == null || child.ComponentParentView == parent))
					action(t);
			}
		}

		static List<View> GetChildren(View view, bool recursive, bool breadthFirst)
		{
			List<View> list = new List<View>();
			AddChildren(view.transform, list);
			if (!recursive)
				return list;
			if (breadthFirst)
			{
				for (int i = 0; i < list.Count; i++)
					AddChildren(list[i].transform, list);
				return list;
			}
			List<View> result = new List<View>();
			foreach (View child in list)
			{
				result.Add(child);
				result.AddRange(GetChildren(child, true, false));
			}
			return result;
		}

		static void AddChildren(Transform transform, List<View> list)
		{
			for (int i = 0; i < transform.childCount; i++)
			{
				View child = transform.GetChild(i).GetComponent<View>();
				if (child != null)
					list.Add(child);
			}
		}
	}
}

namespace UReact.ValueConverters
{
	/// <summary>Re-expresses a relative anchor offset from one side of the parent to another.</summary>
	public static class UIAnchorSideValueConverter
	{
		public static Vector2 Convert(Vector2 offset, UIAnchor.Side from, UIAnchor.Side to)
		{
			return offset + SidePosition(from) - SidePosition(to);
		}

		/// <summary>Where the side lies, relative to the centre, in parent sizes (y up).</summary>
		static Vector2 SidePosition(UIAnchor.Side side)
		{
			switch (side)
			{
				case UIAnchor.Side.BottomLeft: return new Vector2(-0.5f, -0.5f);
				case UIAnchor.Side.Left: return new Vector2(-0.5f, 0f);
				case UIAnchor.Side.TopLeft: return new Vector2(-0.5f, 0.5f);
				case UIAnchor.Side.Top: return new Vector2(0f, 0.5f);
				case UIAnchor.Side.TopRight: return new Vector2(0.5f, 0.5f);
				case UIAnchor.Side.Right: return new Vector2(0.5f, 0f);
				case UIAnchor.Side.BottomRight: return new Vector2(0.5f, -0.5f);
				case UIAnchor.Side.Bottom: return new Vector2(0f, -0.5f);
				default: return Vector2.zero;
			}
		}
	}
}
