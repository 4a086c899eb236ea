/*
 * Runs a scripted tutorial overlay on top of the game. GenP must be called once the map is loaded.
 * It collects every TutP marker in the current map, sorted by z, and resets the stage flags.
 * Without it, ps stays empty and Update never advances the tutorial. Each frame, Update compares
 * the cube's z with the marker positions and walks the stages OK1 to OK7 in order. At each stage
 * it changes tut_text, shows or hides the tap circle, drops Time.timeScale to 0.02 for prompts and
 * logs stage start and completion. Dead, Touched and EndTut undo those slow-downs. A separate
 * branch shows two timed hints for practice mode.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UReact;
using UReact.Views;
using UnityEngine;
using System.Linq.Expressions;

public class Index : View
{
    /// <summary>
    /// Text bound to the message view through SetValue, so it must be assigned with SetValue rather
    /// than directly for the display to refresh.
    /// </summary>
    public string tut_text;
    public Image TutMsg;
    public Image TutCircle;
    /// <summary>
    /// Set in Initialize so other code can reach the active instance.
    /// </summary>
    public static Index Current;

    /// <summary>
    /// Stage-completed flags. Stage N is only checked once every earlier flag is true, so they
    /// become true strictly in order.
    /// </summary>
    public bool OK1;
    public bool OK2;
    public bool OK3;
    public bool OK4;
    public bool OK5;
    public bool OK6;
    public bool OK7;


    /// <summary>
    /// One-shot guards so a slow-down prompt fires once per approach. Dead clears them so the
    /// prompt appears again after a respawn, while the OK flags keep the reached stage.
    /// </summary>
    public bool into1;
    public bool into2;
    public bool into3;
    public bool into4;
    public bool into45;


    /// <summary>
    /// Once-only guards for the analytics calls at each stage boundary. GenP presets them to true
    /// outside the tutorial, which suppresses every logging call there.
    /// </summary>
    public bool jump_1;
    public bool jump_2;
    public bool self_jump;
    public bool double_jump;
    public bool mode_change;
    public bool hold_fly;
    public bool mode_quit;
    public bool finish;

    /// <summary>
    /// Tutorial marker objects ordered by ascending z. Update indexes ps[0] to ps[6], so the map
    /// needs at least seven markers once the tutorial runs that far.
    /// </summary>
    public List<GameObject> ps = new List<GameObject>();

    string msg1 = "Welcome to the Cube Dash!";
    string msg2 = "Tap the screen to jump.";
    string msg3 = "Tap the screen to avoid spikes.";
    string msg4 = "Use bouncer to avoid more spikes.";
    string msg5 = "Tap while you touching a jump ring to perform a new jump.";
    string msg6 = "Through the gate will change game mode.";
    string msg7 = "Hold to fly up, Release to fly down.";
    string msg8 = "Through the exit gate will back to normal mode.";
    string msg9 = "Practice mode lets you place checkpoints.";
    string msg10 = "Tap the back button to back to the last checkpoint.";

    /// <summary>
    /// Hides both overlay images at startup, so they only appear when GenP or Update activates
    /// them.
    /// </summary>
    public override void Initialize()
    {
        base.Initialize();

        Current = this;

        TutCircle.Deactivate();
        TutMsg.Deactivate();
    }

    protected override void Start()
    {
        base.Start();
    }

    /// <summary>
    /// Shows the welcome message and rebuilds the marker list from MapManager's current map. It
    /// resets all progress, so calling it again restarts the tutorial from stage one.
    /// </summary>
    public void GenP()
    {
        TutMsg.Activate();

        this.SetValue(() => tut_text, msg1);

        // Sorting by z matches the cube's forward travel, so ps[0] is the first marker the cube
        // reaches.
        ps = MapManager.Instance.Current.GetComponentsInChildren<TutP>().Select(e => e.gameObject).OrderBy(e => e.transform.position.z).ToList();

        OK1 = false;
        OK2 = false;
        OK3 = false;
        OK4 = false;
        OK5 = false;
        OK6 = false;
        OK7 = false;

        into1 = false;
        into2 = false;
        into3 = false;
        into4 = false;
        into45 = false;

        // With _IsTut true these start false, so each stage's start and completion is logged
        // exactly once per GenP.
        jump_1 = !GameContext.Instance._IsTut;
        jump_2 = !GameContext.Instance._IsTut;
        self_jump = !GameContext.Instance._IsTut;
        double_jump = !GameContext.Instance._IsTut;
        mode_change = !GameContext.Instance._IsTut;
        hold_fly = !GameContext.Instance._IsTut;
        mode_quit = !GameContext.Instance._IsTut;
        finish = !GameContext.Instance._IsTut;
    }

    /// <summary>
    /// Called when the player taps during a prompt. It restores normal speed after the 0.02
    /// slow-down and hides the tap hint.
    /// </summary>
    public void Touched()
    {
        Time.timeScale = 1f;
        TutCircle.Deactivate();
    }

    /// <summary>
    /// Restores speed and clears the into flags, but not the OK flags. A prompt at the current
    /// stage can therefore fire again on the next approach.
    /// </summary>
    public void Dead()
    {
        Time.timeScale = 1f;

        TutCircle.Deactivate();

        into1 = false;
        into2 = false;
        into3 = false;
        into4 = false;
        into45 = false;

    }
    
    public void End()
    {
        TutMsg.Deactivate();
    }

    /// <summary>
    /// Leaves tutorial mode entirely. It restores time, hides the overlay, stops the cube, clears
    /// golds and revive points when those managers exist, recycles the map and returns the cube to
    /// GameState.Normal.
    /// </summary>
    public void EndTut()
    {
        Time.timeScale = 1f;

        TutMsg.Deactivate();

        TutCircle.Deactivate();

        CubeManager.Instance.Stop();

        GameContext.Instance.IsTut = false;

        if (LevelManager.Instance)
        {
            LevelManager.Instance.ClearGolds();
        }

        if (CubeManager.Instance)
        {
            CubeManager.Instance.ClearRevivePoints();
        }

        MapManager.Instance.Recycling();

        CubeManager.Instance.State = GameState.Normal;
    }

    /// <summary>
    /// Ends the practice hint early and persists that it was shown.
    /// </summary>
    public void TutPracticeEnd()
    {
        TutMsg.Deactivate();
        GameContext.Instance.TutPractice = false;
        GameContext.Instance.Save();
    }

    /// <summary>
    /// Seconds each practice hint has been visible. Both accumulate Time.deltaTime, which is scaled
    /// time, so a reduced timeScale stretches them.
    /// </summary>
    public float TutPracticeTime1;
    public float TutPracticeTime2;

    /// <summary>
    /// Per-frame driver for both the practice hints and the tutorial stage machine.
    /// </summary>
    void Update()
    {
        if (!CubeManager.Instance)
        {
            return;
        }

        // Nothing to do unless a practice hint or the tutorial is active.
        if (!GameContext.Instance.TutPractice && !GameContext.Instance.IsTut)
        {
            return;
        }

        // The first hint stays up while its timer is below 3 seconds of play in practice mode.
        if (GameContext.Instance.TutPractice)
        {
            if (CubeManager.Instance.IsPlaying && CubeManager.Instance.IsPractice)
            {
                if (TutPracticeTime1 < 3f)
                {
                    TutMsg.Activate();

                    this.SetValue(() => tut_text, msg9);
                    TutPracticeTime1 += Time.deltaTime;
                }
            }
        }

        // The second hint replaces the first once the first has passed 3 seconds, and runs for its
        // own 3 seconds.
        if (GameContext.Instance.TutPractice)
        {
            if (CubeManager.Instance.IsPlaying && CubeManager.Instance.IsPractice)
            {
                if (TutPracticeTime1 > 3f)
                {
                    if (TutPracticeTime2 < 3f)
                    {
                        this.SetValue(() => tut_text, msg10);
                        TutPracticeTime2 += Time.deltaTime;
                    }
                }
            }
        }

        // After the second hint's 3 seconds, the flag is cleared and saved, so the hints never
        // show again.
        if (TutPracticeTime2 > 3f)
        {
            TutMsg.Deactivate();
            GameContext.Instance.TutPractice = false;
            GameContext.Instance.Save();
        }

        // Only one stage branch below runs per frame, selected by the first OK flag that is still
        // false.
        if (GameContext.Instance.IsTut && CubeManager.Instance.IsPlaying)
        {
            // Guards against indexing before GenP has collected markers.
            if (ps.Count == 0)
            {
                return;
            }

            if (!OK1)
            {
                // The prompt fires 2 units before the first marker. With the marker at z=10, it
                // appears once z passes 8.
                if ((CubeManager.Instance.transform.position.z > ps[0].transform.position.z - 2f) && !into1)
                {
                    this.SetValue(() => tut_text, msg2);

                    TutCircle.Activate();

                    // 0.02 runs the game at 2 percent speed, so one game second lasts 50 real
                    // seconds while the player reads the prompt and taps.
                    Time.timeScale = 0.02f;

                    into1 = true;

                    if (jump_1 == false)
                    {
                        jump_1 = true;
                        FlurryLogger.Instance.Tutorial_Complete("1_welcome");
                        FlurryLogger.Instance.Tutorial_start("2_jump_1");
                    }
                }

                // The stage completes 1 unit past the marker, z > 11 in the example above. This
                // also restores speed in case no tap came.
                if (CubeManager.Instance.transform.position.z > ps[0].transform.position.z + 1f)
                {
                    this.SetValue(() => tut_text, msg3);

                    OK1 = true;

                    TutCircle.Deactivate();
                    Time.timeScale = 1f;

                    if (jump_2 == false)
                    {
                        jump_2 = true;
                        FlurryLogger.Instance.Tutorial_Complete("2_jump_1");
                        FlurryLogger.Instance.Tutorial_start("3_jump_2");
                    }
                }
            }
            else if (OK1 && !OK2)
            {

                // Same prompt pattern as the first marker, but completion needs 2 units past it.
                if (CubeManager.Instance.transform.position.z > ps[1].transform.position.z - 2f && !into2)
                {
                    this.SetValue(() => tut_text, msg3);

                    TutCircle.Activate();

                    Time.timeScale = 0.02f;

                    into2 = true;
                }

                if (CubeManager.Instance.transform.position.z > ps[1].transform.position.z + 2f)
                {
                    this.SetValue(() => tut_text, msg4);

                    OK2 = true;

                    TutCircle.Deactivate();
                    Time.timeScale = 1f;

                    if (self_jump == false)
                    {
                        self_jump = true;
                        FlurryLogger.Instance.Tutorial_Complete("3_jump_2");
                        FlurryLogger.Instance.Tutorial_start("4_self_jump");
                    }
                }

            }
            else if (OK1 && OK2 && !OK3)
            {
                // This stage has no slow-down prompt. It completes 4 units after the third marker.
                if (CubeManager.Instance.transform.position.z > ps[2].transform.position.z + 4f)
                {
                    this.SetValue(() => tut_text, msg5);

                    OK3 = true;

                    Time.timeScale = 1f;

                    if (double_jump == false)
                    {
                        double_jump = true;
                        FlurryLogger.Instance.Tutorial_Complete("4_self_jump");
                        FlurryLogger.Instance.Tutorial_start("5_double_jump");
                    }
                }
            }
            else if (OK1 && OK2 && OK3 && !OK4)
            {
                // Stage with two prompts. With the fourth marker at z=50, the first prompt fires
                // at z>44, the second while z lies within 0.5 of 50, and the stage completes past
                // z=56.
                if ((CubeManager.Instance.transform.position.z > ps[3].transform.position.z - 6f) && !into4)
                {

                    this.SetValue(() => tut_text, msg5);

                    TutCircle.Activate();

                    Time.timeScale = 0.02f;

                    into4 = true;
                }
                // into45 keeps the second, on-marker prompt to once per approach, separately from
                // into4.
                if ((Mathf.Abs(CubeManager.Instance.transform.position.z - ps[3].transform.position.z) < 0.5f) && !into45)
                {

                    TutCircle.Activate();

                    Time.timeScale = 0.02f;

                    into45 = true;
                }

                // Completing the stage clears both prompts at once, whichever of them was showing.
                if (CubeManager.Instance.transform.position.z > ps[3].transform.position.z + 6f)
                {
                    this.SetValue(() => tut_text, msg6);

                    TutCircle.Deactivate();

                    OK4 = true;

                    Time.timeScale = 1f;

                    if (mode_change == false)
                    {
                        mode_change = true;
                        FlurryLogger.Instance.Tutorial_Complete("5_double_jump");
                        FlurryLogger.Instance.Tutorial_start("6_mode_change");
                    }
                }
            }
            else if (OK1 && OK2 && OK3 && OK4 && !OK5)
            {
                // This stage changes no message. It only confirms the cube has passed 1 unit
                // beyond the fifth marker.
                if (CubeManager.Instance.transform.position.z > ps[4].transform.position.z + 1f)
                {
                    OK5 = true;

                    Time.timeScale = 1f;
                }
            }
            else if (OK1 && OK2 && OK3 && OK4 && OK5 && !OK6)
            {

                // Completes as soon as the cube crosses the sixth marker itself, with no offset.
                if (CubeManager.Instance.transform.position.z > ps[5].transform.position.z)
                {
                    this.SetValue(() => tut_text, msg7);

                    OK6 = true;

                    Time.timeScale = 1f;

                    if (hold_fly == false)
                    {
                        hold_fly = true;
                        FlurryLogger.Instance.Tutorial_Complete("6_mode_change");
                        FlurryLogger.Instance.Tutorial_start("7_hold_fly");
                    }
                }
            }
            else if (OK1 && OK2 && OK3 && OK4 && OK5 && OK6 && !OK7)
            {

                // The exit message appears 6 units before the seventh marker.
                if (CubeManager.Instance.transform.position.z > ps[6].transform.position.z - 6f)
                {
                    this.SetValue(() => tut_text, msg8);

                    OK7 = true;

                    if (mode_quit == false)
                    {
                        mode_quit = true;
                        FlurryLogger.Instance.Tutorial_Complete("7_hold_fly");
                        FlurryLogger.Instance.Tutorial_start("8_mode_quit");
                    }

                    Time.timeScale = 1f;
                }
            }
            else if (OK1 && OK2 && OK3 && OK4 && OK5 && OK6 && OK7)
            {

                // The final step reuses the seventh marker. The overlay closes 8 units past it,
                // and completion is logged once.
                if (CubeManager.Instance.transform.position.z > ps[6].transform.position.z + 8f)
                {
                    TutMsg.Deactivate();

                    if (finish == false)
                    {
                        finish = true;
                        FlurryLogger.Instance.Tutorial_Complete("8_mode_quit");
                    }
                }
            }


        }
    }
}
