/*
 * Reveals a randomly drawn cube each time the view opens. OnViewEnabled charges 100 golds unless
 * the free flag is set, draws a cube with GetCube, marks its model bought and saves it, then loads
 * that cube's prefab into cubeBox, hidden. The lightAnim coroutine plays the shake and the light
 * flash, then shows cubeBox and the labels; for a cube already owned it also flies the gold icons
 * and adds 30 golds. Update spins cubeBox once IsAnimRotate is set, and OnViewDisabled destroys
 * cubeBox, so every opening builds a fresh one.
 */
using System.Collections;
using System.Linq;
using System;
using System.Collections.Generic;
using UnityEngine;
using UReact;

public class Newcube : View
{
	public ViewAction Click;
	public Empty Cube;


	public GameObject cube;
	public GameObject cubeBox;
	public GameObject bang;
	public _string Name;
	public _string Rank;
	public _Color RankColor;

	public Label NewCubeLabel;
	public Image GoLevel;
	public Label CubeName;
	public Label RankLabel;
	public Image PlayImage;
	public ShowMoney SM;

	public Image Light;

	public Image PlayIcon;
	public Label PlayText;

	public bool IsAnimRotate;

	public float CubeScale = 1;

	CubeInfoPart ItemInfo;
	CubeModel cubeModel;
	bool isNew;

	public override void Initialize ()
	{
		base.Initialize ();
		// Scale grows with the square root of screen width: at 480 pixels wide it is sqrt(1.2) ≈
		// 1.10, and at 960 it is sqrt(2.4) ≈ 1.55.
		CubeScale = Screen.width / 480f;
		CubeScale = Mathf.Sqrt (CubeScale * 1.2f);
		// A cube set in the inspector is only hidden. Otherwise the closed-box prefab and the bang
		// effect are loaded under Cube, so in the first case bang stays null.
		if (cube) {
			cube.Hide ();
		} else {
			GameObject res = Resources.Load ("Cube/Cube") as GameObject;
			cube = Instantiate (res) as GameObject;
			cube.transform.parent = Cube.transform;
			cube.transform.localPosition = Vector3.zero;
			cube.transform.localRotation = Quaternion.identity;
			cube.transform.localScale = Vector3.one;
			cube.Hide ();
			GameObject b = Resources.Load ("Cube/Bang") as GameObject;
			bang = Instantiate (b) as GameObject;
			bang.SetParent (Cube.gameObject);
			bang.transform.localPosition = new Vector3 (0, 0, 0);
			bang.Hide ();

		}
	}

	public override void OnViewEnabled ()
	{
		if (!GameContext.Instance.freeBuyNewCube) {
			//购买宝箱需要100金币
			GameContext.Instance.SpendGolds (100);
		}
		GoldIcon1.Deactivate ();
		GoldIcon2.Deactivate ();
		GoldIcon3.Deactivate ();
		GoldIcon4.Deactivate ();
		if (bang) {
			bang.Hide ();
		}
		cube.Show ();
		cube.transform.localScale = CubeScale * Vector3.one;
		cube.transform.localEulerAngles = new Vector3 (0, 150, 0);
		ItemInfo = GetCube ();
		// First throws if no stored CubeModel has the drawn id, so every entry in the static cube
		// list needs a matching model.
		cubeModel = ActiveStore.ASModel<CubeModel>.Repository.Where (e => e.ID == ItemInfo.id).First ();
		// This must be read before Bought is set true below, because it decides between the
		// new-cube label and bang, or the 30-gold reward in lightAnim.
		isNew = !cubeModel.Bought;
		if (isNew) {
			GameContext.Instance.CubeId = ItemInfo.id;
		}
		cubeModel.Bought = true;
		cubeModel.Save ();
		GameObject res = Resources.Load ("Cube/" + ItemInfo.model) as GameObject;
		cubeBox = Instantiate (res) as GameObject;
		if (cubeBox.transform.GetChildCount () > 0) {
			DestroyImmediate (cubeBox.transform.GetChild (0).gameObject);
		}
		cubeBox.SetParent (Cube.gameObject);
		// The box starts 30 degrees short of the cube's configured angle.
		cubeBox.transform.localEulerAngles = new Vector3 (0, ItemInfo.angle - 30, 0);
		cubeBox.transform.localScale = CubeScale * Vector3.one;
		cubeBox.Hide ();
		// Setting the value on sharedMaterial changes the material asset, so every renderer that
		// uses it gets _MaskPower 0.
		cubeBox.renderer.sharedMaterial.SetFloat ("_MaskPower", 0);
		IsAnimRotate = false;
		NewCubeLabel.Deactivate ();
		GoLevel.Deactivate ();
		CubeName.Deactivate ();
		RankLabel.Deactivate ();
		PlayImage.Deactivate ();
		SM.Deactivate ();
		Light.Deactivate ();


		Name.Value = ItemInfo.name;
		Rank.Value = ItemInfo.rank;
		RankColor.Value = GameContext.GetRankColor (ItemInfo.rank);
		StartCoroutine (lightAnim ());


		AndroidJavaManager.ShowFeatureView ();
		// The count is taken after this cube was saved as bought, so it includes the current draw.
		GameContext.Instance.st_cube_owned = ActiveStore.ASModel<CubeModel>.Repository.Where (e => e.Bought).Count ();
		if (isNew) {
			GameContext.Instance.HasNewCube = true;
		}
		GameContext.Instance.Save ();
		FlurryLogger.Instance.Box_Get (ItemInfo.id);
		if (GameContext.Instance.First_Golds_Consume) {
			GameContext.Instance.First_Golds_Consume = false;
			GameContext.Instance.Save ();
			PlayerPrefs.Save ();
			FlurryLogger.Instance.First_Golds_Consume (ItemInfo.id);
		}
		FlurryLogger.Instance.Golds_Consume (ItemInfo.id);
		PlayIcon.SetRunOnlyOnce (false);
		PlayText.SetRunOnlyOnce (false);
		AndroidJavaManager.CloseFeatureView ();
	}
	
