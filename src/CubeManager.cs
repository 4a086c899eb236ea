/*
 * Drives the player cube. It switches among four movement pattern components (gravity, UFO, bird
 * and arrow), moves the object forward along Z each frame, and checks for fatal contact with
 * blocks and obstacles. Play reads State to choose between resuming, respawning at a checkpoint or
 * tutorial spot, and resetting the whole level; it then sets State to Normal and, when a map is
 * present, orients camera, scene and map by the map's Reverse flag. Failure goes through
 * CallFailed, which stops the cube and raises Failed. In practice runs, a coroutine started in
 * Start pushes checkpoints onto a stack, and PrevRevivePoint and CurrentRevivePoint respawn from
 * that stack.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using System.Xml.Linq;

public class CubeManager : MonoBehaviour
{
    /// <summary>
    /// Selects which component GetCurrentPattern returns. Assigning it directly does not enable or
    /// disable any pattern; ChangeGP does both.
    /// </summary>
    public GamePattern GP;
    /// <summary>
    /// Pause, Fail, Success and Normal pick the branch Play takes. Pause sets Pause, CallFailed
    /// sets Fail, and Play and Stop end by setting Normal.
    /// </summary>
    public GameState State;
    /// <summary>
    /// Gates forward motion, collision checks and checkpoint generation.
    /// </summary>
    public bool IsPlaying;
    /// <summary>
    /// Practice runs collect checkpoints and enable key X, and resuming one clears golds instead of
    /// generating them.
    /// </summary>
    public bool IsPractice;
    /// <summary>
    /// When set while a resumed run is no longer practice, Play resets the level as for a fresh
    /// attempt and clears this flag.
    /// </summary>
    public bool PrevIsPractice;
    public delegate void FailedDelegate();
    public delegate void SuccessDelegate();
    /// <summary>
    /// Raised by CallFailed after the cube is stopped and State is already Fail.
    /// </summary>
    public FailedDelegate Failed;
    public SuccessDelegate Success;
    public GameObject CurrentMap;
    /// <summary>
    /// Assigned in Awake, so the most recently awakened CubeManager is the one Instance returns.
    /// </summary>
    private static CubeManager instance;
    public static CubeManager Instance { get { return CubeManager.instance; } }
    public GameObject p1;
    public GameObject p2;
    public GameObject core;
    public GameObject propeller;
    public GameObject smoke;
    public GameObject arrowModel;
    /// <summary>
    /// Units per second added to Z in Update as deltaTime times ZSpeed; at 1 and 60 frames per
    /// second that is about 0.0167 per frame.
    /// </summary>
    public float ZSpeed = 1; // Z
    public GameObject Cube;
    /// <summary>
    /// All four are fetched from this same GameObject in Awake; ChangeGP leaves exactly one of them
    /// enabled.
    /// </summary>
    private IGamePattern simulateGravity;
    private IGamePattern ufo;
    private IGamePattern bird;
    private IGamePattern arrow;
    /// <summary>
    /// Newest checkpoint on top, so Peek gives the most recent respawn spot.
    /// </summary>
    public Stack<RevivePoint> RevivePoints = new Stack<RevivePoint>();
    public GameObject RevivePointParent;
    /// <summary>
    /// Within this class it is only ever reset to 0, by CallFailed.
    /// </summary>
    public float RevivePointTime;

    /// <summary>
    /// Child objects are found by name and handed to every pattern before any Play or ChangeGP call
    /// can use them. Only the gravity pattern gets the Cube here; the others receive it in
    /// ReplaceCube.
    /// </summary>
    void Awake()
    {
        simulateGravity = GetComponent<SimulateGravity>();
        ufo = GetComponent<UFO>();
        bird = GetComponent<Bird>();
        arrow = GetComponent<Arrow>();
        instance = this;
        p1 = gameObject.FindChild("p1");
        p2 = gameObject.FindChild("p2");
        core = gameObject.FindChild("core");
        propeller = gameObject.FindChild("propeller");
        smoke = gameObject.FindChild("smoke");
        arrowModel = gameObject.FindChild("arrow");
        simulateGravity.SetP1(p1);
        simulateGravity.SetP2(p2);
        simulateGravity.SetCore(core);
        simulateGravity.SetCube(Cube);
        ufo.SetP1(p1);
        ufo.SetP2(p2);
        ufo.SetCore(core);
        bird.SetP1(p1);
        bird.SetP2(p2);
        bird.SetCore(core);
        arrow.SetP1(p1);
        arrow.SetP2(p2);
        arrow.SetCore(core);

        // Decorative models start hidden; ChangeGP shows the one that matches the pattern.
        if (propeller)
            propeller.Hide();
        if (smoke)
            smoke.Hide();
        if (arrowModel)
            arrowModel.Hide();
    }

    /// <summary>
    /// Hides all three models, then stops and disables the other three patterns before enabling and
    /// playing the chosen one. It shows smoke for UFO, the propeller for bird and the arrow model
    /// for arrow. A GP outside the four values matches no branch and leaves the pattern components
    /// as they were.
    /// </summary>
    public void ChangeGP(GamePattern gp)
    {
        if (propeller)
            propeller.Hide();
        if (smoke)
            smoke.Hide();
        if (arrowModel)
            arrowModel.Hide();
        this.GP = gp;
        if (GP == GamePattern.SimulateGravity)
        {
            ufo.Stop();
            bird.Stop();
            arrow.Stop();
            ufo.SetEnable(false);
            bird.SetEnable(false);
            arrow.SetEnable(false);
            simulateGravity.SetEnable(true);
            simulateGravity.Play();
            // On low-quality levels the Cube's first child is removed. DestroyImmediate takes
            // effect at once, so childCount is already lower for the next check.
            if (GameContext.Instance.GameLevelType == GameLevelType.E_Low && Cube.transform.childCount > 0)
                DestroyImmediate(Cube.transform.GetChild(0).gameObject);
        }
        else if (GP == GamePattern.UFO)
        { // UFO
            simulateGravity.Stop();
            bird.Stop();
            arrow.Stop();
            simulateGravity.SetEnable(false);
            bird.SetEnable(false);
            arrow.SetEnable(false);
            ufo.SetEnable(true);
            ufo.Play();
            if (smoke)
                smoke.Show();
            if (GameContext.Instance.GameLevelType == GameLevelType.E_Low && Cube.transform.childCount > 0)
                DestroyImmediate(Cube.transform.GetChild(0).gameObject);
        }
        else if (GP == GamePattern.Bird)
        { // bird
            ufo.Stop();
            simulateGravity.Stop();
            arrow.Stop();
            ufo.SetEnable(false);
            simulateGravity.SetEnable(false);
            arrow.SetEnable(false);
            bird.SetEnable(true);
            bird.Play();
            if (propeller)
                propeller.Show();
            if (GameContext.Instance.GameLevelType == GameLevelType.E_Low && Cube.transform.childCount > 0)
                DestroyImmediate(Cube.transform.GetChild(0).gameObject);
            // The propeller animation starts only after the model has been shown.
            if (propeller)
                propeller.animation.Play();
        }
        else if (GP == GamePattern.Arrow)
        { // arrow
            ufo.Stop();
            bird.Stop();
            simulateGravity.Stop();
            ufo.SetEnable(false);
            bird.SetEnable(false);
            simulateGravity.SetEnable(false);
            arrow.SetEnable(true);
            arrow.Play();
            if (arrowModel)
                arrowModel.Show();
            if (GameContext.Instance.GameLevelType == GameLevelType.E_Low && Cube.transform.childCount > 0)
                DestroyImmediate(Cube.transform.GetChild(0).gameObject);
        }
        // Reached for any GP, including values that match no branch.
        if (Cube)
            Cube.transform.localEulerAngles = Vector3.zero;
    }

    /// <summary>
    /// Returns null for any GP other than the four known values.
    /// </summary>
    public IGamePattern GetCurrentPattern()
    {
        if (GP == GamePattern.SimulateGravity)
            return simulateGravity;
        else if (GP == GamePattern.UFO)
            return ufo;
        else if (GP == GamePattern.Bird)
            return bird;
        else if (GP == GamePattern.Arrow)
            return arrow;
        else
            return null;
    }

    void Start()
    {
        // Runs once; the coroutine loops for the lifetime of this object.
        StartCoroutine(this.loopGenRevivePoint());
    }

    /// <summary>
    /// Rebuilds the Cube only when none exists or its name differs from GameContext.CubeId. The
    /// name set at the end makes later calls with the same id do nothing. The prefab path starts
    /// with Cube_Low/ or Cube/ depending on level type.
    /// </summary>
    public void ReplaceCube()
    {
        if (!Cube || Cube.name != GameContext.Instance.CubeId)
        {
            if (Cube)
                DestroyImmediate(Cube);
            GameObject obj = null;
            if (GameContext.Instance.GameLevelType == GameLevelType.E_Low)
                obj = Resources.Load ("Cube_Low/" + GameContext.Instance.CubeId) as GameObject;
            else
                obj = Resources.Load ("Cube/" + GameContext.Instance.CubeId) as GameObject;
            Cube = Instantiate (obj) as GameObject;
            // Parented to core with zero local position and rotation and unit scale, so it sits
            // exactly at core's origin and orientation.
            Cube.transform.parent = core.transform;
            Cube.transform.localPosition = Vector3.zero;
            Cube.transform.localEulerAngles = Vector3.zero;
            Cube.transform.localScale = Vector3.one;

            // Setting a value on sharedMaterial changes it for every renderer that uses the same
            // material asset.
            Cube.renderer.sharedMaterial.SetFloat ("_MaskPower", 0.0f);
            Cube.layer = LayerMask.NameToLayer ("Cube");
            Cube.name = GameContext.Instance.CubeId;

            // The previous Cube was destroyed above, so all four patterns must be given the new
            // one.
            simulateGravity.SetCube (Cube);
			ufo.SetCube(Cube);
			bird.SetCube(Cube);
			arrow.SetCube(Cube);
            // The first child goes onto the Cube layer before low-quality levels remove it below.
            if (Cube.transform.childCount > 0)
                Cube.transform.GetChild (0).gameObject.layer = LayerMask.NameToLayer ("Cube");

            if (GameContext.Instance.GameLevelType == GameLevelType.E_Low && Cube.transform.childCount > 0)
                DestroyImmediate (Cube.transform.GetChild (0).gameObject);
        }
    }

    /// <summary>
    /// Sets time scale to 1, shows core and refreshes the Cube, then branches on State. Pause
    /// resumes the current pattern in place. Fail respawns at a tutorial spot or checkpoint, or
    /// restarts while counting an attempt. Success and Normal start a new level with Attempts reset
    /// to 1.
    /// </summary>
    public void Play()
    {
        Time.timeScale = 1;
        this.core.Show();
		ReplaceCube();

        if (this.State == GameState.Pause)
        {

            this.IsPlaying = true;
            // Re-applying the current GP restarts that pattern and shows its model again after
            // Pause.
            this.ChangeGP(this.GP);

            if (SoundManager.Instance)
                SoundManager.Instance.ResumeCurrentSceneMusic();

            if (IsPractice)
            {
                if (LevelManager.Instance)
                    LevelManager.Instance.ClearGolds();
            }
            else
            {
                // Leaving practice on resume discards the practice position and checkpoints,
                // restarting at the origin in gravity mode. Unlike a failed normal run, it does
                // not count an attempt or restart the music.
                if (PrevIsPractice && !IsPractice)
                {
                    if (LevelManager.Instance)
                        LevelManager.Instance.GenGolds();
                    this.GP = GamePattern.SimulateGravity;
                    this.Reset();
                    this.ChangeGP(GP);
                    transform.eulerAngles = Vector3.zero;
                    this.IsPlaying = true;
                    // Checkpoint objects are destroyed before the stack is emptied; clearing the
                    // stack alone would leave them in the scene.
                    RevivePoints.ToList().ForEach(e =>
                                                  {
                        DestroyImmediate(e.Point);
                    });
                    RevivePoints.Clear();
                    PrevIsPractice = false;
                }
            }
            if (ShowMoney.Current)
                ShowMoney.Current.Double();
            if (GameFailTimer.Instance)
            {
                GameFailTimer.Instance.Play();
            }
        }
        else if (this.State == GameState.Fail)
        {
            if (GameSceneManager.Instance)
                GameSceneManager.Instance.Reset();
            // Tutorial respawn goes in front of the first unfinished stage by its OK flag, using
            // ps positions. For example, with OK1 false and ps[0] at z=30, the cube goes to (0,
            // 0.5, 25). X is always 0 because only up and forward vectors are summed.
            if (GameContext.Instance.IsTut)
            {
                if (Index.Current)
                {
                    if (!Index.Current.OK1)
                    {
                        transform.position = Vector3.up * 0.5f + (Index.Current.ps[0].transform.position.z - 5) * Vector3.forward;
                    }
                    else if (!Index.Current.OK2)
                    {
                        transform.position = Vector3.up * 0.5f + (Index.Current.ps[1].transform.position.z - 5) * Vector3.forward;
                    }
                    else if (!Index.Current.OK3)
                    {
                        transform.position = Vector3.up * 0.5f + (Index.Current.ps[2].transform.position.z - 5) * Vector3.forward;
                    }
                    else if (!Index.Current.OK4)
                    {
                        transform.position = Vector3.up * 2.5f + (Index.Current.ps[3].transform.position.z - 11) * Vector3.forward;
                    }
                    else if (!Index.Current.OK5)
                    {
                        transform.position = Vector3.up * 2.5f + (Index.Current.ps[4].transform.position.z - 5) * Vector3.forward;
                    }
                    else if (!Index.Current.OK7)
                    {
                        // With OK7 unfinished, the cube goes to ps[4]'s Z with no offset.
                        transform.position = Vector3.up * 2.5f + Index.Current.ps[4].transform.position.z * Vector3.forward;
                    }
                    else
                    {
                        // With all checked flags set, the cube respawns 2 units past ps[5].
                        transform.position = Vector3.up * 2.5f + (Index.Current.ps[5].transform.position.z + 2) * Vector3.forward;
                    }
                    this.ChangeGP(GP);
                    transform.eulerAngles = Vector3.zero;
                    this.IsPlaying = true;
                }
            }
            else if (IsPractice)
            {
                this.ChangeGP(GP);
                transform.eulerAngles = Vector3.zero;
                this.IsPlaying = true;
                // State is still Fail at this point. So with an empty stack, or a top checkpoint
                // whose object is gone, CurrentRevivePoint sends the cube to the origin in gravity
                // mode. It also overrides the pattern just applied with the checkpoint's GP.
                this.CurrentRevivePoint();
            }
            else
            {

                // A failed normal run regenerates golds, restarts at the origin, discards
                // checkpoints and counts one more attempt.
                if (LevelManager.Instance)
                    LevelManager.Instance.GenGolds();
                this.GP = GamePattern.SimulateGravity;
                this.Reset();
                this.ChangeGP(GP);
                transform.eulerAngles = Vector3.zero;
                this.IsPlaying = true;
                RevivePoints.ToList().ForEach(e =>
                                              {
                    DestroyImmediate(e.Point);
                });
                RevivePoints.Clear();
                GameContext.Instance.Attempts++;

                if (SoundManager.Instance)
                    SoundManager.Instance.StopAll ();
                if (SoundManager.Instance)
                    SoundManager.Instance.SelectSceneMusic ();
                if (SoundManager.Instance)
                    SoundManager.Instance.PlayCurrentSceneMusic ();
            }
            if (ShowMoney.Current)
                ShowMoney.Current.Double();
            if (GameFailTimer.Instance)
            {
                GameFailTimer.Instance.Play();
            }
        }
        else if (this.State == GameState.Success || this.State == GameState.Normal)
        {
            // Practice is forced off before the scene and level are generated, so the checkpoint
            // coroutine stops adding points.
            IsPractice = false;
            SelectGameScene();
            this.GP = GamePattern.SimulateGravity;
            this.Reset();
            this.ChangeGP(GP);
            transform.eulerAngles = Vector3.zero;
            this.IsPlaying = true;
            RevivePoints.ToList().ForEach(e =>
                                          {
                DestroyImmediate(e.Point);
            });
            RevivePoints.Clear();
            if (SoundManager.Instance)
                SoundManager.Instance.StopAll();
            if (SoundManager.Instance)
                SoundManager.Instance.SelectSceneMusic ();
            if (SoundManager.Instance)
                SoundManager.Instance.PlayCurrentSceneMusic ();
            GameContext.Instance.Attempts = 1;
            if (ShowMoney.Current)
                ShowMoney.Current.Double();
            if (GameFailTimer.Instance)
            {
                // The timer is cleared before playing so a new level starts from zero, unlike the
                // Pause and Fail branches.
                GameFailTimer.Instance.Clear();
                GameFailTimer.Instance.Play();
            }
            // ResetCube is called through the concrete SimulateGravity type, not through the
            // pattern field.
            if (gameObject.GetComponent<SimulateGravity>())
                gameObject.GetComponent<SimulateGravity>().ResetCube();
        }
        // Set after every branch, so a second Play without an intervening Pause or failure takes
        // the Success/Normal branch and restarts the level.
        this.State = GameState.Normal;
        
        // CurrentMap changes only when a "_Maps" object exists; otherwise the previous reference
        // is kept.
        if (GameObject.Find("_Maps"))
            CurrentMap = GameObject.Find("_Maps");
        
        if (CurrentMap)
        {
            // The map's Reverse flag switches camera, current scene and map together to mirrored
            // or normal orientation.
            if (CurrentMap.GetComponent<MapInfo>().Reverse)
            {
                CameraManager.Instance.Reverse();
                if (GameSceneManager.Instance)
                    GameSceneManager.Instance.GetCurrentGameScene().GetComponent<GameSceneInfo>().Reverse();
                MapManager.Instance.Reverse();
            }
            else
            {
                CameraManager.Instance.Positive();
                if (GameSceneManager.Instance)
                    GameSceneManager.Instance.GetCurrentGameScene().GetComponent<GameSceneInfo>().Positive();
                MapManager.Instance.Positive();
            }
        }

        GetComponent<Follow>().Begin();
    }

    /// <summary>
    /// In editor mode only the scene manager is reset. Otherwise a tutorial or normal level is
    /// generated, and the scene is chosen from the LevelInfo entry at the matching index.
    /// </summary>
    public void SelectGameScene()
    {
        if (GameSceneManager.Instance)
            GameSceneManager.Instance.Reset();
        if (!MapManager.Instance.EditorMode)
            if (GameContext.Instance.IsTut)
            {
                if (LevelManager.Instance)
                    LevelManager.Instance.GenTutLevel();
                if (GameSceneManager.Instance)
                    GameSceneManager.Instance.Select(GetGameSceneId(StaticStore<LevelInfo>.Load().Infos[GameContext.Instance.GetTutLevelIndex()].scene));
                if (Index.Current)
                    Index.Current.GenP();
            }
            else
            {
                if (LevelManager.Instance)
                    LevelManager.Instance.GenLevel();
                if (GameSceneManager.Instance)
                    GameSceneManager.Instance.Select(GetGameSceneId(StaticStore<LevelInfo>.Load().Infos[GameContext.Instance.GetLevelIndex()].scene));
            }
    }

    /// <summary>
    /// Maps "scene_1" to "scene_4" onto 1 to 4; any other string, including null, falls back to 1.
    /// </summary>
    public int GetGameSceneId(string str)
    {
        switch (str)
        {
            case "scene_1":
                return 1;
            case "scene_2":
                return 2;
            case "scene_3":
                return 3;
            case "scene_4":
                return 4;
        }
        return 1;
    }

    public void DoSuccess()
    {
        if (Success != null)
        {
            Success();
        }
    }

    /// <summary>
    /// Stops the pattern, hides the models and core, and sets State to Normal. It leaves
    /// checkpoints in place.
    /// </summary>
    public void Stop()
    {
        GetCurrentPattern().Stop();
        if (propeller)
            propeller.Hide();
        if (smoke)
            smoke.Hide();
        if (arrowModel)
            arrowModel.Hide();
        IsPlaying = false;
        core.Hide();
        State = GameState.Normal;
        if (GameSceneManager.Instance)
            GameSceneManager.Instance.Reset();
        if (GameFailTimer.Instance)
            GameFailTimer.Instance.Pause();
        if (ShowMoney.Current)
            ShowMoney.Current.Single();
    }

    /// <summary>
    /// Moves only the position; callers reset rotation and pattern themselves.
    /// </summary>
    public void Reset()
    {
        transform.position = Vector3.up * 0.5f;
    }
    /// <summary>
    /// Places the cube 20 units beyond EndTrigger along Z and 0.5 up. A trigger at (0, 0, 300)
    /// gives (0, 0.5, 320). Rotations are zeroed and models hidden, but IsPlaying and State are
    /// left unchanged.
    /// </summary>
    public void ToPut()
    {
        if (EndTrigger.Instance)
        {
            transform.position = EndTrigger.Instance.transform.position + Vector3.forward * 20 + Vector3.up * 0.5f;
        }
        core.Show();
        gameObject.transform.localEulerAngles = Vector3.zero;
        if (Cube)
            Cube.transform.localEulerAngles = Vector3.zero;

        if (propeller)
            propeller.Hide();
        if (smoke)
            smoke.Hide();
        if (arrowModel)
            arrowModel.Hide();
    }

    public void Jump()
    {
        GetCurrentPattern().Jump();
    }

    /// <summary>
    /// Setting State to Pause makes the next Play resume in place. The stopped propeller animation
    /// is restarted by ChangeGP during that Play.
    /// </summary>
    public void Pause()
    {
        State = GameState.Pause;
        IsPlaying = false;
        if (propeller)
            propeller.animation.Stop();
        if (ShowMoney.Current)
            ShowMoney.Current.Single();
        if (GameFailTimer.Instance)
            GameFailTimer.Instance.Pause();
    }

    /// <summary>
    /// Runs Block-layer ray tests only. The forward ray starts 1 unit behind and 0.5 above p1 and
    /// reaches 10 units; a hit within 1 fails. For example, with p1 at z=10 the origin is at z=9,
    /// so a block face at z=9.8 is 0.8 away and fails.
    /// </summary>
    void MainUpdate()
    {
        if (!IsPlaying)
            return;
        RaycastHit hit;
        Vector3 ray = Vector3.forward * -1 + Vector3.up * 0.5f;
        bool collision = Physics.Raycast(p1.transform.position + ray, Vector3.forward, out hit, 10, 1 << (LayerMask.NameToLayer("Block")));
        if (collision)
        {
            if (hit.distance <= 1)
            {
                _.Log2(1, hit.transform.name);
                CallFailed();
            }
        }

        // Upward rays from 0.5 above p1 and p2 reach 100 units. A p1 hit closer than 0.5 fails
        // only on parts with IsTopFloor; a p2 hit fails only on parts without it.
        if (GP == GamePattern.SimulateGravity || GP == GamePattern.Arrow)
        {
            collision = Physics.Raycast(p1.transform.position + Vector3.up * 0.5f, Vector3.up, out hit, 100, 1 << (LayerMask.NameToLayer("Block")));
            RaycastHit hit2;
            bool collision2 = Physics.Raycast(p2.transform.position + Vector3.up * 0.5f, Vector3.up, out hit2, 100, 1 << (LayerMask.NameToLayer("Block")));

            if (collision && hit.distance < 0.5f && hit.transform && hit.transform.gameObject.GetComponent<PartInfo>().IsTopFloor)
            {
                _.Log(2);
                CallFailed();
            }
            if (collision2 && hit2.distance < 0.5f && hit2.transform && !hit2.transform.gameObject.GetComponent<PartInfo>().IsTopFloor)
            {
                _.Log(3);
                CallFailed();
            }
        }
    }

    /// <summary>
    /// Only obstacle parts fail the cube, except when they touch at set vertical offsets. Below the
    /// cube, an obstacle exactly 1.5 lower (within 0.01) is ignored. For example, an obstacle at
    /// y=0.5 with the cube at y=2.0 gives |1.5−1.5| = 0 and returns.
    /// </summary>
    void OnTriggerEnter(Collider other)
    {
        if (!other)
            return;
        PartInfo other_pInfo = other.GetComponent<PartInfo>();
        if (!other_pInfo)
            return;

		if(other_pInfo.IsObstacle){
			_.Log2(this.transform.position.y - other.transform.position.y, this.transform.position.y, other.transform.position.y);
		}

        if (other.transform.position.y < this.transform.position.y)
        {
            if (other_pInfo.IsObstacle)
            {
                if (Mathf.Abs(Mathf.Abs(this.transform.position.y - other.transform.position.y) - (1.0f + 0.5f)) < 0.01)
                {
                    return;
                }
            }
        }
        else if (other.transform.position.y > this.transform.position.y)
        {
			_.Log("other.transform.eulerAngles.x:", other.transform.eulerAngles.x);
            // Only obstacles rotated to 270 (that is -90) degrees on x, within 0.01, sitting 0.5
            // above, count as ceiling contact.
            if (Mathf.Abs(Mathf.DeltaAngle(other.transform.eulerAngles.x, 270)) < 0.01f)
            {
                if (other_pInfo.IsObstacle)
                {
                    if (Mathf.Abs(Mathf.Abs(this.transform.position.y - other.transform.position.y) - 0.5f) < 0.01)
                    {
                        return;
                    }
                }
            }
        }
        // Non-obstacle parts never fail the cube here; equal heights skip both exceptions and
        // reach this check directly.
        if (other.GetComponent<PartInfo>() && other.GetComponent<PartInfo>().IsObstacle)
        {
            _.Log2(4, other.name);
            CallFailed();
        }
    }

    /// <summary>
    /// Steps back one checkpoint, which is bound to key X while a practice run plays. With one or
    /// no checkpoints left, it returns to the origin in gravity mode.
    /// </summary>
    public void PrevRevivePoint()
    {
        // Steps back only when another checkpoint lies below the top and the top's object still
        // exists. With stack [A, B] and B on top, B is popped and destroyed, and the cube goes to
        // A's position plus (0, 0.6, 0) with A's pattern.
        if (RevivePoints.Count > 1 && RevivePoints.Peek().Point)
        {
            RevivePoint rp = RevivePoints.Pop();
            transform.position = RevivePoints.Peek().Point.transform.position + new Vector3(0, 0.6f, 0);
            ChangeGP(RevivePoints.Peek().GP);
            
            DestroyImmediate(rp.Point);
        }
        else
        {
            // The single remaining entry, or a top whose object is gone, is popped before
            // returning to the origin.
            if (RevivePoints.Count > 0)
            {
                RevivePoint rp = RevivePoints.Pop();
                DestroyImmediate(rp.Point);
            }
            transform.position = new Vector3(0, 0.5f, 0);
            ChangeGP(GamePattern.SimulateGravity);
        }
    }
    /// <summary>
    /// Respawns at the top checkpoint without popping it. With none usable, it moves to the origin
    /// only in Fail state and otherwise leaves the position unchanged.
    /// </summary>
    public void CurrentRevivePoint()
    {
        if (RevivePoints.Count > 0 && RevivePoints.Peek().Point)
        {
            transform.position = RevivePoints.Peek().Point.transform.position + new Vector3(0, 0.6f, 0);
            ChangeGP(RevivePoints.Peek().GP);
        }
        else
        {
            if (State == GameState.Fail)
            {
                transform.position = new Vector3(0, 0.5f, 0);
                ChangeGP(GamePattern.SimulateGravity);
            }
        }
    }

    void Update()
    {
        // Key X acts only while playing a practice run.
        if (Input.GetKeyDown(KeyCode.X) && IsPlaying && IsPractice)
        {
            PrevRevivePoint();
        }
        if (!IsPlaying)
            return;
        transform.position += Vector3.forward * Time.deltaTime * ZSpeed;
        // Checked through the gravity pattern regardless of the current GP.
        if (simulateGravity.IsGrounded() && simulateGravity.GetGroundedPart() && simulateGravity.GetGroundedPart().GetComponent<PartInfo>().IsObstacle)
        {
            _.Log(5);
            CallFailed();
        }
        // Runs once per rendered frame from Update.
        this._FixedUpdate();
    }

    /// <summary>
    /// MainUpdate runs first, then MainUpdate on every non-null pattern in a fixed order, whatever
    /// GP is.
    /// </summary>
    void _FixedUpdate()
    {
        MainUpdate();
        if (simulateGravity != null)
            simulateGravity.MainUpdate();
        if (bird != null)
            bird.MainUpdate();
        if (ufo != null)
            ufo.MainUpdate();
        if (arrow != null)
            arrow.MainUpdate();
    }

    /// <summary>
    /// Unlike Stop, leaves State, core visibility and models untouched.
    /// </summary>
    public void StopPattern()
    {
        GetCurrentPattern().Stop();
        IsPlaying = false;
    }

    /// <summary>
    /// The Fail guard makes several hits in one frame fail only once. State is set after Stop
    /// because Stop sets Normal.
    /// </summary>
    void CallFailed()
    {
        if (State == GameState.Fail)
            return;
        RevivePointTime = 0;
        if (SoundManager.Instance)
            SoundManager.Instance.PlayOneShot(SoundManager.Instance.fx_broke);

        Stop();
        State = GameState.Fail;
        if (Failed != null)
        {
            Failed();
        }
    }

    /// <summary>
    /// Loops once per frame. MapInfo is cached from the first CurrentMap seen and not refreshed
    /// afterwards. During a practice run, each TS entry within 0.5 in Z of the cube gets one
    /// checkpoint recording the current GP. At ZSpeed 1 and 60 frames per second the 1-unit window
    /// lasts about 60 frames, and the duplicate check keeps it to one push.
    /// </summary>
    IEnumerator loopGenRevivePoint()
    {
        RevivePoints.Clear();
        if (RevivePointParent)
            DestroyImmediate(RevivePointParent);
        RevivePointParent = new GameObject();
        RevivePointParent.name = "_RevivePointParent";
        RevivePointParent.transform.position = Vector3.zero;
        MapInfo mi = null;
        while (true)
        {
            yield return null;
            if (CurrentMap && !mi)
                mi = CurrentMap.GetComponent<MapInfo>();
            if (mi)
            {
                if (IsPlaying && IsPractice)
                {
                    for (int i = 0; i < mi.TS.Count; i++)
                    {
                        if (Mathf.Abs(mi.TS[i].transform.position.z - this.transform.position.z) < 0.5f)
                        {
                            bool created = false;
                            // Checks the whole stack for a checkpoint already tied to this TS
                            // entry through RevivePointManager.T.
                            foreach (RevivePoint rp in RevivePoints)
                            {
                                if (rp.Point.GetComponent<RevivePointManager>().T && rp.Point.GetComponent<RevivePointManager>().T == mi.TS[i])
                                {
                                    created = true;
                                }
                            }
                            if (created)
                            {
                                continue;
                            }
                            // The parent is found by name, or created again, if it was destroyed.
                            if (!RevivePointParent)
                            {
                                RevivePointParent = GameObject.Find("_RevivePointParent");
                                if (!RevivePointParent)
                                {
                                    RevivePointParent = new GameObject();
                                    RevivePointParent.name = "_RevivePointParent";
                                    RevivePointParent.transform.position = Vector3.zero;
                                }
                            }
                            if (IsPlaying && IsPractice)
                            {
                                RevivePoint rp = RevivePoint.Gen(GP, mi.TS[i].transform.position, RevivePointParent);
                                RevivePoints.Push(rp);
                                rp.Point.GetComponent<RevivePointManager>().T = mi.TS[i];
                            }
                        }
                    }
                }
            }
        }
    }



    /// <summary>
    /// Destroying the parent destroys its checkpoint children with it. A fresh empty parent is then
    /// created for new points.
    /// </summary>
    public void ClearRevivePoints()
    {
        if (RevivePointParent)
            DestroyImmediate(RevivePointParent);
        RevivePoints.Clear();
        RevivePointParent = new GameObject();
        RevivePointParent.name = "_RevivePointParent";
        RevivePointParent.transform.position = Vector3.zero;
    }
}
