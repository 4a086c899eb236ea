/*
 * Main menu and level-select view. It holds a main card and a strip of two LevelCards. Card1
 * always shows the current level at 0% and Card2 the adjacent level at 100%. MainPlay, Back, Left
 * and Right retarget, reset and start a pair of the four slide animations, then move
 * GameContext.Instance.Level by one. InMainCard records which panel is showing. Every slide first
 * returns if any of the four animations is running. Drag input sums horizontal deltas and fires a
 * slide at 100 units. OnViewEnabled refreshes card contents, badges, offers, sound state and
 * button visibility each time the view is shown.
 */
using UnityEngine;
using UReact;
using UReact.Views;
using System.Linq;
using System.Linq.Expressions;

public class Level : View 
{
	/// <summary>
	/// Input actions for dragging and pressing on the view.
	/// </summary>
	public ViewAction Drag;
	public ViewAction Press;

	/// <summary>
	/// Slide animations. Each call sets a new target for one pair, then resets and starts both, so
	/// a single animation moves different objects on different calls.
	/// </summary>
	public ViewAnimation N100ToZ0Animation;
	public ViewAnimation Z0ToP100Animation;
	public ViewAnimation P100ToZ0Animation;
	public ViewAnimation Z0ToN100Animation;
	
	/// <summary>
	/// True while the main card, not the level strip, is showing. Back and Left do nothing while it
	/// is true, and a left drag then opens the level strip.
	/// </summary>
	public bool InMainCard = true;

    /// <summary>
    /// Card1 holds the level currently selected. Card2 is filled with whichever neighbour is about
    /// to slide in.
    /// </summary>
    public LevelCard Card1;
    public LevelCard Card2;

    public Group MainCard;
    public Group LevelCards;

    public Image MusicBan;

	/// <summary>
	/// Set in Initialize so other code can reach the active instance.
	/// </summary>
	public static Level Current;

    public BuyNew BN;

    public LimitedOffer LO;

    public ShowMoney SM;

    public Image CubeRedPoint;
    public Image MoreGameRedPoint;

    public Image tut_mask;

    public Image BottomImg;
    public Image DailyBtn;
    public Image AchBtn;
    public Image MusicBtn;
    public Image TutBtn;
    public Image CubeBtn;
    public Image PlayBtn;

	/// <summary>
	/// When a GameObject with that name exists in the scene, most menu buttons and the money
	/// display are hidden.
	/// </summary>
	public override void Initialize () 
	{
		base.Initialize ();

		Current = this;

        if (GameObject.Find("___E_Low"))
        {
            BottomImg.Deactivate();
            DailyBtn.Deactivate();
            AchBtn.Deactivate();
            MusicBtn.Deactivate();
            TutBtn.Deactivate();
            CubeBtn.Deactivate();
            SM.Deactivate();

            
        }
    }

    public Image LeftBtn;
    public Image RightBtn;

    /// <summary>
    /// Indexes the level repository by the current level number.
    /// </summary>
    public LevelModel GetCurrentLevelModel()
    {
        return ActiveStore.ASModel<LevelModel>.Repository[GameContext.Instance.Level];
    }

    public LevelInfoPart GetCurrentLevelInfoPart()
    {
        return StaticStore<LevelInfo>.Load().Infos[GameContext.Instance.Level];
    }

    /// <summary>
    /// Returns null at LevelMAX. LevelCard.UpdateCard ignores nulls, so Card2 keeps its previous
    /// contents there.
    /// </summary>
    public LevelModel GetNextLevelModel()
    {
        if (GameContext.Instance.Level >= GameContext.LevelMAX)
        {
            return null;
        }

        return ActiveStore.ASModel<LevelModel>.Repository[GameContext.Instance.Level + 1];
    }

    public LevelInfoPart GetNextLevelInfoPart()
    {
        if (GameContext.Instance.Level >= GameContext.LevelMAX)
        {
            return null;
        }

        return StaticStore<LevelInfo>.Load().Infos[GameContext.Instance.Level + 1];
    }

    /// <summary>
    /// Returns null when Level is below 1, guarding the index from going negative.
    /// </summary>
    public LevelModel GetPrevLevelModel()
    {
        if (GameContext.Instance.Level < 1)
        {
            return null;
        }

        return ActiveStore.ASModel<LevelModel>.Repository[GameContext.Instance.Level - 1];
    }

    public LevelInfoPart GetPrevLevelInfoPart()
    {
        if (GameContext.Instance.Level < 1)
        {
            return null;
        }

        return StaticStore<LevelInfo>.Load().Infos[GameContext.Instance.Level - 1];
    }

