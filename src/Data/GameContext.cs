using System.Linq;
using System.Text.Json.Serialization;
using UnityEngine;

/// <summary>
/// The player's saved settings and counters (one saved record), the runtime flags of the current
/// session (not saved), and the lookups, gold and purchase calls the screens share.
/// </summary>
public class GameContext : ActiveStore.ASModel<GameContext>
{
	/// <summary>The last level; level records and data run from 0 (the tutorial) to LevelMAX.</summary>
	public const int LevelMAX = 20;

	public static GameContext Instance {
		get {
			if (Repository.Count == 0) {
				Repository.Add (new GameContext ());
			}
			return Repository [0];
		}
	}

	// Saved.
	public int Level = 1;
	public string CubeId = StaticStore<CubeInfo>.Load ().Infos [0].id;
	public bool Sound_option = true;
	/// <summary>True until the first-run tutorial is finished.</summary>
	public bool _IsTut = true;
	public bool TutPractice = true;
	public bool DoubleIncome;
	public bool UnlockAllLevels;
	public bool HasNewCube;
	public bool MoreGameFirst = true;
	public bool First_Golds_Consume = true;
	public bool limited_is_show;
	public string limited_show_cube;
	// Achievement counters, named by AchInfo.gc_key.
	public int st_game;
	public int st_dead;
	public int st_practice;
	public int st_finish_tutorial;
	public int st_cube_owned;

	// Runtime only.
	[JsonIgnore] public bool IsTut;
	[JsonIgnore] public bool IsStopTouchInGame;
	[JsonIgnore] public float CurrentProgress;
	[JsonIgnore] public int Attempts;
	[JsonIgnore] public string PreviewCubeId;
	[JsonIgnore] public bool freeBuyNewCube;
	[JsonIgnore] public bool Cheat;
	[JsonIgnore] public GameLevelType GameLevelType;

	[JsonIgnore] public bool IsConnected {
		get { return Application.internetReachability != NetworkReachability.NotReachable; }
	}

	static GameContext ()
	{
		AndroidJavaManager.PurchaseAnswered += PurchaseAnswered;
	}

	/// <summary>Saves, then completes each open achievement whose counter has reached its value.</summary>
	public new void Save ()
	{
		base.Save ();
		foreach (AchModel m in ActiveStore.ASModel<AchModel>.Repository.Where (e => !e.Completed).ToList ()) {
			AchInfoPart info = StaticStore<AchInfo>.Load ().Infos.First (e => e.id == m.ID);
			if (GetPropertyValueByName<int> (info.gc_key) >= info.gc_value) {
				m.Completed = true;
				m.Save ();
				if (AchDialog.Current) {
					AchDialog.Current.Show (info);
				}
			}
		}
	}

	public LevelModel GetLevelModel ()
	{
		return ActiveStore.ASModel<LevelModel>.Repository [Level];
	}

	public LevelInfoPart GetLevelInfo ()
	{
		return StaticStore<LevelInfo>.Load ().Infos [Level];
	}

	public int GetLevelIndex ()
	{
		return Level;
	}

	public LevelModel GetTutLevelModel ()
	{
		return ActiveStore.ASModel<LevelModel>.Repository [0];
	}

	public LevelInfoPart GetTutLevelInfo ()
	{
		return StaticStore<LevelInfo>.Load ().Infos [0];
	}

	public int GetTutLevelIndex ()
	{
		return 0;
	}

	public void NextLevel ()
	{
		Level++;
		Save ();
	}

	public void PrevLevel ()
	{
		Level--;
		Save ();
	}

	/// <summary>Golds earned in a run are kept in memory until SaveGolds.</summary>
	public void AddGolds (int n)
	{
		MoneyModel.Instance.Golds += n;
	}

	public void SpendGolds (int n)
	{
		MoneyModel.Instance.Golds -= n;
		SaveGolds ();
	}

	public void SaveGolds ()
	{
		MoneyModel.Instance.Save ();
	}

	public T GetPropertyValueByName<T> (string name)
	{
		return (T)GetType ().GetField (name).GetValue (this);
	}

	/// <summary>Share of the achievements completed, 0..1.</summary>
	public float AchProgress ()
	{
		return ActiveStore.ASModel<AchModel>.Repository.Count (e => e.Completed) / (float)StaticStore<AchInfo>.Load ().Infos.Count;
	}

	public static Color GetRankColor (string rank)
	{
		switch (rank) {
		case "Rare": return new Color (0.2f, 0.6f, 1f);
		case "Epic": return new Color (0.7f, 0.3f, 1f);
		case "Legend": return new Color (1f, 0.6f, 0.1f);
		default: return Color.white;
		}
	}

	/// <summary>Turns the limited offer on with a random cube not yet owned (off if all are), or off.</summary>
	public static void GenLimited (bool show)
	{
		var open = ActiveStore.ASModel<CubeModel>.Repository.Where (e => !e.Bought).ToList ();
		Instance.limited_is_show = show && open.Count > 0;
		if (Instance.limited_is_show) {
			Instance.limited_show_cube = open [Random.Range (0, open.Count)].ID;
		}
	}

	// Purchases: Buy* records what the store's next answer is for; only a paid answer applies it.
	int pendingGolds;
	bool pendingDouble;
	string pendingCube;
	bool pendingUnlock;

	public void BuyGolds (int n)
	{
		pendingGolds = n;
	}

	public void BuyDouble ()
	{
		pendingDouble = true;
	}

	public void BuyCube (string id)
	{
		pendingCube = id;
	}

	public void BuyUnlockAllLevels ()
	{
		pendingUnlock = true;
	}

	static void PurchaseAnswered (string sku, bool paid)
	{
		GameContext c = Instance;
		if (paid && c.pendingGolds > 0) {
			c.AddGolds (c.pendingGolds);
			c.SaveGolds ();
			if (ShowMoney.Current) {
				ShowMoney.Current.UpdateCount ();
			}
		}
		if (paid && c.pendingDouble) {
			c.DoubleIncome = true;
			c.Save ();
			if (Shop.Current) {
				Shop.Current.BuyDoubleCallback ();
			}
		}
		if (paid && c.pendingCube != null) {
			CubeModel m = ActiveStore.ASModel<CubeModel>.Repository.First (e => e.ID == c.pendingCube);
			m.Bought = true;
			m.Save ();
			c.st_cube_owned = ActiveStore.ASModel<CubeModel>.Repository.Count (e => e.Bought);
			c.Save ();
			if (Cube.Current) {
				Cube.Current.BuyCallback ();
			}
		}
		if (paid && c.pendingUnlock) {
			c.UnlockAllLevels = true;
			c.Save ();
			if (LevelPackage.Current) {
				LevelPackage.Current.Deactivate ();
			}
		}
		c.pendingGolds = 0;
		c.pendingDouble = false;
		c.pendingCube = null;
		c.pendingUnlock = false;
	}
}
