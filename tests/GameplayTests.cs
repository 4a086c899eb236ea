using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UReact;
using Xunit;

/// <summary>
/// Gameplay in the built scene: levels from map strings and the piece pool, the cube's modes,
/// failing, finishing, coins, pause, practice and the tutorial, driven by frames and taps.
/// </summary>
public class GameplayTests : IDisposable
{
	public GameplayTests()
	{
		Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json"));
		PlayerPrefs.DeleteAll();
		ActiveStore.Reload();
		SceneBuilder.Build();
		HostInput.Wait(0.1f);
	}

	public void Dispose()
	{
		Time.timeScale = 1;
		Engine.Clear();
		File.Delete(Environment.GetEnvironmentVariable("PLAYERPREFS_FILE"));
	}

	static CubeManager CM { get { return CubeManager.Instance; } }
	static MapManager MM { get { return MapManager.Instance; } }
	static GameContext GC { get { return GameContext.Instance; } }
	static float Z { get { return CM.transform.position.z; } }
	static float Y { get { return CM.transform.position.y; } }
	static string Shown { get { return ViewSwitcher.GetSwitcher("VSwitcher").CurrentViewId; } }

	// Level 1 is "spike spike K step spike2 step" (Map.json): a tap 2.5 units before each
	// obstacle, the checkpoint at z 30.
	static readonly float[] Level1Taps = { 14.5f, 23.5f, 33.5f, 44.5f, 54.5f };

	static void PlayLevel(int level)
	{
		GC._IsTut = false;
		GC.Level = level;
		HostInput.Tap("PlayBtn");
		HostInput.Wait(0.5f);
		HostInput.Tap("Play");
	}

	/// <summary>
	/// Runs frames until the cube reaches z or stops, tapping the game when it passes each of
	/// taps; in UFO and Arrow mode the button is held while the cube is below holdBelow. Returns
	/// the highest y reached.
	/// </summary>
	static float Run(float z, float[] taps = null, float holdBelow = 0)
	{
		float top = Y;
		int next = 0;
		for (int f = 0; f < 3600 && Z < z && CM.IsPlaying; f++)
		{
			Input.SetMouseButton(0, (CM.GP == GamePattern.UFO || CM.GP == GamePattern.Arrow) && Y < holdBelow);
			if (taps != null && next < taps.Length && Z >= taps[next])
			{
				next++;
				HostInput.Tap("Game");
			}
			else
				Engine.Frame();
			top = Mathf.Max(top, Y);
		}
		Input.SetMouseButton(0, false);
		return top;
	}

	[Fact]
	public void AMapStringBecomesPartsCoinsAndPooledPieces()
	{
		MM.Maps = "R,A01|B01!1,A02?4,H01,_,H04,K01";
		MM.Gen();
		// 12 columns of prefix, then R takes index 12.
		var a02 = MM.Parts.Single(p => p.Name == "A02");
		Assert.Equal(new[] { 13, 13, 14 }, MM.Parts.Where(p => p.Name.StartsWith("A") || p.Name == "B01").Select(p => p.Index));
		Assert.Equal(1f, MM.Parts.Single(p => p.Name == "B01").Y);
		Assert.False(a02.IsPositive);
		Assert.True(MM.Current.GetComponent<MapInfo>().Reverse);
		// A hanging piece hangs from TopY (15), turned over.
		var hanging = MM.PartGos.Single(g => g.name == "A02");
		Assert.Equal(new Vector3(0, 11, 14), hanging.transform.localPosition);
		Assert.Equal(-1, hanging.transform.localScale.x);
		Assert.Single(MM.Current.GetComponent<MapInfo>().TS);
		// Coins: each blank column in coin mode and the stack's top piece; none in the flight
		// between the gates, on the hanging piece, or on the checkpoint.
		var golds = MM.Current.GetComponent<MapInfo>().Golds;
		Assert.Equal(12 + 1 + 12, golds.Count);
		Assert.Equal(new Vector3(0, 0.5f, 0.5f), golds[0]);
		Assert.Equal(new Vector3(0, 2, 13.5f), golds[12]);
		Assert.Equal(new Vector3(0, 1.5f, 19.5f), golds[13]);
		Assert.Equal(new Vector3(0, 0.5f, 20.5f), golds[14]);
		// The pieces came out of the pool's holders and go back there.
		var holder = GameObject.Find("__MapCache/cache/A01");
		int pooled = holder.transform.childCount;
		Assert.Equal(MM.Current.transform, MM.PartGos.Single(g => g.name == "A01").transform.parent);
		MM.Recycling();
		Assert.Equal(pooled + 1, holder.transform.childCount);
		Assert.Empty(MM.PartGos);

		// A device with a decimal comma reads the same offsets; a stray comma at either end of the
		// map string adds nothing, in the map and in the pool's count.
		CultureInfo culture = CultureInfo.CurrentCulture;
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");
		try
		{
			MM.Maps = MapCacheManager.Instance.Maps = ",A01#0.5!1.5,";
			MM.Gen();
			MapCacheManager.Instance.Gen();
		}
		finally
		{
			CultureInfo.CurrentCulture = culture;
		}
		Part a01 = MM.Parts.Single(p => p.Name == "A01");
		Assert.Equal(new[] { 12f, 0.5f, 1.5f }, new[] { a01.Index, a01.X, a01.Y });
		Assert.Equal(1, MapCacheManager.Instance.PartNums["A01"]);
	}

