using System.Collections.Generic;

namespace UReact
{
	/// <summary>
	/// Shows one of its child views (the screens, by Id) at a time and keeps the history of the
	/// switches, so a screen can go back one or two steps. Show opens a view over the current one.
	/// </summary>
	public class ViewSwitcher : View
	{
		public string CurrentViewId = string.Empty;
		public string PrevViewId = string.Empty;

		private List<string> _history = new List<string>();
		private static List<ViewSwitcher> _switchers = new List<ViewSwitcher>();

		public static ViewSwitcher GetSwitcher(string id)
		{
			_switchers.RemoveAll(x => !x);
			return _switchers.Find(x => x.Id == id);
		}

		public override void SetDefaultValues()
		{
			base.SetDefaultValues();
			_switchers.Add(this);
		}

		/// <summary>
		/// Called by the presenter once the children are created: only the first stays shown. The
		/// others are hidden before any view has started (so no handler runs yet: each view hears its
		/// state once the presenter runs all change handlers after the start), and SwitchTo works
		/// from the outset.
		/// </summary>
		internal void ShowFirstView()
		{
			List<View> views = GetViews();
			for (int i = 1; i < views.Count; i++)
				views[i].Deactivate();
			CurrentViewId = views[0].Id;
			_history.Add(CurrentViewId);
		}

		/// <summary>
		/// The ids change first; then every other shown child is deactivated and the view activated.
		/// </summary>
		public void SwitchTo(string viewId, bool deactivateImmediate = false, bool activateImmediate = false)
		{
			_history.Add(viewId);
			Switch(viewId, deactivateImmediate, activateImmediate);
		}

		/// <summary>Back to the view before the current one.</summary>
		public void SwitchToPrev()
		{
			Back(1);
		}

		/// <summary>Back over the previous view to the one before it.</summary>
		public void SwitchToPrevPrev()
		{
			Back(2);
		}

		void Back(int steps)
		{
			if (_history.Count <= steps)
				return;
			_history.RemoveRange(_history.Count - steps, steps);
			Switch(_history[_history.Count - 1], true, true);
		}

		void Switch(string viewId, bool deactivateImmediate, bool activateImmediate)
		{
			PrevViewId = CurrentViewId;
			CurrentViewId = viewId;
			View view = null;
			foreach (View child in GetViews())
			{
				if (child.Id == viewId)
					view = child;
				else if (child.Enabled)
					child.Deactivate(deactivateImmediate);
			}
			view.Activate(activateImmediate);
		}

		/// <summary>Activates the view over the current one, which stays current (or switches to it).</summary>
		public void Show(string viewId, bool immediate = false, bool overCurrent = true)
		{
			if (!overCurrent)
			{
				SwitchTo(viewId, immediate, immediate);
				return;
			}
			GetViews().Find(x => x.Id == viewId).Activate(immediate);
		}

		List<View> GetViews()
		{
			List<View> views = new List<View>();
			this.ForEachChild<View>(views.Add, false);
			return views;
		}
	}
}