	/// <summary>
	/// Weighted pick: i is drawn from 1 to the total weight, and each weight is subtracted in order
	/// until i drops to zero or below. With weights 5, 3, 2 the draw is 1..10, and i = 7 gives 7 -
	/// 5 = 2, then 2 - 3 = -1, so index 1 is chosen. Draws 1..5, 6..8 and 9..10 map to indexes 0, 1
	/// and 2.
	/// </summary>
	CubeInfoPart GetCube ()
	{
		int totalWeight = StaticStore<CubeInfo>.Load ().Infos.Select (e => e.weight).Sum ();
		int i = UnityEngine.Random.Range (1, totalWeight + 1);
		int j = 0;
		for (int k = 0; k < StaticStore<CubeInfo>.Load ().Infos.Count; k++) {
			j = k;
			i -= StaticStore<CubeInfo>.Load ().Infos [k].weight;
			if (i <= 0) {
				break;
			}
		}
		return StaticStore<CubeInfo>.Load ().Infos [j];
	}

	public Image GoldIcon1;
	public Image GoldIcon2;
	public Image GoldIcon3;
	public Image GoldIcon4;
	public bool IsGoldIcon1;
	public bool IsGoldIcon2;
	public bool IsGoldIcon3;
	public bool IsGoldIcon4;

	/// <summary>
	/// Starts a flight on the first of the four icons that is not flying; if all four are busy, the
	/// call does nothing. Each callback frees its slot when the flight ends.
	/// </summary>
	public void PlayAnimGold (Vector2 from)
	{
		
		if (!IsGoldIcon1) {
			IsGoldIcon1 = true;
			StartCoroutine (animLoop (GoldIcon1, from, SM.GetComponent<UIAnchor> ().relativeOffset, () => {
				IsGoldIcon1 = false;
			}));
		} else if (!IsGoldIcon2) {
			IsGoldIcon2 = true;
			StartCoroutine (animLoop (GoldIcon2, from, SM.GetComponent<UIAnchor> ().relativeOffset, () => {
				IsGoldIcon2 = false;
			}));
		} else if (!IsGoldIcon3) {
			IsGoldIcon3 = true;
			StartCoroutine (animLoop (GoldIcon3, from, SM.GetComponent<UIAnchor> ().relativeOffset, () => {
				IsGoldIcon3 = false;
			}));
		} else if (!IsGoldIcon4) {
			IsGoldIcon4 = true;
			StartCoroutine (animLoop (GoldIcon4, from, SM.GetComponent<UIAnchor> ().relativeOffset, () => {
				IsGoldIcon4 = false;
			}));
		}
	}

	/// <summary>
	/// t grows by frame time, so the flight lasts about one second; the loop exits once t passes 1,
	/// without a final frame set exactly at to.
	/// </summary>
	IEnumerator animLoop (Image gold, Vector2 from, Vector2 to, Action action)
	{
		float t = 0;
		gold.Activate ();
		gold.SetRunOnlyOnce (false);
		while (true) {
			
			gold.GetComponent<UIAnchor> ().relativeOffset = Vector2.Lerp (from, to, t);
			t += Time.deltaTime;
			if (t > 1) {
				break;
			}
			yield return null;
		}
		gold.Deactivate ();

		gold.SetRunOnlyOnce (true);
		action ();
	}

	/// <summary>
	/// Editor menu check that draws 1000 cubes and logs how many fall on each rank, for comparison
	/// against the weights.
	/// </summary>
	[ContextMenu ("Test")]
	void Test ()
	{
		Dictionary<string, int> counts = new Dictionary<string, int> ();
		for (int i = 0; i < 1000; i++) {
			CubeInfoPart info = GetCube ();
			_.Log ("name:", info.name, ",rank:", info.rank);
			if (!counts.ContainsKey (info.rank)) {
				counts [info.rank] = 1;
			} else {
				counts [info.rank]++;
			}
		}
		counts.ToList ().ForEach (e => {
			_.Log (e.Key, ":", e.Value);
		});
	}