	[Fact]
	public void ThePoolHoldsEnoughCopiesForEveryMapAndTakesExtrasBack()
	{
		var cache = GameObject.Find("__MapCache/cache");
		int copies = cache.GetComponentsInChildren<PartInfo>(true).Length;
		foreach (var map in StaticStore<Map>.Load().Infos)
		{
			MM.Maps = map.data;
			MM.Gen();
			Assert.All(MM.PartGos, g => Assert.Equal(g.name, g.tag));
			MM.Recycling();
		}
		Assert.Equal(copies, cache.GetComponentsInChildren<PartInfo>(true).Length);
		// An empty holder makes a new copy, named for its holder, which Put then keeps.
		var pad = MapCacheManager.Instance.Get("J01");
		pad.transform.parent = null;
		var extra = MapCacheManager.Instance.Get("J01");
		Assert.NotSame(pad, extra);
		Assert.Equal("J01", extra.name);
		MapCacheManager.Instance.Put(new[] { pad, extra }.ToList());
		Assert.Equal(2, GameObject.Find("__MapCache/cache/J01").transform.childCount);
		Assert.Equal(Vector3.zero, extra.transform.localPosition);
	}

	[Fact]
	public void LandingOnABlockIsSafeButItsSideFails()
	{
		MM.EditorMode = true;
		MM.Maps = "_,_,_,_,A01,A01,A01,A01,_,_,_,_,A01";
		MM.Gen();
		PlayLevel(1);
		Run(19, new[] { 14.5f });
		Assert.True(CM.IsPlaying);
		Assert.Equal(1.5f, Y, 3);
		Assert.True(CM.GetComponent<SimulateGravity>().GetGroundedPart().GetComponent<PartInfo>().IsFloor);
		Run(100);
		Assert.Equal(GameState.Fail, CM.State);
		Assert.InRange(Z, 23.4f, 23.6f);
	}

	[Fact]
	public void PlayingALevelBuildsItsMapAndCoinsAndFollowsTheCube()
	{
		PlayLevel(1);
		Assert.Equal("Game", Shown);
		Assert.Same(GameObject.Find("_Maps"), MM.Current);
		Assert.Equal(MM.Parts.Count(p => p.Name != "_") + 1, MM.Current.transform.childCount);
		Assert.Equal(MM.Current.GetComponent<MapInfo>().Golds.Count, LevelManager.Instance.Golds.transform.childCount + MoneyModel.Instance.Golds);
		HostInput.Wait(1);
		Assert.True(CM.IsPlaying);
		Assert.Equal(Z / EndTrigger.Instance.transform.position.z, GC.CurrentProgress, 4);
		Assert.Equal(GC.CurrentProgress, Game.Current.ProgressBar.GetComponent<UIStretch>().relativeSize.x);
		Assert.Equal(Z + 3, Camera.main.transform.position.z, 3);
	}

	[Fact]
	public void TapsPadsRingsAndGatesControlTheCube()
	{
		// A pad over three spikes, a ring over six, then the four gates.
		MM.EditorMode = true;
		MM.Maps = "_,_,_,J01,B01,B01,B01,_,_,_,_,_,_,_,_,_,_,B01,B01|O01#0.6!2.6,B01,B01,B01,B01,_,_,_,_,_,H01,_,_,_,_,H02,_,_,_,_,H03,_,_,_,_,H04,_";
		MM.Gen();
		PlayLevel(1);
		Assert.True(Run(8, new[] { 2f }) > 2);
		Assert.True(Run(24) > 4);
		Run(40, new[] { 27f, 30.6f });
		Assert.True(CM.IsPlaying);
		Run(41.2f);
		Assert.Equal(GamePattern.UFO, CM.GP);
		Assert.True(CM.smoke.activeSelf);
		Assert.True(Run(46.2f, null, 3) > 2.5);
		Assert.Equal(GamePattern.Bird, CM.GP);
		Assert.True(CM.propeller.activeSelf);
		HostInput.Tap("Game");
		Assert.True(CM.GetComponent<Bird>().VY > 0);
		Run(51.2f);
		Assert.Equal(GamePattern.Arrow, CM.GP);
		Assert.True(CM.arrowModel.activeSelf);
		Assert.True(Run(56.2f, null, 3) > 2.5);
		Assert.Equal(GamePattern.SimulateGravity, CM.GP);
		Assert.False(CM.arrowModel.activeSelf);
		Assert.True(CM.IsPlaying);
	}