    /// <summary>
    /// Maps a scene name to its id. Any unknown name, such as "scene_9", falls back to 1.
    /// </summary>
    public int GetGameSceneId(string str)
    {
        switch (str)
        {
            case "scene_1": return 1;
            case "scene_2": return 2;
            case "scene_3": return 3;
            case "scene_4": return 4;
            default: return 1;
        }
    }

    /// <summary>
    /// Resets and selects a game scene, then calls Positive on the camera. Each manager call is
    /// skipped when that manager is absent.
    /// </summary>
    private void selectGameScene(int i)
    {
        if (GameSceneManager.Instance)
        {
            GameSceneManager.Instance.Reset();
        }

        if (GameSceneManager.Instance)
        {
            GameSceneManager.Instance.Select(i);
        }

        if (CameraManager.Instance)
        {
            CameraManager.Instance.Positive();
        }
    }

    /// <summary>
    /// Re-syncs the whole menu on every show, since any state may have changed in another view.
    /// </summary>
    public override void OnViewEnabled()
    {
        if (ArrowManager.Instance)
        {
            ArrowManager.Instance.Hide();
        }

        // Puts both cards back at their resting positions so a slide cut off by leaving the view
        // does not persist.
        this.SetValue(() => Card1.X, "0%");
        this.SetValue(() => Card2.X, "100%");

        Card1.SetRunOnlyOnce(false);
        Card2.SetRunOnlyOnce(false);

        Card1.UpdateCard(GetCurrentLevelModel(), GetCurrentLevelInfoPart());
        Card2.UpdateCard(GetNextLevelModel(), GetNextLevelInfoPart());

        AndroidJavaManager.ShowFeatureView();

        // With 100 or more golds, the buy button pulses instead of the play button. Otherwise only
        // the play button stretches.
        if (MoneyModel.Instance.Golds >= 100)
        {
            BN.transform.localScale = Vector3.one;
            BN.GetComponent<TweenScale>().enabled = true;

            PlayBtn.GetComponent<TweenUIStretch>().enabled = false;
        }
        else
        {
            BN.transform.localScale = Vector3.one;
            BN.GetComponent<TweenScale>().enabled = false;

            PlayBtn.GetComponent<TweenUIStretch>().enabled = true;
        }

        // Returning from Pause picks a random scene. Random.Range with int arguments excludes the
        // upper bound, so ids 1 to 4.
        if (ViewSwitcher.GetSwitcher("VSwitcher") && ViewSwitcher.GetSwitcher("VSwitcher").PrevViewId == "Pause")
        {
            selectGameScene(Random.Range(1, 5));
        }

        if (GameContext.Instance.MoreGameFirst)
        {
            MoreGameRedPoint.Activate();
        }
        else
        {
            MoreGameRedPoint.Deactivate();
        }

        if (GameContext.Instance.HasNewCube)
        {
            CubeRedPoint.Activate();
        }
        else
        {
            CubeRedPoint.Deactivate();
        }

        // If the player already owns the advertised cube, the limited offer is cleared and saved
        // instead of shown.
        if (GameContext.Instance.limited_is_show)
        {
            if (CubeModel.Have(GameContext.Instance.limited_show_cube))
            {
                GameContext.GenLimited(false);
                GameContext.Instance.Save();
                LO.Deactivate();
            }
            else
            {
                LO.Activate();
            }
        }
        else
        {
            LO.Deactivate();
        }

        if (GameContext.Instance.Sound_option)
        {
            MusicBan.Deactivate();
        }
        else
        {
            MusicBan.Activate();
        }

        if (GameContext.Instance._IsTut)
        {
            tut_mask.Activate();
        }
        else
        {
            tut_mask.Deactivate();
        }

        // A progress of 0.456 becomes "46%" through the "0" format.
        this.SetValue(() => achProgress, (GameContext.Instance.AchProgress() * 100f).ToString("0") + "%");

        // The daily reward view opens on its own only when online, when a reward can be claimed
        // and when the tutorial is not pending.
        if (GameContext.Instance.IsConnected)
        {
            if (Daily.CanGet())
            {
                if (!GameContext.Instance._IsTut)
                {
                    ViewSwitcher.GetSwitcher("VSwitcher").Show("Daily", true, true);
                }
            }
        }

        // Menu music restarts only when coming from one of these views or from no previous view.
        // Other transitions leave the current music playing.
        if (ViewSwitcher.GetSwitcher("VSwitcher"))
        {
            if (ViewSwitcher.GetSwitcher("VSwitcher").PrevViewId == "Pause" ||
                ViewSwitcher.GetSwitcher("VSwitcher").PrevViewId == "Game" ||
                ViewSwitcher.GetSwitcher("VSwitcher").PrevViewId == string.Empty||
                ViewSwitcher.GetSwitcher("VSwitcher").PrevViewId == "TutDialog" ||
                ViewSwitcher.GetSwitcher("VSwitcher").PrevViewId == "Daily")
            {
                if (SoundManager.Instance)
                {
                    SoundManager.Instance.StopAll();
                }

                if (SoundManager.Instance)
                {
                    SoundManager.Instance.SelectSceneMusic();
                }

                if (SoundManager.Instance)
                {
                    SoundManager.Instance.PlayCurrentSceneMusic();
                }

                SM.OnViewEnabled();
            }
        }

        // Offers are hidden for this level type, after the checks above may have shown them.
        if (GameContext.Instance.GameLevelType == GameLevelType.E_Low)
        {
            BN.Deactivate();
            LO.Deactivate();
        }

        SM.UpdateCount();

        // The same hiding as in Initialize, repeated on each show after the code above has
        // activated elements.
        if (GameObject.Find("___E_Low"))
        {
            BottomImg.Deactivate();
            DailyBtn.Deactivate();
            AchBtn.Deactivate();
            MusicBtn.Deactivate();
            TutBtn.Deactivate();
            CubeBtn.Deactivate();
            SM.Deactivate();
        }

        // The right arrow is hidden at the last level.
        if (GameContext.Instance.Level == GameContext.LevelMAX)
        {
            RightBtn.Deactivate();
        }
        else
        {
            RightBtn.Activate();
        }

        // Clears golds when a LevelManager exists.
        if (LevelManager.Instance)
        {
            LevelManager.Instance.ClearGolds();
        }
    }

