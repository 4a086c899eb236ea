/*
 * Pause menu. OnViewEnabled sets the practice and music ban icons to match the current state,
 * makes BN pulse only when golds reach 100, and fills in the level name and progress. The low
 * level type and the Low_Test scene hide the money and music controls. PlayGame and SetPractice
 * resume the game, GoLevel ends the run and returns to level selection, and Music toggles and
 * saves the sound option.
 */
using UnityEngine;
using UReact;

public class Pause : View
{

	public Image PracticeBanImage;
	public Image MusicBanImage;

	public Label MusicLabel;

	public string LevelName;

	public string LevelProgress;

	public BuyNew BN;
	public ShowMoney SM;
	public Image MusicBtn;

	public override void Initialize(){
		base.Initialize ();
		if(Application.loadedLevelName=="Low_Test"){
			SM.Deactivate();
			MusicBtn.Deactivate();
		}
	}

	//暂停界面的显示
	public override void OnViewEnabled ()
	{
		if (CubeManager.Instance && CubeManager.Instance.IsPractice) {
			PracticeBanImage.Deactivate ();
		} else {
			PracticeBanImage.Activate ();
		}
		AndroidJavaManager.ShowFeatureView (); 
		if (MoneyModel.Instance.Golds >= 100) {
			// Scale is reset in both branches, so a pulse stopped mid-tween does not leave BN
			// enlarged.
			BN.transform.localScale = Vector3.one;
			BN.GetComponent<TweenScale> ().enabled = true;

		} else {
			BN.transform.localScale = Vector3.one;
			BN.GetComponent<TweenScale> ().enabled = false;
		}
		if (GameContext.Instance.Sound_option) {
			MusicBanImage.Deactivate ();
		} else {
			MusicBanImage.Activate ();	
		}
		
		// Progress is a fraction shown as a whole percent; for example, 0.456 becomes "46".
		SetValue (()=>LevelProgress,(GameContext.Instance.CurrentProgress*100).ToString ("0"));
		SetValue (()=>LevelName,GameContext.Instance.GetLevelInfo().name );
		if (GameContext.Instance.GameLevelType == GameLevelType.E_Low) {
			BN.Deactivate();
			MusicBtn.Deactivate ();
			MusicLabel.Deactivate();
			SM.Deactivate();
		}
	}

	public override void OnViewDisabled ()
	{
	}


	public void PlayGame ()
	{
		SoundManager.Button ();
		ViewSwitcher.GetSwitcher ("VSwitcher").SwitchTo ("Game", true, true);
	}

	public void SetPractice ()
	{
		// Keeps the mode from before the toggle; switching practice off also calls TutPracticeEnd.
		CubeManager.Instance.PrevIsPractice = CubeManager.Instance.IsPractice;
		CubeManager.Instance.IsPractice = !CubeManager.Instance.IsPractice; 
		if (!CubeManager.Instance.IsPractice) {
			Index.Current.TutPracticeEnd ();
		}
		PlayGame ();
	}

	public void GoLevel ()
	{
		CubeManager.Instance.IsPractice = false;
		ViewSwitcher.GetSwitcher ("VSwitcher").SwitchTo ("Level", true, true);
		CubeManager.Instance.Stop ();
		if (LevelManager.Instance) {
			LevelManager.Instance.ClearGolds ();
		}
		if (CubeManager.Instance) {
			CubeManager.Instance.ClearRevivePoints ();
		}
		MapManager.Instance.Recycling ();
		SoundManager.Button ();

	

	}

	public void GoBuyNew ()
	{
	}

	//设置开关游戏中的背景音乐
	public void Music ()
	{
		GameContext.Instance.Sound_option = !GameContext.Instance.Sound_option;
		GameContext.Instance.Save ();
		// Turning sound off stops all playing sounds and pauses the scene music.
		if (SoundManager.Instance && !GameContext.Instance.Sound_option) {
			SoundManager.Instance.StopAll ();
		}
		if (GameContext.Instance.Sound_option) {
			MusicBanImage.Deactivate ();
		} else {
			if (SoundManager.Instance) {
				SoundManager.Instance.PauseSceneMusic ();
			}
			MusicBanImage.Activate ();
		}
		SoundManager.Button ();
	}
}