	[Fact]
	public void ASpikeFailsTheRunWhichRestartsAfterASecond()
	{
		PlayLevel(1);
		Run(100);
		Assert.Equal(GameState.Fail, CM.State);
		float best = GC.GetLevelModel().NormalProgress;
		Assert.InRange(best, 0.2f, 0.22f);
		Assert.Contains("NewBest: New Best!", HostInput.Screen());
		Assert.Contains("LevelProgress: 21%", HostInput.Screen());
		int coins = LevelManager.Instance.Golds.transform.childCount;
		HostInput.Wait(1.1f);
		Assert.True(CM.IsPlaying);
		Assert.True(Z < 2);
		Assert.True(LevelManager.Instance.Golds.transform.childCount > coins);
		Run(100);
		Assert.Contains("BufferTime: Attempts:2", HostInput.Screen());
		Assert.Equal(best, GC.GetLevelModel().NormalProgress);
	}

	[Fact]
	public void TheEndPieceFinishesTheLevel()
	{
		PlayLevel(1);
		Run(100, Level1Taps);
		HostInput.Wait(2.5f);
		Assert.Equal("End", Shown);
		Assert.Equal(1, GC.GetLevelModel().NormalProgress);
		HostInput.Tap("GoLevel");
		Assert.Equal("Level", Shown);
	}

	[Fact]
	public void CoinsAddGoldsTwiceWithDoubleIncomeSavedOnFail()
	{
		GC.DoubleIncome = true;
		PlayLevel(1);
		Run(10);
		// The coins of the first eleven blank columns.
		Assert.Equal(22, MoneyModel.Instance.Golds);
		Assert.True(Game.Current.IsGoldIcon1);
		Run(100);
		int golds = MoneyModel.Instance.Golds;
		ActiveStore.Reload();
		Assert.Equal(golds, MoneyModel.Instance.Golds);
	}

	[Fact]
	public void PauseStopsTheRunAndPlayResumesAfterTheCountdown()
	{
		PlayLevel(1);
		HostInput.Wait(0.5f);
		HostInput.Tap("PauseBtn");
		Assert.Equal("Pause", Shown);
		float z = Z;
		HostInput.Wait(0.2f);
		Assert.Contains("LevelNameLabel: First Steps", HostInput.Screen());
		HostInput.Tap("PlayGame");
		HostInput.Wait(1.5f);
		Assert.Equal(z, Z);
		Assert.Contains("BufferTime: 0.5", HostInput.Screen());
		HostInput.Wait(0.6f);
		Assert.True(Z > z);
		HostInput.Tap("PauseBtn");
		HostInput.Wait(0.2f);
		HostInput.Tap("GoLevel");
		Assert.Equal("Level", Shown);
		Assert.False(LevelManager.Instance.Golds);
		Assert.Empty(MM.PartGos);
	}

	[Fact]
	public void PracticeRevivesAtTheLastCheckpointAndLeavingItRestarts()
	{
		PlayLevel(1);
		HostInput.Wait(0.2f);
		HostInput.Tap("PauseBtn");
		HostInput.Wait(0.2f);
		HostInput.Tap("SetPractice");
		HostInput.Wait(2.1f);
		Assert.True(CM.IsPractice);
		Run(31, new[] { 14.5f, 23.5f });
		Assert.Single(CM.RevivePoints);
		Run(100);
		HostInput.Wait(1.1f);
		Assert.InRange(Z, 30, 31);
		Assert.Equal(0, GC.GetLevelModel().NormalProgress);
		HostInput.Key(KeyCode.X);
		Assert.Empty(CM.RevivePoints);
		Assert.True(Z < 1);
		HostInput.Wait(0.5f);
		HostInput.Tap("PauseBtn");
		HostInput.Wait(0.2f);
		HostInput.Tap("SetPractice");
		HostInput.Wait(2.1f);
		Assert.False(CM.IsPractice);
		Assert.True(Z < 1);
	}

	[Fact]
	public void TheTutorialStepsThroughItsMarkersAndEndsOnRate()
	{
		HostInput.Tap("PlayBtn");
		Assert.True(GC.IsTut);
		Assert.Equal(7, Index.Current.ps.Count);
		Run(18.1f);
		Assert.Equal(0.02f, Time.timeScale);
		Assert.Equal("Tap the screen to jump.", Index.Current.tut_text);
		HostInput.Tap("Game");
		Assert.Equal(1, Time.timeScale);
		Run(22);
		Assert.True(Index.Current.OK1);
		// No tap at the two spikes: the cube respawns 5 before their marker.
		Run(100);
		HostInput.Wait(1.1f);
		Assert.InRange(Z, 24, 25);
		Assert.False(Index.Current.OK2);
		Run(200, new[] { 27.05f, 48.05f, 53.55f }, 3);
		Assert.True(Index.Current.OK7);
		HostInput.Wait(2.5f);
		Assert.Equal("Rate", Shown);
		Assert.Equal(1, GC.GetTutLevelModel().NormalProgress);
		Assert.False(GC._IsTut);
		// The next level starts afresh.
		HostInput.Tap("Close");
		HostInput.Wait(0.2f);
		PlayLevel(1);
		Assert.True(Z < 1);
	}
}
