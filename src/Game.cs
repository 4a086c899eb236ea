/*
 * Runs the in-game screen. While playing, Update turns the cube's z position, relative to the end
 * trigger, into a 0–1 progress value; this value stretches the progress bar and is stored on the
 * game context. Start subscribes handlers to the cube manager's Failed and Success events. On
 * failure, a new best is recorded and the fail coroutine shows a message for one second, then
 * re-runs OnViewEnabled to restart. On success, completion is saved, the view switches and the
 * cube is reset. IsStopTouchInGame is shared state that blocks Jump and PauseGame while the fail
 * and countdown coroutines run.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UReact;
using System.Linq.Expressions;

public class Game : View
{
	/// <summary>
	/// Set in OnViewEnabled, so it points at the most recently enabled game view.
	/// </summary>
	public static Game Current;
	public ViewAction Touch;
	public Color ProgressColor = Color.gray;
	public Image PauseBtn;
	public ShowMoney SM;
	public Image ProgressBar;
	public Image DelPointBtn;
	/// <summary>
	/// Gates Update. PlayGame sets it; view disable, success and the end of the fail message clear
	/// it.
	/// </summary>
	private bool isPlaying = false;
	public Image GoldIcon1;
	public Image GoldIcon2;
	public Image GoldIcon3;
	public Image GoldIcon4;
	public Label NewBest;
	public Label LevelProgress;
	public string levelProgress;
	/// <summary>
	/// Each flag marks one of the four gold icons as mid-flight; the animLoop callback clears it
	/// again.
	/// </summary>
	public bool IsGoldIcon1 = false;
	public bool IsGoldIcon2 = false;
	public bool IsGoldIcon3 = false;
	public bool IsGoldIcon4 = false;
	public string bufferTime;
	public Label BufferTime;
	/// <summary>
	/// Latest clamped progress fraction, compared with the saved best when the cube fails.
	/// </summary>
	float progress;
	/// <summary>
	/// Set by the Failed handler and read by fail to choose between the "New Best!" message and the
	/// attempts count.
	/// </summary>
	private bool isShowNewBest = false;
	/// <summary>
	/// Flies the first idle icon from the given anchor offset to the money display's anchor offset;
	/// when all four icons are busy, the call does nothing.
	/// </summary>
	public void PlayAnimGold(Vector2 from)
	{
		if(!IsGoldIcon1)
		{
			IsGoldIcon1 = true;
			StartCoroutine(animLoop(GoldIcon1,from,SM.GetComponent<UIAnchor>().relativeOffset,()=>{IsGoldIcon1 = false;}));
		}else if(!IsGoldIcon2)
		{
			IsGoldIcon2 = true;
			StartCoroutine(animLoop(GoldIcon2,from,SM.GetComponent<UIAnchor>().relativeOffset,()=>{IsGoldIcon2 = false;}));
		}else if(!IsGoldIcon3)
		{
			IsGoldIcon3 = true;
			StartCoroutine(animLoop(GoldIcon3,from,SM.GetComponent<UIAnchor>().relativeOffset,()=>{IsGoldIcon3 = false;}));
		}
		else if(!IsGoldIcon4)
		{
			IsGoldIcon4 = true;
			StartCoroutine(animLoop(GoldIcon4,from,SM.GetComponent<UIAnchor>().relativeOffset,()=>{IsGoldIcon4 = false;}));
		}
	}
	public override void Initialize ()
	{
		base.Initialize ();
		BufferTime.Deactivate();
		NewBest.Deactivate();
		LevelProgress.Deactivate();
		SetValue<string> (() => bufferTime, string.Empty);
		SetValue<string> (() => NewBest.Text, string.Empty);
		SetValue<string> (() => levelProgress, string.Empty);
	}
	public override void OnViewEnabled ()
	{
		GoldIcon1.Deactivate();
		GoldIcon2.Deactivate();
		GoldIcon3.Deactivate();
		GoldIcon4.Deactivate();
		BufferTime.Deactivate();
		SetValue<string> (() => bufferTime, string.Empty);
		SetValue<string> (() => levelProgress, string.Empty);
		NewBest.Deactivate();
		LevelProgress.Deactivate();
		SetValue<string> (() => NewBest.Text, string.Empty);
		Current = this;
		// The delete-point button is shown only in practice mode, or when there is no cube
		// manager.
		if(CubeManager.Instance && !CubeManager.Instance.IsPractice)
		{
			DelPointBtn.Deactivate();
		}else
		{
			DelPointBtn.Activate();
		}
		ProgressBar.SetRunOnlyOnce(false);
		// A paused cube manager means the player is returning from pause: the cube is replaced and
		// a two-second countdown runs before play. Otherwise play starts at once.
		if(CubeManager.Instance.State == GameState.Pause)
		{
			if(CubeManager.Instance)
			{
				CubeManager.Instance.ReplaceCube();
			}
			StartCoroutine(buffer(()=>{PlayGame ();}));
		}else
		{
			PlayGame ();
		}
		if(Application.loadedLevelName == "Low_Test")
		{
			SM.Deactivate();
		}
		AndroidJavaManager.CloseFeatureView();
		// In the tutorial without _IsTut, the pause button shows a back icon, matching PauseGame,
		// which then leaves the tutorial for the level list.
		if(GameContext.Instance.IsTut && !GameContext.Instance._IsTut)
		{
			SetValue<string> (() => PauseBtn.Src, "_public_back");
		}
		else
		{
			SetValue<string> (() => PauseBtn.Src, "game_pause");
		}
	}
	public override void OnViewDisabled ()
	{
		isPlaying = false;
		// The pause check runs only when leaving Game for a view other than End, Rate or Level, so
		// finishing a level or the tutorial, or going back to the level list, does not pause the cube.
		ProgressBar.SetRunOnlyOnce(true);
		NewBest.Deactivate();
		ViewSwitcher s = ViewSwitcher.GetSwitcher("VSwitcher");
		if(CubeManager.Instance && s && s.PrevViewId == "Game" && s.CurrentViewId != "End" && s.CurrentViewId != "Rate" && s.CurrentViewId != "Level")
			CubeManager.Instance.Pause();
		// Music is only paused when the pause view opens, so it can continue afterwards; any other
		// destination stops all sounds.
		if(s && s.CurrentViewId == "Pause")
		{
			if(SoundManager.Instance)
				SoundManager.Instance.PauseSceneMusic();
		}else
		{
			if(SoundManager.Instance)
				SoundManager.Instance.StopAll();
		}
	}
	protected override void Start()
	{
		base.Start();
		if(CubeManager.Instance)
		{
			// Outside tutorial and practice, progress beyond the saved NormalProgress becomes the
			// new best. For example, a saved 0.42 and a reached 0.57 saves 0.57 and flags New
			// Best. The fail sequence then starts, and the death count and golds are saved.
			CubeManager.Instance.Failed += ()=>{
				if(GameContext.Instance.IsTut)
				{
					
				}else if(!CubeManager.Instance.IsPractice)
				{
					if(progress > GameContext.Instance.GetLevelModel().NormalProgress)
					{
						isShowNewBest = true;
						GameContext.Instance.GetLevelModel().NormalProgress = progress;
						GameContext.Instance.GetLevelModel().Save();
					}else
					{
						isShowNewBest = false;
					}
				}
				if(GameContext.Instance.IsTut)
				{
					Index.Current.Dead();
				}
				lateFail();
				GameContext.Instance.st_dead ++;
				GameContext.Instance.Save();
				GameContext.Instance.SaveGolds();
			};
				
			// Fills the bar, logs and saves completion and first completion for the tutorial or
			// the current level, stops play, and returns the cube via ToPut with revive points and
			// golds cleared.
			CubeManager.Instance.Success += ()=>{
				ProgressBar.GetComponent<UIStretch>().relativeSize.x = 1;
				if(GameContext.Instance.IsTut)
				{
					//结束教学
					FlurryLogger.Instance.Level_Complete(GameContext.Instance.GetTutLevelInfo().id);
					if(!GameContext.Instance.GetTutLevelModel().FirstComplete)
					{
						FlurryLogger.Instance.Level_Complete_First(GameContext.Instance.GetTutLevelInfo().id);
						GameContext.Instance.GetTutLevelModel().FirstComplete = true;
						GameContext.Instance.GetTutLevelModel().Save();
					}
					GameContext.Instance.GetTutLevelModel().NormalProgress = 1;
					GameContext.Instance.GetTutLevelModel().Save();
					//进度保存进去
					isPlaying = false;
					if(SoundManager.Instance)
						SoundManager.Instance.StopAll();
					// With _IsTut the tutorial ends on the Rate view, otherwise on TutDialog; both
					// tutorial flags are cleared afterwards.
					if(GameContext.Instance._IsTut)
					{
						
						ViewSwitcher.GetSwitcher("VSwitcher").SwitchTo("Rate",true,true);
					}else
					{
						ViewSwitcher.GetSwitcher("VSwitcher").SwitchTo("TutDialog",true,true);
					}
					GameContext.Instance.IsTut = false;
					GameContext.Instance._IsTut = false;
					GameContext.Instance.Save();
					CubeManager.Instance.ToPut();
					GameContext.Instance.st_game ++;
					GameContext.Instance.Save();
					PlayerPrefs.Save();
					if(CubeManager.Instance)
						CubeManager.Instance.ClearRevivePoints();
					if(LevelManager.Instance)
					{
						LevelManager.Instance.ClearGolds();
					}
				}else
				{
					FlurryLogger.Instance.Level_Complete(GameContext.Instance.GetLevelInfo().id);
					if(!GameContext.Instance.GetLevelModel().FirstComplete)
					{
						FlurryLogger.Instance.Level_Complete_First(GameContext.Instance.GetLevelInfo().id);
						GameContext.Instance.GetLevelModel().FirstComplete = true;
						GameContext.Instance.GetLevelModel().Save();
					}
					// Practice runs never write NormalProgress; they only record the first
					// practice completion and set st_practice.
					if(!CubeManager.Instance.IsPractice)
					{
						GameContext.Instance.GetLevelModel().NormalProgress = 1;
						GameContext.Instance.GetLevelModel().Save();
					}else
					{
						
						if(!GameContext.Instance.GetLevelModel().PracticeFirstComplete)
						{
							FlurryLogger.Instance.Practice_Complete_First(GameContext.Instance.GetLevelInfo().id);
							GameContext.Instance.GetLevelModel().PracticeFirstComplete = true;
							GameContext.Instance.GetLevelModel().Save();
						}
						GameContext.Instance.st_practice = 1;
						GameContext.Instance.Save();
					}
					isPlaying = false;
					if(SoundManager.Instance)
						SoundManager.Instance.StopAll();
						
					ViewSwitcher.GetSwitcher("VSwitcher").SwitchTo("End",true,true);
					CubeManager.Instance.ToPut();
					GameContext.Instance.st_game ++;
					GameContext.Instance.Save();
					PlayerPrefs.Save();
					if(CubeManager.Instance)
						CubeManager.Instance.ClearRevivePoints();
					if(LevelManager.Instance)
					{
						LevelManager.Instance.ClearGolds();
					}
					// After a normal level, a full-screen ad is shown when the fail timer reports
					// one is due, and the timer is cleared.
					if(GameFailTimer.Instance && GameFailTimer.Instance.IsShowAd())
					{
						GameFailTimer.Instance.Clear();
						AndroidJavaManager.ShowFullScreenSmall();
						
					}
				}
				GameContext.Instance.SaveGolds();
			};
		}
	}
	public void Jump()
	{
		// Touches are ignored while a fail message or countdown runs, and while the cube is not
		// playing.
		if(GameContext.Instance.IsStopTouchInGame)
			return;
		if(!CubeManager.Instance.IsPlaying)
			return;
		CubeManager.Instance.Jump();
		// In the tutorial, each jump is also reported to the tutorial index.
		if(GameContext.Instance.IsTut)
		{
			if(Index.Current)
			{
				Index.Current.Touched();
			}
		}
	}
	
	public void PlayGame()
	{
		isPlaying = true;
		if(CubeManager.Instance)
		{
			CubeManager.Instance.Play();

		}
		if(ArrowManager.Instance)
		{
			ArrowManager.Instance.Show();
		}
	}
	public void PauseGame()
	{
		// During the tutorial without _IsTut, this button acts as an exit: the tutorial ends and
		// the level list opens instead of the pause view.
		if(GameContext.Instance.IsTut && !GameContext.Instance._IsTut)
		{
			Index.Current.EndTut();
			ViewSwitcher.GetSwitcher("VSwitcher").SwitchTo("Level",true,true);
			return;
		}
		if(GameContext.Instance.IsStopTouchInGame)
			return;
		if(GameContext.Instance.IsTut)
		{
			//教学中，只有教学退出
			return;
		}
		// Pausing during a practice tutorial ends that practice tutorial first.
		if(CubeManager.Instance.IsPractice && GameContext.Instance.TutPractice)
			{
				Index.Current.TutPracticeEnd();
			}
		ViewSwitcher.GetSwitcher("VSwitcher").SwitchTo("Pause",true,true);
		SoundManager.Button();
	}
	public void ResumeGame()
	{
		// Re-enabling Game runs OnViewEnabled, which starts the countdown because the cube was
		// paused when the view was left.
		ViewSwitcher.GetSwitcher("VSwitcher").SwitchTo("Game",true,true);
	}
	void Update()
	{
		if(!isPlaying)
			return;
		if(CubeManager.Instance && EndTrigger.Instance)
		{
			// Progress is the cube's z divided by the end trigger's z. For example, z 30 against a
			// trigger at 120 gives 0.25; overshooting the trigger is clamped to 1.
			progress = (CubeManager.Instance.transform.position.z / EndTrigger.Instance.transform.position.z);
			if(progress > 1)
			{
				progress = 1;
			}
			ProgressBar.GetComponent<UIStretch>().relativeSize.x = progress;
			GameContext.Instance.CurrentProgress = progress;
		}
	}

	public void PlayBlow()
	{
		// Low-quality levels skip the particle effect.
		if(GameContext.Instance.GameLevelType == GameLevelType.E_Low)
			return;
		// Loads the blow effect prefab and spawns it at the cube's current position.
		GameObject blow = Resources.Load ("Effect/FX_blow") as GameObject;
		GameObject blows = Instantiate (blow) as GameObject;
		blows.transform.position = CubeManager.Instance.gameObject.transform.position;
	}
	
	public void DelRevivePoint()
	{
		CubeManager.Instance.PrevRevivePoint();
	}
	void lateFail()
	{
		StartCoroutine(fail());
	}
	IEnumerator fail()
	{
		// Touch stays blocked for the one-second message and until the restart has run.
		GameContext.Instance.IsStopTouchInGame = true;
		PlayBlow();
        // Tutorial and practice failures show neither message.
        if (isShowNewBest && !GameContext.Instance.IsTut && !CubeManager.Instance.IsPractice)
        {
		    NewBest.Activate();
			SetValue<string>(()=>NewBest.Text,"New Best!");
			LevelProgress.Activate();
			// Shown as a whole percentage, e.g. 0.573 becomes "57".
			SetValue<string>(()=>levelProgress,(GameContext.Instance.CurrentProgress*100).ToString("0"));
        }else if(!isShowNewBest && !GameContext.Instance.IsTut && !CubeManager.Instance.IsPractice)
		{
			BufferTime.Activate();
			SetValue<string>(()=>bufferTime,"Attempts:"+GameContext.Instance.Attempts);
		}
		yield return new WaitForSeconds(1);
		BufferTime.Deactivate();
        NewBest.Deactivate();
		SetValue<string>(()=>NewBest.Text,string.Empty);
		LevelProgress.Deactivate();
        isPlaying = false;
		// The restart is skipped if the cube manager was paused, or the player left the Game view,
		// during the wait.
		if(CubeManager.Instance.State == GameState.Pause )
		{
			yield break;
		}
		if(ViewSwitcher.GetSwitcher("VSwitcher").CurrentViewId != "Game")
			yield break;
		// Resets labels and gold icons and calls PlayGame directly, since the paused case has
		// already returned above.
		OnViewEnabled();
		// When an ad is due and loaded, the pause view opens before the full-screen ad is shown.
		if(GameFailTimer.Instance && GameFailTimer.Instance.IsShowAd() && AndroidJavaManager.IsFullScreenSmallIsReady())
		{
			GameFailTimer.Instance.Clear();
			ViewSwitcher.GetSwitcher("VSwitcher").SwitchTo("Pause",true,true);
			AndroidJavaManager.ShowFullScreenSmall();
		}
		GameContext.Instance.IsStopTouchInGame = false;
	
	}
	/// <summary>
	/// Moves the icon's anchor offset linearly from from to to over about one second of frame time,
	/// then hides it and runs the callback that frees its slot.
	/// </summary>
	IEnumerator animLoop(Image gold,Vector2 from,Vector2 to,System.Action action)
	{
		float t = 0;
		gold.Activate();
		gold.SetRunOnlyOnce(false);
		while(true)
		{
			gold.GetComponent<UIAnchor>().relativeOffset = Vector2.Lerp(from,to,t);
			t += Time.deltaTime;
			if(t > 1)
			{
				break;
			}
			yield return null;
		}
		gold.Deactivate();
		gold.SetRunOnlyOnce(true);
		action();
	}
	/// <summary>
	/// Counts down two seconds on the BufferTime label to one decimal, e.g. "1.5" after 0.5 s.
	/// Touch is blocked until the countdown ends, then the action runs if it is not null.
	/// </summary>
	IEnumerator buffer(System.Action action)
	{
		BufferTime.Activate();
		GameContext.Instance.IsStopTouchInGame = true;
		float t = 0;
		while(true)
		{
			t += Time.deltaTime;
			SetValue<string>(()=>bufferTime,(2-t).ToString("0.0"));
			if(t > 2)
			{
				break;
			}
			yield return null;
		}
		GameContext.Instance.IsStopTouchInGame = false;
		BufferTime.Deactivate();
		if(action != null)
		{
			action();
		}
	}
}
