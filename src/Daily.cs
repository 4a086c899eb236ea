using System;
using UnityEngine;
using UReact;

/// <summary>
/// The daily free reward box. The day it was last taken is saved beside GameContext's data in
/// PlayerPrefs; once a day its button opens one reward box for free.
/// </summary>
public class Daily : View
{
	const string DayKey = "DailyDay";

	static string Today()
	{
		return DateTime.Now.ToString("yyyy-MM-dd");
	}

	/// <summary>Today's box has not been taken yet.</summary>
	public static bool CanGet()
	{
		return PlayerPrefs.GetString(DayKey, "") != Today();
	}

	/// <summary>
	/// Takes today's box: Newcube opens (its OnViewEnabled run at once) while the box is free.
	/// </summary>
	public void Get()
	{
		SoundManager.Button();
		if (!CanGet())
			return;
		PlayerPrefs.SetString(DayKey, Today());
		PlayerPrefs.Save();
		ViewSwitcher switcher = ViewSwitcher.GetSwitcher("VSwitcher");
		GameContext.Instance.freeBuyNewCube = true;
		switcher.SwitchTo("Newcube", true, true);
		switcher.FindView("Newcube").TriggerChangeHandlers();
		GameContext.Instance.freeBuyNewCube = false;
	}

	public void Close()
	{
		SoundManager.Button();
		ViewSwitcher.GetSwitcher("VSwitcher").SwitchTo("Level", true, true);
	}
}