	public override void OnViewDisabled()
	{

	}

	void Update()
	{
		// The back key asks whether to leave the game.
		if (Enabled && Input.GetKeyDown(KeyCode.Escape))
			ViewSwitcher.GetSwitcher("VSwitcher").Show("GameExit", true, true);
	}

	/// <summary>
	/// While the tutorial is pending, play goes straight into the tutorial game. Otherwise it
	/// slides the main card out and the level strip in.
	/// </summary>
	public void MainPlay()
	{
        SoundManager.Button();

        if (GameContext.Instance._IsTut)
        {
            FlurryLogger.Instance.Tutorial_start("1_welcome");
            GameContext.Instance.IsTut = true;
            ViewSwitcher.GetSwitcher("VSwitcher").SwitchTo("Game", true, true);
            return;
        }

        // All slide actions refuse input while any slide is running, so overlapping slides
        // cannot corrupt the card positions.
        if (P100ToZ0Animation.IsAnimationRunning || N100ToZ0Animation.IsAnimationRunning)
        {
            return;
        }

        if (Z0ToN100Animation.IsAnimationRunning || Z0ToP100Animation.IsAnimationRunning)
        {
            return;
        }

        // Cards are reset before the slide so the strip always arrives showing the current and
        // next level.
        this.SetValue(() => Card1.X, "0%");
        this.SetValue(() => Card2.X, "100%");

        Card1.SetRunOnlyOnce(false);
        Card2.SetRunOnlyOnce(false);
		
        P100ToZ0Animation.SetAnimationTarget(LevelCards);
        Z0ToN100Animation.SetAnimationTarget(MainCard);
		
		P100ToZ0Animation.ResetAnimation();
        Z0ToN100Animation.ResetAnimation();
		
		P100ToZ0Animation.StartAnimation();
        Z0ToN100Animation.StartAnimation();

        Card1.UpdateCard(GetCurrentLevelModel(), GetCurrentLevelInfoPart());
        Card2.UpdateCard(GetNextLevelModel(), GetNextLevelInfoPart());

		// Set after the slide starts, so later swipes act on the level strip.
		InMainCard = false;

        // The right arrow is hidden at the last level.
        if (GameContext.Instance.Level == GameContext.LevelMAX)
        {
            RightBtn.Deactivate();
        }
        else
        {
            RightBtn.Activate();
        }
    }