	//关闭宝箱时执行的操作
	public override void OnViewDisabled ()
	{
		if (cube) {
			cube.Hide ();
		}
		if (bang) {
			bang.Hide ();
		}
		IsAnimRotate = false;
		if (cubeBox) {
			DestroyImmediate (cubeBox);
		}
		PlayIcon.SetRunOnlyOnce (true);
		PlayText.SetRunOnlyOnce (true);
	}

	public void Play ()
	{
		// This uses the drawn cube even when it was not new, while OnViewEnabled sets CubeId only
		// for a new cube.
		GameContext.Instance.CubeId = ItemInfo.id;

		FlurryLogger.Instance.Level_Play (GameContext.Instance.GetLevelInfo ().id);
		// When FirstPlay is false, the first-play event is logged and the flag is saved, so the
		// event fires once per level.
		if (!GameContext.Instance.GetLevelModel ().FirstPlay) {
			FlurryLogger.Instance.Level_Play_First (GameContext.Instance.GetLevelInfo ().id);
			GameContext.Instance.GetLevelModel ().FirstPlay = true;
			GameContext.Instance.GetLevelModel ().Save ();
			PlayerPrefs.Save ();
		}
		ViewSwitcher.GetSwitcher ("VSwitcher").SwitchTo ("Game",true,true);
		SoundManager.Button ();

	}

	void Update ()
	{
		if (IsAnimRotate && cubeBox) {
			// The box turns one degree per frame, so the spin speed follows the frame rate.
			cubeBox.transform.Rotate (new Vector3 (0, 1, 0));
		}
	}
	
	IEnumerator lightAnim ()
	{
		if (SoundManager.Instance) {
			SoundManager.Instance.PlayOneShot (SoundManager.Instance.fx_shake);
		}
		cube.animation.Play ("cube_shake");
		// Waits for the shake clip to finish before the light starts.
		while (cube.animation.isPlaying) {
			yield return null;
		}
		
		// The light grows in 10% steps, one per frame, from 0% to 510%: 52 frames before the loop
		// breaks.
		int i = 0;
		Light.Activate ();
		Light.SetRunOnlyOnce (false);
		while (true) {
			SetValue (() => Light.Width, i + "%");
			SetValue (() => Light.Height, i + "%");
			yield return null;
			if (i > 500) {
				break;
			}
			i += 10;
		}
		Light.SetRunOnlyOnce (true);

		yield return null;
		
		cubeBox.Show ();
		cube.Hide ();

		if (isNew) {
			NewCubeLabel.Activate ();
		} else {
			NewCubeLabel.Deactivate ();
		}
		GoLevel.Activate ();
		CubeName.Activate ();
		RankLabel.Activate ();
		PlayImage.Activate ();
		SM.Activate ();
		float alpha = 1;
		while (true) {
			Light.GetComponent<UISprite> ().alpha = alpha;
			yield return null;
			if (alpha <= 0) {
				break;
			}
			alpha -= Time.deltaTime;
		}
		if (SoundManager.Instance) {
			SoundManager.Instance.PlayOneShot (SoundManager.Instance.fx_happy);
		}
		
		Light.Deactivate ();
		SetValue (() => Light.Alpha, 1f);
		IsAnimRotate = true;
		if (isNew) {
			bang.Show ();
		}

		// For a cube already owned, the four icons are launched five frames apart, one for each
		// PlayAnimGold slot.
		if (!isNew) {
			PlayAnimGold (Light.GetComponent<UIAnchor> ().relativeOffset);
			yield return null;
			yield return null;
			yield return null;
			yield return null;
			yield return null;
			PlayAnimGold (Light.GetComponent<UIAnchor> ().relativeOffset);
			yield return null;
			yield return null;
			yield return null;
			yield return null;
			yield return null;
			PlayAnimGold (Light.GetComponent<UIAnchor> ().relativeOffset);
			yield return null;
			yield return null;
			yield return null;
			yield return null;
			yield return null;
			PlayAnimGold (Light.GetComponent<UIAnchor> ().relativeOffset);
		}
		if (!isNew) {
			// The golds are added as soon as the flights start, not when they land.
			GameContext.Instance.AddGolds (30);
			GameContext.Instance.SaveGolds ();
		}
	}

	public void Back ()
	{
		// When the previous view was Daily, Back goes to level selection instead of returning
		// there.
		if (ViewSwitcher.GetSwitcher ("VSwitcher").PrevViewId == "Daily") {
			ViewSwitcher.GetSwitcher ("VSwitcher").SwitchTo ("Level", true, true);
		} else {
			ViewSwitcher.GetSwitcher ("VSwitcher").SwitchToPrev ( );
		}
		SoundManager.Button ();
	}
}
