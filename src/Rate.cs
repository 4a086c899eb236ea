/*
 * Rating prompt: RateGame hands off to AndroidJavaManager, and Close returns to level selection.
 */
using UnityEngine;
using UReact;

public class Rate : View
{
	public void RateGame ()
	{
		AndroidJavaManager.Rate ();
		SoundManager.Button ();
	}
	
	public override void OnViewEnabled ()
	{
		AndroidJavaManager.CloseFeatureView ();
	}

	public void Close ()
	{
		SoundManager.Button ();
		ViewSwitcher.GetSwitcher ("VSwitcher").SwitchTo ("Level", true, true);
	}
}