    /// <summary>
    /// Slides the main card back in and the level strip out, refreshing cards first so the strip is
    /// correct when shown again.
    /// </summary>
    public void Back()
    {
        if (N100ToZ0Animation.IsAnimationRunning || P100ToZ0Animation.IsAnimationRunning)
        {
            return;
        }

        if (Z0ToP100Animation.IsAnimationRunning || Z0ToN100Animation.IsAnimationRunning)
        {
            return;
        }

        if (InMainCard)
        {
            return;
        }

        this.SetValue(() => Card1.X, "0%");
        this.SetValue(() => Card2.X, "100%");

        Card1.SetRunOnlyOnce(false);
        Card2.SetRunOnlyOnce(false);

        Card1.UpdateCard(GetCurrentLevelModel(), GetCurrentLevelInfoPart());
        Card2.UpdateCard(GetNextLevelModel(), GetNextLevelInfoPart());

        N100ToZ0Animation.SetAnimationTarget(MainCard);
        Z0ToP100Animation.SetAnimationTarget(LevelCards);

        InMainCard = true;

        N100ToZ0Animation.ResetAnimation();
        Z0ToP100Animation.ResetAnimation();

        N100ToZ0Animation.StartAnimation();
        Z0ToP100Animation.StartAnimation();

        SoundManager.Button();
    }

    /// <summary>
    /// Button handlers that add the click sound, so swipe-driven Left and Right stay silent.
    /// </summary>
    public void DoLeft()
    {
        SoundManager.Button();

        Left();
    }

    public void DoRight()
    {
        SoundManager.Button();

        Right();
    }

    /// <summary>
    /// At level 1, going left returns to the main card instead of a previous level.
    /// </summary>
    public void Left()
    {
        if (N100ToZ0Animation.IsAnimationRunning || P100ToZ0Animation.IsAnimationRunning)
        {
            return;
        }

        if (Z0ToP100Animation.IsAnimationRunning || Z0ToN100Animation.IsAnimationRunning)
        {
            return;
        }

        if (InMainCard)
        {
            return;
        }

        if (GameContext.Instance.Level == 1)
        {
            N100ToZ0Animation.SetAnimationTarget(MainCard);
            Z0ToP100Animation.SetAnimationTarget(LevelCards);
            InMainCard = true;
        }
        else
        {
            // Card1 is filled with the current level and Card2 with the previous one before
            // PrevLevel changes the index. Card2 then slides in showing the level that becomes
            // current.
            N100ToZ0Animation.SetAnimationTarget(Card2);
            Z0ToP100Animation.SetAnimationTarget(Card1);
            InMainCard = false;

            this.SetValue(() => Card1.X, "0%");
            this.SetValue(() => Card2.X, "100%");

            Card1.SetRunOnlyOnce(false);
            Card2.SetRunOnlyOnce(false);

            Card1.UpdateCard(GetCurrentLevelModel(), GetCurrentLevelInfoPart());
            Card2.UpdateCard(GetPrevLevelModel(), GetPrevLevelInfoPart());

            GameContext.Instance.PrevLevel();

            if (GameContext.Instance.Level == GameContext.LevelMAX)
            {
                RightBtn.Deactivate();
            }
            else
            {
                RightBtn.Activate();
            }

        }

        N100ToZ0Animation.ResetAnimation();
        Z0ToP100Animation.ResetAnimation();

        N100ToZ0Animation.StartAnimation();
        Z0ToP100Animation.StartAnimation();
    }

	/// <summary>
	/// Advances to the next level. Card2 is filled with the next level before NextLevel increments
	/// the index, so the card sliding in matches the new current level.
	/// </summary>
	public void Right()
    {
        if (P100ToZ0Animation.IsAnimationRunning || N100ToZ0Animation.IsAnimationRunning)
        {
            return;
        }

        if (Z0ToN100Animation.IsAnimationRunning || Z0ToP100Animation.IsAnimationRunning)
        {
            return;
        }

        // Past level 10, further levels require UnlockAllLevels. Otherwise the purchase view opens
        // and no slide happens.
        if (GameContext.Instance.Level == 10 && !GameContext.Instance.UnlockAllLevels)
        {
            ViewSwitcher.GetSwitcher("VSwitcher").Show("LevelPackage", true, true);
            return;
        }

        // At the last level nothing slides, but the strip is marked as showing.
        if (GameContext.Instance.Level == GameContext.LevelMAX)
        {
            InMainCard = false;
            return;
        }

        P100ToZ0Animation.SetAnimationTarget(Card2);
        Z0ToN100Animation.SetAnimationTarget(Card1);

        this.SetValue(() => Card1.X, "0%");
        this.SetValue(() => Card2.X, "100%");

        Card1.SetRunOnlyOnce(false);
        Card2.SetRunOnlyOnce(false);

        Card1.UpdateCard(GetCurrentLevelModel(), GetCurrentLevelInfoPart());
        Card2.UpdateCard(GetNextLevelModel(), GetNextLevelInfoPart());

        GameContext.Instance.NextLevel();

        P100ToZ0Animation.ResetAnimation();
        Z0ToN100Animation.ResetAnimation();
        
        P100ToZ0Animation.StartAnimation();
        Z0ToN100Animation.StartAnimation();

		InMainCard = false;

        if (GameContext.Instance.Level == GameContext.LevelMAX)
        {
            RightBtn.Deactivate();
        }
        else
        {
            RightBtn.Activate();
        }
	}
	
