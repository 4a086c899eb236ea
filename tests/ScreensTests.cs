/*
 * Each test starts from an empty PlayerPrefs file of its own, reloads the stores, clears the
 * tutorial flag and saves the context, then captures console output so store and toast messages
 * can be checked. A test stocks golds with Launch, builds the scene and runs one frame, then
 * drives it through HostInput taps, drags, holds and keys, waiting host time after each. Results
 * are read from the switcher's current view id, the labels' texts and the models. Dispose puts the
 * console back, resets the paid answer, clears the engine and deletes the prefs file.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UReact;
using Xunit;

/// <summary>
/// The menu screens of a returning player, driven by the host's taps, drags and keys: the level
/// screen and browsing, the cube gallery, the reward box, the shop, achievements, preview, rate and
/// exit, and the daily box.
/// </summary>
public class ScreensTests : IDisposable
{
	/// <summary>
	/// Collects everything written to Console while a test runs, so it can assert on lines such as
	/// "[store] rate" or "[toast] Network Unavailable".
	/// </summary>
	StringWriter output = new StringWriter();
	TextWriter console = Console.Out;

	public ScreensTests()
	{
		// A fresh GUID-named file per test instance keeps saved progress, golds and cubes from one
		// test out of the next.
		Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json"));
		PlayerPrefs.DeleteAll();
		ActiveStore.Reload();
		// Purchases are answered as unpaid until a test sets this to true.
		AndroidJavaManager.AnswerPaid = false;
		GC._IsTut = false;
		GC.Save();
		Console.SetOut(output);
	}

	public void Dispose()
	{
		Console.SetOut(console);
		// The flag is static, so a test that set it true would otherwise leave it set for the
		// following tests.
		AndroidJavaManager.AnswerPaid = false;
		Engine.Clear();
		File.Delete(Environment.GetEnvironmentVariable("PLAYERPREFS_FILE"));
	}

	static GameContext GC { get { return GameContext.Instance; } }
	static string Current { get { return ViewSwitcher.GetSwitcher("VSwitcher").CurrentViewId; } }

	/// <summary>
	/// Golds are saved before the scene is built, so the first frame finds them; allCubes can only
	/// set Bought to true, never clear it, and is applied after that frame.
	/// </summary>
	static void Launch(int golds = 0, bool allCubes = false)
	{
		MoneyModel.Instance.Golds = golds;
		MoneyModel.Instance.Save();
		SceneBuilder.Build();
		Engine.Frame();
		ActiveStore.ASModel<CubeModel>.Repository.ForEach(e => e.Bought |= allCubes);
	}

	/// <summary>
	/// The assert message is the id, so a failing tap names the missing view; the wait lets the
	/// screen's animations and click delays run in host time.
	/// </summary>
	static void Tap(string id, float wait = 0.3f)
	{
		Assert.True(HostInput.Tap(id), id);
		HostInput.Wait(wait);
	}

	static void Drag(string id, float dx)
	{
		Assert.True(HostInput.Drag(id, dx), id);
		HostInput.Wait(0.5f);
	}

	static bool Shown(string id)
	{
		return HostInput.Find(id) != null;
	}

	/// <summary>The text of the shown label with the Id, null when none is shown.</summary>
	static string Text(string id)
	{
		// Assumes the found object carries a UILabel.
		GameObject go = HostInput.Find(id);
		return go != null ? go.GetComponent<UILabel>().text : null;
	}

	static string LevelName(int i)
	{
		return StaticStore<LevelInfo>.Load().Infos[i].name;
	}

	[Fact]
	public void LevelScreenShowsCardsCoinsRedPointsAndToggles()
	{
		Launch(120);
		// The first Launch creates the level records; after saving and Reload, the second Launch
		// reads 0.456, which the card shows rounded as "46%".
		ActiveStore.ASModel<LevelModel>.Repository[1].NormalProgress = 0.456f;
		ActiveStore.ASModel<LevelModel>.Repository[1].Save();
		ActiveStore.Reload();
		Launch(120);
		Assert.Equal("Level", Current);
		Assert.Equal("120", Text("CountLabel"));
		Assert.Equal("0%", Text("achProgressLabel"));
		Assert.False(Shown("AchDialog") || Shown("CubeRedPoint") || Shown("MusicBan") || Shown("Card1"));
		Tap("PlayBtn", 0.5f);
		Assert.Equal(LevelName(1), Text("TitleLabel"));
		Assert.Equal("46%", Text("NormalProgressLabel"));
		Assert.False(Shown("R") || Shown("PlayBtn"));
		Tap("Back", 0.5f);

		Tap("MusicBtn");
		Assert.False(GC.Sound_option);
		Assert.True(Shown("MusicBan"));
		Tap("MoreGame");
		Assert.Contains("[store] more games", output.ToString());
		Assert.False(Shown("MoreGameRedPoint") || GC.MoreGameFirst);
		// Without the "Cheat" pref the tap leaves Cheat false; once the pref is 1, the same tap
		// turns it on.
		Tap("GetGolds");
		Assert.False(GC.Cheat);
		PlayerPrefs.SetInt("Cheat", 1);
		Tap("GetGolds");
		Assert.True(GC.Cheat);
	}

	[Fact]
	public void BrowsingStepsLevelsStopsAtTheGateAndAtTheLastLevel()
	{
		GC.Level = 2;
		Launch();
		// Starting at level 2, a left drag of 150 on the screen opens level 2's card, and a right
		// drag on the card steps back to level 1.
		Drag("Level", -150);
		Assert.Equal(LevelName(2), Text("TitleLabel"));
		Drag("Card1", 150);
		Assert.Equal(1, GC.Level);
		Assert.Equal(LevelName(1), Text("TitleLabel"));
		Tap("LeftBtn", 0.5f);
		Assert.True(Shown("PlayBtn"));
		Assert.False(Shown("LeftBtn"));

		GC.Level = 9;
		Tap("PlayBtn", 0.5f);
		Tap("RightBtn", 0.5f);
		Assert.Equal(LevelName(10), Text("TitleLabel"));
		// At level 10 the next step is gated: the package dialog shows, an unpaid Buy keeps it
		// open, and only a paid Buy closes it and unlocks all levels.
		Tap("RightBtn");
		Assert.Equal(10, GC.Level);
		Assert.True(Shown("LevelPackage"));
		Tap("Buy");
		Assert.True(Shown("LevelPackage"));
		Tap("Close");
		Assert.False(Shown("LevelPackage"));
		Tap("RightBtn");
		AndroidJavaManager.AnswerPaid = true;
		Tap("Buy");
		Assert.False(Shown("LevelPackage"));
		Assert.True(GC.UnlockAllLevels);

		Tap("RightBtn", 0.5f);
		Assert.Equal(LevelName(11), Text("TitleLabel"));
		// One step below the last level, stepping right reaches LevelMAX and the right button is
		// hidden.
		GC.Level = GameContext.LevelMAX - 1;
		Tap("RightBtn", 0.5f);
		Assert.Equal(GameContext.LevelMAX, GC.Level);
		Assert.False(Shown("RightBtn"));
		Tap("Back", 0.5f);
		Assert.True(Shown("PlayBtn"));
	}

	[Fact]
	public void GalleryBrowsesSelectsOwnedCubesAndBuysOnlyWhenPaid()
	{
		Launch();
		Tap("CubeBtn");
		Assert.Equal("1", Text("CubeIndexLabel"));
		Assert.Equal("PLAY", Text("MoneyValueLabel"));
		// Dragging left by 200 moves from the first cube to the third, and the hold and release
		// select it; since it is not owned, the chosen cube stays "cube_01" and the price shows.
		Drag("Cube", -200);
		Assert.True(HostInput.Hold("Cube") && HostInput.Release("Cube"));
		CubeInfoPart third = StaticStore<CubeInfo>.Load().Infos[2];
		Assert.Equal("3", Text("CubeIndexLabel"));
		Assert.Equal(third.name, Text("NameLabel"));
		Assert.Equal(third.rank, Text("RankLabel"));
		Assert.Equal("$" + third.buy_price, Text("MoneyValueLabel"));
		Assert.Equal("cube_01", GC.CubeId);

		Tap("Money");
		Assert.False(CubeModel.Have(third.id));
		Assert.Equal("$" + third.buy_price, Text("MoneyValueLabel"));
		AndroidJavaManager.AnswerPaid = true;
		Tap("Money");
		Assert.True(CubeModel.Have(third.id));
		Assert.Equal("PLAY", Text("MoneyValueLabel"));
		Assert.True(HostInput.Hold("Cube") && HostInput.Release("Cube"));
		Assert.Equal(third.id, GC.CubeId);
		Tap("Money");
		Assert.Equal("Game", Current);
	}

	/// <summary>
	/// With 50 golds, under the 100 the box costs, BN opens the shop.
	/// </summary>
	[Fact]
	public void RewardBoxNeedsAHundredGoldsAndRefundsADuplicate()
	{
		Launch(50, true);
		Tap("BN");
		Assert.Equal("Shop", Current);
		Tap("Back");
		Assert.Equal("Level", Current);

		// 230 golds pay 100 for the box, leaving 130; every cube is owned, so the rolled cube is a
		// duplicate and 30 come back after the wait, making 160.
		MoneyModel.Instance.Golds = 230;
		Tap("BN");
		Assert.Equal("Newcube", Current);
		Assert.Equal(130, MoneyModel.Instance.Golds);
		HostInput.Wait(5);
		Assert.Equal(160, MoneyModel.Instance.Golds);
		Assert.False(Shown("NewCubeLabel"));
		string rolled = StaticStore<CubeInfo>.Load().Infos.First(e => e.name == Text("CubeName")).id;
		Tap("PlayImage");
		Assert.Equal("Game", Current);
		Assert.Equal(rolled, GC.CubeId);
	}

	[Fact]
	public void ShopCreditsOnlyPaidPacksAndGoesBackOverTheRewardBox()
	{
		// The box takes all 100 golds and the duplicate refunds 30, so the shop starts from 30;
		// Back from the shop goes to Level, not to the box screen.
		Launch(100, true);
		Tap("BN");
		HostInput.Wait(5);
		Tap("SM");
		Assert.Equal("Shop", Current);
		Tap("Buy2");
		Assert.Equal(30, MoneyModel.Instance.Golds);
		AndroidJavaManager.AnswerPaid = true;
		Tap("Buy2");
		int golds = 30 + StaticStore<Currency>.Load().Infos[1].count;
		Assert.Equal(golds, MoneyModel.Instance.Golds);
		Assert.Equal(golds.ToString(), Text("CountLabel"));
		Tap("Back");
		Assert.Equal("Level", Current);
		Assert.Equal(golds, MoneyModel.Instance.Golds);
	}

	[Fact]
	public void AchievementsShowTheCountersAndPopUpWhenPlayReachesOne()
	{
		// Nine deaths show as 90% on the Ouch item; one more death during play reaches the goal,
		// and its popup shows after a second and is gone 2.5 seconds later.
		GC.st_dead = 9;
		Launch();
		Tap("AchBtn");
		Assert.Equal(18, Enumerable.Range(1, 18).Count(i => Shown("Item" + i)));
		View ouch = HostInput.Find("Item9").GetComponent<View>();
		Assert.Equal("ach_circle", ouch.FindView("ItemStateImage").GetComponent<UISprite>().spriteName);
		Assert.Equal("90%", ouch.FindView("ItemValueLabel").GetComponent<UILabel>().text);
		Tap("GoLevel");

		Tap("PlayBtn", 0.5f);
		Tap("Play", 0);
		for (int f = 0; f < 600 && GC.st_dead < 10; f++)
			Engine.Frame();
		HostInput.Wait(1);
		Assert.Equal("Ouch", Text("textLabel"));
		HostInput.Wait(2.5f);
		Assert.Null(Text("textLabel"));
	}

	[Fact]
	public void PreviewTurnsTheChosenCubeAndGoesBack()
	{
		Launch();
		Tap("CubeBtn");
		// A drag of 100 moves one cube on, so the preview shows the second cube, whose instance
		// name less "(Clone)" is its id, and turns it over time.
		Drag("Cube", -100);
		Tap("GoPreview");
		Preview preview = (Preview)ViewPresenter.Instance.RootView.FindView("Preview");
		Assert.Equal("Preview", Current);
		Assert.Equal(StaticStore<CubeInfo>.Load().Infos[1].id, preview.Cube.name.Replace("(Clone)", ""));
		Quaternion turn = preview.Cube.transform.rotation;
		HostInput.Wait(0.5f);
		Assert.NotEqual(turn, preview.Cube.transform.rotation);
		Tap("Back");
		Assert.Equal("Cube", Current);
	}

	[Fact]
	public void RateAsksTheStoreAndEscapeAsksToExit()
	{
		Launch();
		ViewSwitcher.GetSwitcher("VSwitcher").SwitchTo("Rate", true, true);
		HostInput.Wait(0.3f);
		Tap("RateGame");
		Assert.Contains("[store] rate", output.ToString());
		Tap("Close");
		Assert.Equal("Level", Current);

		Tap("PlayBtn", 0.5f);
		// Escape on the level card opens the exit dialog; No closes it and Level shows the
		// progress set meanwhile.
		HostInput.Key(KeyCode.Escape);
		Assert.True(Shown("GameExit"));
		GC.GetLevelModel().NormalProgress = 0.5f;
		Tap("NoImage");
		Assert.False(Shown("GameExit"));
		// Level ran its OnViewEnabled again: its cards stay open and are refilled.
		Assert.Equal("50%", Text("NormalProgressLabel"));
		HostInput.Key(KeyCode.Escape);
		Tap("MoreGameImage");
		Assert.Contains("[store] more games", output.ToString());
		Tap("YesImage");
		Assert.True(Application.QuitRequested);
	}

	[Fact]
	public void DailyNeedsTheNetworkAndGivesOneFreeBoxADay()
	{
		// Before internet reachability is set, the daily button only shows a toast and the screen
		// stays on Level.
		Launch(40);
		Tap("DailyBtn");
		Assert.Contains("[toast] Network Unavailable", output.ToString());
		Assert.Equal("Level", Current);

		SceneBuilder.Build();
		Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		Engine.Frame();
		Assert.Equal("Level", Current);
		// The daily box opens the reward screen without spending golds, and the rolled cube is
		// owned at once.
		Tap("Get");
		Assert.Equal("Newcube", Current);
		Assert.Equal(40, MoneyModel.Instance.Golds);
		Newcube box = (Newcube)ViewPresenter.Instance.RootView.FindView("Newcube");
		Assert.True(CubeModel.Have(StaticStore<CubeInfo>.Load().Infos.First(e => e.name == box.Name.Value).id));
		HostInput.Wait(3);
		Tap("GoLevel");
		Assert.Equal("Level", Current);
		Assert.False(Shown("Get"));

		// The box was taken today, so a second Get keeps the daily screen instead of opening the
		// box.
		Tap("DailyBtn");
		Tap("Get");
		Assert.Equal("Daily", Current);
	}
}
