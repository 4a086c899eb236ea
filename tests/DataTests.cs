using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UReact;
using Xunit;

/// <summary>Static data, save data and GameContext: first launch, purchases, achievements.</summary>
public class DataTests : IDisposable
{
	public DataTests ()
	{
		// A new file name for each test keeps one test's saves out of the next, because the stub
		// PlayerPrefs reloads whenever this path changes.
		Environment.SetEnvironmentVariable ("PLAYERPREFS_FILE", Path.Combine (Path.GetTempPath (), Guid.NewGuid () + ".json"));
		PlayerPrefs.DeleteAll ();
		ActiveStore.Reload ();
		// AnswerPaid is static, so it is reset here and in Dispose to keep a purchase test that
		// leaves it true from affecting later tests.
		AndroidJavaManager.AnswerPaid = false;
		Launch ();
	}

	public void Dispose ()
	{
		AndroidJavaManager.AnswerPaid = false;
		Engine.Clear ();
		File.Delete (Environment.GetEnvironmentVariable ("PLAYERPREFS_FILE"));
	}

	static GameContext GC { get { return GameContext.Instance; } }

	/// <summary>Builds the scene and runs its first frame, where the views start.</summary>
	static void Launch ()
	{
		SceneBuilder.Build ();
		Engine.Frame ();
	}

	static void Restart ()
	{
		ActiveStore.Reload ();
		Launch ();
	}

	[Fact]
	public void FirstLaunchSeedsAndRestartKeepsTheSave ()
	{
		Assert.Equal (GameContext.LevelMAX + 1, ActiveStore.ASModel<LevelModel>.Repository.Count);
		Assert.Equal (40, ActiveStore.ASModel<CubeModel>.Repository.Count);
		Assert.Equal (new[] { "cube_01" }, ActiveStore.ASModel<CubeModel>.Repository.Where (e => e.Bought).Select (e => e.ID));
		Assert.Equal (18, ActiveStore.ASModel<AchModel>.Repository.Count);
		Assert.True (GC._IsTut);

		GC.NextLevel ();
		GC.GetLevelModel ().NormalProgress = 0.5f;
		GC.GetLevelModel ().Save ();
		GC.Sound_option = false;
		GC.IsStopTouchInGame = true;
		GC.IsTut = true;
		GC.Save ();
		GC.AddGolds (50);
		GC.SaveGolds ();

		Restart ();
		Assert.Equal (GameContext.LevelMAX + 1, ActiveStore.ASModel<LevelModel>.Repository.Count);
		Assert.Equal (40, ActiveStore.ASModel<CubeModel>.Repository.Count);
		Assert.True (CubeModel.Have ("cube_01"));
		Assert.Equal (2, GC.Level);
		Assert.Equal (0.5f, GC.GetLevelModel ().NormalProgress);
		Assert.False (GC.Sound_option);
		Assert.Equal (50, MoneyModel.Instance.Golds);
		// IsStopTouchInGame and IsTut were set and saved before the restart, yet the test expects
		// them to read false, unlike Sound_option and the level progress, which persist.
		Assert.False (GC.IsStopTouchInGame);
		Assert.False (GC.IsTut);
	}

	[Fact]
	public void PurchasesApplyOnlyWhenPaidAndOnce ()
	{
		ViewSwitcher.GetSwitcher ("VSwitcher").SwitchTo ("Shop", true, true);
		Engine.Frame ();
		Shop shop = Shop.Current;
		shop.Buy1 ();
		shop.BuyDouble ();
		GC.BuyCube ("cube_40");
		AndroidJavaManager.Purchase (SKU_ID.cube4_99);
		// While AnswerPaid is false, none of the four purchase requests above may change golds,
		// double income, the Item1Ok button or cube_40.
		Assert.Equal (0, MoneyModel.Instance.Golds);
		Assert.False (GC.DoubleIncome);
		Assert.False (shop.Item1Ok.Enabled);
		Assert.False (CubeModel.Have ("cube_40"));

		AndroidJavaManager.AnswerPaid = true;
		shop.Buy1 ();
		Assert.Equal (shop.Golds_1_Num, MoneyModel.Instance.Golds);
		Assert.Equal (shop.Golds_1_Num.ToString (), ShowMoney.Current.CountLabel.Text);
		shop.BuyDouble ();
		Assert.True (GC.DoubleIncome);
		Assert.True (shop.Item1Ok.Enabled);
		GC.BuyCube ("cube_40");
		AndroidJavaManager.Purchase (SKU_ID.cube4_99);
		Assert.True (CubeModel.Have ("cube_40"));
		// A second answer with nothing recorded credits nothing.
		AndroidJavaManager.Purchase (SKU_ID.golds1_99);
		Assert.Equal (shop.Golds_1_Num, MoneyModel.Instance.Golds);
		Restart ();
		Assert.Equal (shop.Golds_1_Num, MoneyModel.Instance.Golds);
		Assert.True (GC.DoubleIncome);
		Assert.True (CubeModel.Have ("cube_40"));
	}

	[Fact]
	public void AchievementCompletesOnceWhenItsCounterReachesItsValue ()
	{
		AchModel ach = ActiveStore.ASModel<AchModel>.Repository.First (e => e.ID == "ach_dead_10");
		GC.st_dead = 9;
		GC.Save ();
		Assert.False (ach.Completed);
		GC.st_dead = 10;
		GC.Save ();
		Assert.True (ach.Completed);
		Assert.Equal ("Ouch", AchDialog.Current.text);
		// Clearing the dialog text and saving again at eleven deaths checks that the achievement
		// reports only once.
		AchDialog.Current.text = null;
		GC.st_dead = 11;
		GC.Save ();
		Assert.Null (AchDialog.Current.text);
		// One completed achievement out of the 18 seeded on first launch gives 1/18.
		Assert.Equal (1 / 18f, GC.AchProgress ());
	}

	[Fact]
	public void RewardBoxPicksByWeight ()
	{
		var infos = StaticStore<CubeInfo>.Load ().Infos;
		int[] weights = infos.Select (e => e.weight).ToArray ();
		try {
			// With every weight zero except index 6, the box can only pick the seventh cube,
			// cube_07, which makes the test deterministic. The 100 golds are expected to be spent,
			// leaving 0.
			infos.ForEach (e => e.weight = 0);
			infos [6].weight = 1;
			GC.AddGolds (100);
			ViewSwitcher.GetSwitcher ("VSwitcher").SwitchTo ("Newcube", true, true);
			Engine.Frame ();
			Assert.True (CubeModel.Have ("cube_07"));
			Assert.Equal (2, ActiveStore.ASModel<CubeModel>.Repository.Count (e => e.Bought));
			Assert.Equal (0, MoneyModel.Instance.Golds);
		} finally {
			// The infos list is static data shared across tests, so the original weights are
			// restored even when an assertion fails.
			for (int i = 0; i < infos.Count; i++) {
				infos [i].weight = weights [i];
			}
		}
	}
}