	/// <summary>
	/// Running total of horizontal drag since the last press or fired slide.
	/// </summary>
	private float sum;
	/// <summary>
	/// Fires once the total passes 100 units either way. Deltas of -40, -35 and -30 sum to -105,
	/// which triggers Right, or MainPlay from the main card. Resetting sum makes each further slide
	/// need another 100 units.
	/// </summary>
	public void _OnDrag(Vector2ActionData data)
	{
		sum += data.delta.x;
			
		if (sum < -100)
		{
			sum = 0.0f;
			
			if (InMainCard)
			{
				MainPlay();
			}
			else
			{
				Right();
			}
		}	
		else if (sum > 100)
		{
			sum = 0.0f;
			
			Left();				
		}
	}
	
	/// <summary>
	/// Clears the drag total at the start of each touch so earlier drags do not count.
	/// </summary>
	public void _Press()
	{
		sum = 0.0f;
	}

    /// <summary>
    /// Toggles sound, persists it, and pauses or resumes scene music to match. Does nothing for the
    /// E_Low level type.
    /// </summary>
    public void Music()
    {
        if (GameContext.Instance.GameLevelType == GameLevelType.E_Low)
        {
            return;
        }

        GameContext.Instance.Sound_option = !GameContext.Instance.Sound_option;
        GameContext.Instance.Save();

        if (GameContext.Instance.Sound_option)
        {
            if (SoundManager.Instance)
            {
                SoundManager.Instance.PlayCurrentSceneMusic();
            }

            MusicBan.Deactivate();
        }
        else
        {
            if (SoundManager.Instance)
            {
                SoundManager.Instance.PauseSceneMusic();
            }

            MusicBan.Activate();
        }

        SoundManager.Button();
    }

    /// <summary>
    /// Clears the red-point badge permanently, by saving, before opening the external games page.
    /// </summary>
    public void MoreGame()
    {
        SoundManager.Button();

        GameContext.Instance.MoreGameFirst = false;
        GameContext.Instance.Save();

        MoreGameRedPoint.Deactivate();

        AndroidJavaManager.MoreGames();
    }

    /// <summary>
    /// Starts the tutorial on demand, even after it has been completed.
    /// </summary>
    public void Tut()
    {
        SoundManager.Button();

        if (GameContext.Instance.GameLevelType == GameLevelType.E_Low)
        {
            return;
        }

        GameContext.Instance.IsTut = true;
        ViewSwitcher.GetSwitcher("VSwitcher").SwitchTo("Game", true, true);
    }

    /// <summary>
    /// Blocked for the E_Low level type, and offline with a toast message.
    /// </summary>
    public void GoDaily()
    {
        SoundManager.Button();

        if (GameContext.Instance.GameLevelType == GameLevelType.E_Low)
        {
            return;
        }

        if (!GameContext.Instance.IsConnected)
        {
            AndroidJavaManager.ShowMsg("Network Unavailable");
            return;
        }

        ViewSwitcher.GetSwitcher("VSwitcher").SwitchTo("Daily", true, true);
    }

    /// <summary>
    /// Toggles GameContext's Cheat flag, only when the PlayerPrefs key "Cheat" holds 1.
    /// </summary>
    public void GetGolds()
    {
        if (PlayerPrefs.GetInt("Cheat", 0) == 1)
        GameContext.Instance.Cheat = !GameContext.Instance.Cheat;
    }

    /// <summary>
    /// Bound text for the achievement percentage, set in OnViewEnabled.
    /// </summary>
    public string achProgress;

    /// <summary>
    /// Opens the achievement view, and GoCube below opens the cube view. Both do nothing for the
    /// E_Low level type.
    /// </summary>
    public void GoAch()
    {
        if (GameContext.Instance.GameLevelType == GameLevelType.E_Low)
        {
            return;
        }

        ViewSwitcher.GetSwitcher("VSwitcher").SwitchTo("Ach", true, true);
        SoundManager.Button();
    }

    public void GoCube()
    {
        if (GameContext.Instance.GameLevelType == GameLevelType.E_Low)
        {
            return;
        }

        ViewSwitcher.GetSwitcher("VSwitcher").SwitchTo("Cube", true, true);
        SoundManager.Button();
    }
    
}
