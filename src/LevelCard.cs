/*
 * A single level card in the Level view's sliding strip. UpdateCard fills it from a level model
 * and its static info. Play starts the game for the current level unless a slide is running. Drag
 * and press input is forwarded to the parent Level, so swiping over a card moves the whole strip.
 */
using UnityEngine;
using UReact;
using UReact.Views;
using System.Linq.Expressions;

public class LevelCard : View 
{
	public ViewAction Drag;
	public ViewAction Press;
	
	public _string Title;
	public _string NormalProgressValue;
	public _string NormalProgress;

	/// <summary>
	/// The parent Level, resolved in Initialize. Play and the input forwarders depend on it being
	/// set.
	/// </summary>
	private Level level;

	public Image Img;
    public Image R;

    public Image ProgressBar;
			
	public override void Initialize () 
	{
		base.Initialize ();

		level = ComponentParentView as Level;
	}
	
	/// <summary>
	/// Leaves the card unchanged if either argument is null, as at the ends of the level range. A
	/// progress of 0.456 gives "46%", "46" and a bar width of "46%".
	/// </summary>
	public void UpdateCard(LevelModel lm, LevelInfoPart lip)
	{
        if (lm == null || lip == null)
        {
            return;
        }

		NormalProgress.Value = (lm.NormalProgress*100).ToString("0") + "%";
        
        NormalProgressValue.Value = (lm.NormalProgress * 100).ToString("0");

		Title.Value = lip.name;

        this.SetValue(() => Img.Src, lip.scene);

        this.SetValue(() => ProgressBar.Width, (lm.NormalProgress * 100).ToString("0") + "%");

        ProgressBar.SetRunOnlyOnce(false);

        if (lip.rotated)
        {
            R.Activate();
        }
        else
        {
            R.Deactivate();
        }
    }

	/// <summary>
	/// Refuses to start while any of the parent's slides runs, so a tap mid-slide cannot launch the
	/// wrong level.
	/// </summary>
	public void Play()
	{
        if (level.N100ToZ0Animation.IsAnimationRunning)
        {
            return;
        }

        if (level.Z0ToP100Animation.IsAnimationRunning)
        {
            return;
        }

        if (level.P100ToZ0Animation.IsAnimationRunning)
        {
            return;
        }

        if (level.Z0ToN100Animation.IsAnimationRunning)
        {
            return;
        }

        SoundManager.Button();

        string levelId = GameContext.Instance.GetLevelInfo().id;

        FlurryLogger.Instance.Level_Play(levelId);

        // The first-play event is logged once per level. The flag is saved and PlayerPrefs flushed
        // so it survives restarts.
        if (!GameContext.Instance.GetLevelModel().FirstPlay)
        {
            FlurryLogger.Instance.Level_Play_First(levelId);
            GameContext.Instance.GetLevelModel().FirstPlay = true;
            GameContext.Instance.GetLevelModel().Save();
            PlayerPrefs.Save();
        }

        ViewSwitcher.GetSwitcher("VSwitcher").SwitchTo("Game", true, true);
	}
	
	/// <summary>
	/// Forwards to the parent so the shared drag total and its thresholds apply over cards too.
	/// </summary>
	public void _OnDrag(Vector2ActionData data)
	{
		this.level._OnDrag(data);	
	}
	
	public void _Press()
	{
		this.level._Press();
	}
}
