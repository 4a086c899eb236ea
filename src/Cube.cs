/*
 * Shows a carousel of cube models laid out along local z, one STEP apart, under the Cubes object.
 * Dragging slides that row, and a press snaps it to the nearest slot. LateUpdate eases the row
 * toward target and enlarges cubes near the centre. The shared index selects the entry in both the
 * static cube list and the purchase repository, which are indexed alike. HandleUI, the buy path
 * and the game start all read that index.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UReact;
using UReact.Views;

public class Cube : View
{
    public static Cube Current;
    public ViewAction Press;
    public ViewAction Drag;
    public Empty Cubes;
    public Empty CubeParent;
    public _int CubeIndex;
    public _string Rank;
    public _string Name;
    public _Color RankColor;
    public Image Money;
    public int index;
    public _string MoneyValue;
    private bool mDraging = false;
    public List<GameObject> CubeList = new List<GameObject> ();
    public float CubeScale = 1;

    /// <summary>
    /// STEP is the spacing between cubes. Initialize rescales it by CubeScale.
    /// </summary>
    public static float STEP = 4.2f;

    /// <summary>
    /// CubeScale grows with the square root of the screen width. A width of 480 gives sqrt(1.2) ≈
    /// 1.10, and a width of 1080 gives sqrt(2.7) ≈ 1.64.
    /// </summary>
    public override void Initialize ()
    {
        base.Initialize ();
        CubeScale = Screen.width / 480f;
        CubeScale = Mathf.Sqrt (CubeScale * 1.2f);
        // Models are spawned only when Cubes has no children. Each one is named "index_id" and
        // listed in the same order as the static cube list.
        if (Cubes.transform.childCount == 0) {
            CubeList.Clear ();
            for (int i = 0; i < StaticStore<CubeInfo>.Load ().Infos.Count; i++) {
                GameObject o = Resources.Load ("Cube/" + StaticStore<CubeInfo>.Load ().Infos [i].model) as GameObject;
                GameObject go = Instantiate (o) as GameObject;
                go.name = i + "_" + StaticStore<CubeInfo>.Load ().Infos [i].id;
                go.SetParent (Cubes.gameObject);
                go.transform.localPosition = new Vector3 (0, 0, i * STEP);
                go.transform.eulerAngles = new Vector3 (0, StaticStore<CubeInfo>.Load ().Infos [i].angle, 0);
                CubeList.Add (go);
            }
            OnViewEnabled ();
            CubeList.ForEach (e => e.Hide ());
        }
        // After STEP is rescaled, every cube is scaled and moved to its index times the new STEP.
        STEP = 4.2f * CubeScale;
        CubeList.ForEach (e => {
            e.transform.localScale *= CubeScale;
            e.transform.localPosition = new Vector3 (0, 0, CubeList.IndexOf (e) * STEP);
        });
    }

    public override void OnViewEnabled ()
    {
        // Each cube is shown and its first child is hidden.
        CubeList.ForEach (e => {
            e.Show ();
            if (e.transform.childCount > 0) {
                e.transform.GetChild (0).gameObject.Hide ();
            }
        });
        // When a cube is already selected, the row jumps straight to it without easing. The
        // new-cube flag is then cleared and saved.
        if (!string.IsNullOrEmpty (GameContext.Instance.CubeId)) {
            int i = StaticStore<CubeInfo>.Load ().Infos.Select (e => e.id).ToList ().IndexOf (GameContext.Instance.CubeId);
            SetPosition (i);
        }
        handleCubeColor ();
        HandleUI ();
        GameContext.Instance.HasNewCube = false;
        GameContext.Instance.Save ();
        Current = this;
        AndroidJavaManager.CloseFeatureView ();
    }

    /// <summary>
    /// Sets the shader's _MaskPower to 0 for bought cubes and 1 for cubes not yet bought. Because
    /// this writes sharedMaterial, every object using that material is affected.
    /// </summary>
    private void handleCubeColor ()
    {
        for (int i = 0; i < CubeList.Count; i++) {
            var e = CubeList [i];
            if (ActiveStore.ASModel<CubeModel>.Repository [CubeList.IndexOf (e)].Bought) {
                e.renderer.sharedMaterial.SetFloat ("_MaskPower", 0);
            } else {
                e.renderer.sharedMaterial.SetFloat ("_MaskPower", 1);
            }
        }
    }

    /// <summary>
    /// Clears the mask on every cube so shared materials are not left masked after the view closes.
    /// </summary>
    private void resetCubeColor ()
    {
        for (int i = 0; i < CubeList.Count; i++) {
            var e = CubeList [i];
            e.renderer.sharedMaterial.SetFloat ("_MaskPower", 0);
        }
    }

    public override void OnViewDisabled ()
    {
        CubeList.ForEach (e => e.Hide ());
        resetCubeColor ();
        Current = null;
    }

    /// <summary>
    /// Every 20 pixels of horizontal drag move the row one unit. The index comes from the position
    /// clamped to between 0 and -39 steps: at z = -9 with STEP 4.2, the ratio is -2.14, which
    /// rounds to -2, so index is 2.
    /// </summary>
    public void _OnDrag (Vector2ActionData data)
    {
        mDraging = true;
        Vector3 p = Cubes.transform.localPosition;
        p.z += data.delta.x / 20f;
        Cubes.transform.localPosition = p;
        if (p.z > 0) {
            p.z = 0;
        } else if (p.z < -STEP * 39) {
            p.z = -STEP * 39;
        }
        float z = p.z / STEP;
        index = -Mathf.RoundToInt (z);
        HandleUI ();
    }

    /// <summary>
    /// Target is set as well as the position, so LateUpdate does not ease the row away from the
    /// chosen slot.
    /// </summary>
    public void SetPosition (int i)
    {
        Vector3 p = Cubes.transform.localPosition;
        p.z = -STEP * i;
        Cubes.transform.localPosition = p;
        index = i;
        target = p;
    }

    /// <summary>
    /// The game starts with the cube at index. The first-play event is logged only while the
    /// level's FirstPlay flag is false, and the flag is then set and saved.
    /// </summary>
    IEnumerator  gotoGame ()
    {
        SoundManager.Button ();
        yield return null;
        yield return null;
        yield return null;
        GameContext.Instance.CubeId = ActiveStore.ASModel<CubeModel>.Repository [index].ID;
        FlurryLogger.Instance.Level_Play (GameContext.Instance.GetLevelInfo ().id);
        if (!GameContext.Instance.GetLevelModel ().FirstPlay) {
            FlurryLogger.Instance.Level_Play_First (GameContext.Instance.GetLevelInfo ().id);
            GameContext.Instance.GetLevelModel ().FirstPlay = true;
            GameContext.Instance.GetLevelModel ().Save ();
            PlayerPrefs.Save ();
        }
        ViewSwitcher.GetSwitcher ("VSwitcher").SwitchTo ("Game", true, true);
    }

    /// <summary>
    /// A bought cube starts the game. Otherwise, the cube's price string selects the matching store
    /// purchase, and any other price string starts no purchase.
    /// </summary>
    private void Buy ()
    {
        if (ActiveStore.ASModel<CubeModel>.Repository [index].Bought) {
            StartCoroutine (gotoGame ());
        } else {
            if (StaticStore<CubeInfo>.Load ().Infos [index].buy_price == "1.99") {
                GameContext.Instance.BuyCube (StaticStore<CubeInfo>.Load ().Infos [index].id);
                AndroidJavaManager.Purchase (SKU_ID.cube1_99);
                FlurryLogger.Instance.Dollar_Purchased ("Cube_1.99");
            } else if (StaticStore<CubeInfo>.Load ().Infos [index].buy_price == "2.99") {
                GameContext.Instance.BuyCube (StaticStore<CubeInfo>.Load ().Infos [index].id);
                AndroidJavaManager.Purchase (SKU_ID.cube2_99);
                FlurryLogger.Instance.Dollar_Purchased ("Cube_2.99");
            } else if (StaticStore<CubeInfo>.Load ().Infos [index].buy_price == "4.99") {
                GameContext.Instance.BuyCube (StaticStore<CubeInfo>.Load ().Infos [index].id);
                AndroidJavaManager.Purchase (SKU_ID.cube4_99);
                FlurryLogger.Instance.Dollar_Purchased ("Cube_4.99");
            }
            SoundManager.Button ();
        }
    }

    /// <summary>
    /// Refreshes the labels and the masks once a purchase has been reported.
    /// </summary>
    public void BuyCallback ()
    {
        HandleUI ();
        handleCubeColor ();
    }

    /// <summary>
    /// The label shows a 1-based position. A bought cube shows "PLAY" and any other cube shows its
    /// price. The index also sets the cube shown by the preview screen.
    /// </summary>
    private void HandleUI ()
    {
        CubeIndex.Value = index + 1;
        Rank.Value = StaticStore<CubeInfo>.Load ().Infos [index].rank;
        Name.Value = StaticStore<CubeInfo>.Load ().Infos [index].name;
        RankColor.Value = GameContext.GetRankColor (StaticStore<CubeInfo>.Load ().Infos [index].rank);
        if (ActiveStore.ASModel<CubeModel>.Repository [index].Bought) {
            MoneyValue.Value = "PLAY";
        } else {
            MoneyValue.Value = "$" + StaticStore<CubeInfo>.Load ().Infos [index].buy_price;
        }
        GameContext.Instance.PreviewCubeId = StaticStore<CubeInfo>.Load ().Infos [index].id;
    }

    public Vector3 GetCubeParentPos (GameObject cube)
    {
        return CubeParent.transform.InverseTransformPoint (cube.transform.position);
    }

    /// <summary>
    /// While the row is not being dragged, each frame covers deltaTime × 30 of the remaining
    /// distance, which is half at 60 fps. It stops once the distance is 0.01 or less.
    /// </summary>
    public override void LateUpdate ()
    {
        base.LateUpdate ();
        if (!Enabled) {
            return;
        }
        if (!mDraging) {
            if ((this.Cubes.transform.localPosition - target).sqrMagnitude > 0.0001f) {
                this.Cubes.transform.localPosition = Vector3.Lerp (this.Cubes.transform.localPosition, target, Time.deltaTime * 30f);
            }
        }
        HandleCubes ();
    }

    /// <summary>
    /// A cube's scale falls linearly from (STEP × 0.2 + 1) × CubeScale at the centre of CubeParent
    /// to CubeScale at one STEP away. With STEP 4.2 the centre factor is 1.84.
    /// </summary>
    void HandleCubes ()
    {
        for (int i = 0; i < CubeList.Count; i++) {
            Vector3 p = GetCubeParentPos (CubeList [i]);
            float d = Mathf.Abs (p.z);
            if (d < STEP) {
                CubeList [i].transform.localScale = Vector3.one * ((STEP - d) * 0.2f + 1) * CubeScale;
            } else {
                CubeList [i].transform.localScale = Vector3.one * CubeScale;
            }
        }
    }

    Vector3 target = Vector3.zero;

    /// <summary>
    /// Ending a drag applies the same clamp as dragging, then rounds to the nearest slot, which
    /// becomes the easing target. Only a bought cube becomes the selected cube.
    /// </summary>
    public void _Press ()
    {
        mDraging = false;
        Vector3 p = Cubes.transform.localPosition;
        if (p.z > 0) {
            p.z = 0;
        } else if (p.z < -STEP * 39) {
            p.z = -STEP * 39;
        }
        float z = p.z / STEP;
        p.z = Mathf.RoundToInt (z) * STEP;
        target = p;
        index = -Mathf.RoundToInt (z);
        if (ActiveStore.ASModel<CubeModel>.Repository [index].Bought) {
            GameContext.Instance.CubeId = StaticStore<CubeInfo>.Load ().Infos [index].id;
        }
        HandleUI ();
    }

    public void GoLevel ()
    {
        SoundManager.Button ();
        ViewSwitcher.GetSwitcher ("VSwitcher").SwitchTo ("Level", true, true);
    }

    public void GoPreview ()
    {
        SoundManager.Button ();
        ViewSwitcher.GetSwitcher ("VSwitcher").SwitchTo ("Preview", true, true);
    }
}
