/*
 * Runs an exit confirmation dialog that opens the small exit ad when enabled and closes it when
 * disabled. Button and title positions depend on whether that ad is ready: the buttons sit at
 * -1450sc when it is and -900sc otherwise. Yes quits the application, and No deactivates the
 * dialog, which runs OnViewDisabled and refreshes the current level view.
 */
using UnityEngine;
using UReact;
using System.Linq.Expressions;
public class GameExit : View
{
	public ViewAction Click;
	public Image YesImage;
	public Image MoreGameImage;
	public Image NoImage;
	public Label TitleLable;
	public override void OnViewEnabled ()
	{
		//SDK进入广告
		AndroidJavaManager.CloseFeatureView();
		AndroidJavaManager.ShowFullScreenSmallExit();
		YesImage.SetRunOnlyOnce(false);
		MoreGameImage.SetRunOnlyOnce(false);
		NoImage.SetRunOnlyOnce(false);
		TitleLable.SetRunOnlyOnce(false);
		if(AndroidJavaManager.IsFullScreenSmallIsReady())
		{
			
			SetValue<ElementSize> (() => YesImage.Y, "-1450sc");
			SetValue<ElementSize> (() => MoreGameImage.Y, "-1450sc");
			SetValue<ElementSize> (() => NoImage.Y, "-1450sc");
			SetValue<ElementSize> (() => TitleLable.Y, "-150sc");
		}else
		{
			SetValue<ElementSize> (() => YesImage.Y, "-900sc");
			SetValue<ElementSize> (() => MoreGameImage.Y, "-900sc");
			SetValue<ElementSize> (() => NoImage.Y, "-900sc");
			SetValue<ElementSize> (() => TitleLable.Y, "-600sc");
		}
	}
	public override void OnViewDisabled ()
	{
		//SDK关闭广告
		YesImage.SetRunOnlyOnce(true);
		MoreGameImage.SetRunOnlyOnce(true);
		NoImage.SetRunOnlyOnce(true);
		TitleLable.SetRunOnlyOnce(true);
		// Re-running the level view's enable logic refreshes it once the dialog is gone.
		AndroidJavaManager.CloseFullScreenSmallExit();
		if(Level.Current)
			Level.Current.OnViewEnabled();
	}
	public void Yes()
	{
		Application.Quit();
	}
	public void MoreGame()
	{
		SoundManager.Button();
		AndroidJavaManager.MoreGames();
	}
	
	public void No()
	{
		SoundManager.Button();
		Deactivate();
	}
	public void OnClick()
	{
	}
}
