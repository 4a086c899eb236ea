using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UReact;

/// <summary>
/// Does the part of Unity's input and NGUI's event camera for the host and the tests: finds a view
/// by its Id, presses, clicks and drags it through its UIEventListener, runs the frames in between,
/// and prints the screen as text.
/// </summary>
public static class HostInput
{
	/// <summary>Press, one frame, release and click, one frame. False when no view has the Id.</summary>
	public static bool Tap(string id)
	{
		UIEventListener l;
		if (!Down(id, out l))
			return false;
		Engine.Frame();
		Up(l, true);
		Engine.Frame();
		return true;
	}

	/// <summary>Press and keep the mouse button down until Release.</summary>
	public static bool Hold(string id)
	{
		UIEventListener l;
		if (!Down(id, out l))
			return false;
		Engine.Frame();
		return true;
	}

	public static bool Release(string id)
	{
		GameObject go = Find(id);
		if (go == null)
			return false;
		Up(NGUITools.FindInParents<UIEventListener>(go), false);
		Engine.Frame();
		return true;
	}

	/// <summary>Press, drag by dx pixels in five steps of one frame each, release.</summary>
	public static bool Drag(string id, float dx)
	{
		UIEventListener l;
		if (!Down(id, out l))
			return false;
		for (int i = 0; i < 5; i++)
		{
			if (l != null && l.onDrag != null)
				l.onDrag(l.gameObject, new Vector2(dx / 5f, 0f));
			Engine.Frame();
		}
		Up(l, false);
		Engine.Frame();
		return true;
	}

	// The mouse button goes down and the view's listener (on it or a parent, as NGUI's events
	// reach the collider's owner) hears the press and the touch.
	static bool Down(string id, out UIEventListener l)
	{
		l = null;
		GameObject go = Find(id);
		if (go == null)
			return false;
		l = NGUITools.FindInParents<UIEventListener>(go);
		Input.SetMouseButton(0, true);
		if (l != null && l.onPress != null)
			l.onPress(l.gameObject, true);
		if (l != null && l.onTouch != null)
			l.onTouch(l.gameObject);
		return true;
	}

	static void Up(UIEventListener l, bool click)
	{
		if (l != null && l.onPress != null)
			l.onPress(l.gameObject, false);
		if (click && l != null && l.onClick != null)
			l.onClick(l.gameObject);
		Input.SetMouseButton(0, false);
	}

	/// <summary>The key is down for one frame.</summary>
	public static void Key(KeyCode key)
	{
		Input.SetKey(key, true);
		Engine.Frame();
		Input.SetKey(key, false);
	}

	/// <summary>Runs round(seconds * 60) frames, stopping early when the game quits.</summary>
	public static void Wait(float seconds)
	{
		int frames = (int)Math.Round(seconds * 60f);
		for (int i = 0; i < frames && !Application.QuitRequested; i++)
			Engine.Frame();
	}

	/// <summary>
	/// The current view id of VSwitcher, each shown view with an Id ("  Id: text or sprite"), and
	/// a line for the player.
	/// </summary>
	public static string Screen()
	{
		StringBuilder sb = new StringBuilder();
		ViewSwitcher sw = ViewSwitcher.GetSwitcher("VSwitcher");
		sb.AppendLine("screen " + (sw != null ? sw.CurrentViewId : ""));
		foreach (View v in Views())
		{
			if (string.IsNullOrEmpty(v.Id) || v == sw || v is ViewAnimation || !Shown(v))
				continue;
			UILabel label = v.GetComponent<UILabel>();
			UISprite sprite = v.GetComponent<UISprite>();
			string shown = label != null ? label.text : sprite != null ? sprite.spriteName : null;
			sb.AppendLine("  " + v.Id + (shown != null ? ": " + shown : ""));
		}
		CubeManager p = CubeManager.Instance;
		if (p)
			sb.AppendLine(string.Format("player z={0:0.00} y={1:0.00} mode={2} state={3} progress={4:0.00}",
				p.transform.position.z, p.transform.position.y, p.GP, p.State, GameContext.Instance.CurrentProgress));
		else
			sb.AppendLine("player none");
		return sb.ToString();
	}

	/// <summary>
	/// The object of the active view with that Id: a shown one inside the current screen first,
	/// then a shown one elsewhere (an overlay, a view opened with Show); null when there is none.
	/// </summary>
	public static GameObject Find(string id)
	{
		ViewSwitcher sw = ViewSwitcher.GetSwitcher("VSwitcher");
		Transform screen = null;
		View shown = null;
		foreach (View v in Views())
		{
			if (sw != null && v.Id == sw.CurrentViewId && v.ParentView == sw)
				screen = v.transform;
			if (v.Id != id)
				continue;
			if (Shown(v))
			{
				if (screen != null && IsUnder(v.transform, screen))
					return v.gameObject;
				if (shown == null)
					shown = v;
			}
		}
		return shown != null ? shown.gameObject : null;
	}

	// Views hide by Enabled, not by deactivating their objects, or wait outside their parent for a
	// slide (Level's cards at X 100%, AchDialog above the top): a view is shown when it and every
	// view above it are Enabled and overlap their parents (centred, X and Y relative to them).
	static bool Shown(View v)
	{
		for (Transform t = v.transform; t != null; t = t.parent)
		{
			View p = t.GetComponent<View>();
			if (p != null && (!p.Enabled || Outside(p.X, p.Width, true) || Outside(p.Y, p.Height, false)))
				return false;
		}
		return true;
	}

	// Less than a thousandth of the parent in view counts as outside.
	static bool Outside(ElementSize offset, ElementSize size, bool isWidth)
	{
		return Math.Abs(offset.Percent(isWidth)) > (1f + size.Percent(isWidth)) / 2f - 0.001f;
	}

	// The active views of the scene in hierarchy order.
	static List<View> Views()
	{
		List<View> views = new List<View>();
		if (SceneBuilder.Root)
			foreach (View v in SceneBuilder.Root.GetComponentsInChildren<View>())
				if (v.gameObject.activeInHierarchy)
					views.Add(v);
		return views;
	}

	static bool IsUnder(Transform t, Transform parent)
	{
		for (; t != null; t = t.parent)
			if (t == parent)
				return true;
		return false;
	}
}
