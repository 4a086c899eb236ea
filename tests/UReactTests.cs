/*
 * Builds the scene from its layouts on a fresh PlayerPrefs file, runs two frames and keeps the
 * "VSwitcher" switcher and the Level view for the tests. Tests then work on views directly:
 * finding them by id, setting values by dotted paths, changing bound fields, calling the switcher,
 * firing UIEventListener callbacks and running frames so queued handlers and animations apply.
 * Dispose clears the engine and deletes the prefs file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UReact;
using Xunit;

/// <summary>
/// UReact through the views built from the layouts: the tree, field paths with conversion and change
/// handlers, bindings, switching with history, actions and animations.
/// </summary>
public class UReactTests : IDisposable
{
	ViewSwitcher switcher;
	Level level;

	public UReactTests()
	{
		Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json"));
		PlayerPrefs.DeleteAll();
		ActiveStore.Reload();
		SceneBuilder.Build();
		Frames(2);
		switcher = ViewSwitcher.GetSwitcher("VSwitcher");
		level = (Level)Find("Level");
	}

	public void Dispose()
	{
		Engine.Clear();
		File.Delete(Environment.GetEnvironmentVariable("PLAYERPREFS_FILE"));
	}

	static View Find(string id)
	{
		return ViewPresenter.Instance.RootView.FindView(id);
	}

	static void Frames(int n)
	{
		for (int i = 0; i < n; i++)
			Engine.Frame();
	}

	static string Shown(View label)
	{
		return label.GetComponent<UILabel>().text;
	}

	[Fact]
	public void SceneBuildsTheTreeFromGameLauncherWithOnlyLevelShown()
	{
		// The switcher's views must come in this layout order, and only Level starts enabled.
		string[] screens = { "Level", "Game", "Pause", "End", "Shop", "Cube", "Newcube", "Preview", "Ach", "Rate", "TutDialog", "GameExit", "Daily", "LevelPackage" };
		List<View> children = new List<View>();
		switcher.ForEachChild<View>(children.Add, false);
		Assert.Equal(screens, children.Select(x => x.Id));
		Assert.Equal(screens.Select(x => x == "Level"), children.Select(x => x.Enabled));
		Assert.False(children[1].FindView("PauseBtn").Enabled);
		Assert.Equal("Level", switcher.CurrentViewId);
		// Before any switch the previous id is an empty string.
		Assert.Equal("", switcher.PrevViewId);
		Assert.IsType<Index>(Find("Index"));
		Assert.IsType<AchDialog>(Find("AchDialog"));
		Assert.IsType<Label>(Find("FPSLabel"));
		// Ids fill the layout roots' fields; bound labels show their first values.
		Assert.Same(level.Card1, level.FindView("Card1"));
		Assert.Same(level, level.Card1.ComponentParentView);
		Assert.Same(level.LevelCards, level.Card1.ParentView);
		Assert.NotEmpty(level.Card1.Title.Value);
		Assert.Equal(level.Card1.Title.Value, Shown(level.Card1.FindView("TitleLabel")));
		Assert.Equal(level.achProgress, Shown(level.FindView("achProgressLabel")));
	}

	[Fact]
	public void SetThroughAPathConvertsTheValueAndRunsTheChangeHandlerOnlyOnAChange()
	{
		GameExit exit = (GameExit)Find("GameExit");
		switcher.Show("GameExit", true, true);
		Frames(1);
		// Its OnViewEnabled set "YesImage.Y" to "-900sc"; UpdateLayout gave the anchor its offset.
		Assert.Equal(new ElementSize(-900f, ElementSizeUnit.Scale), exit.YesImage.Y);
		// Scale units count against 1920, so -900sc gives an anchor offset of -900 / 1920 =
		// -0.46875; a path counts as set only once it was given a value.
		Assert.Equal(-900f / 1920f, exit.YesImage.GetComponent<UIAnchor>().relativeOffset.y, 4);
		Assert.True(exit.IsSet("YesImage.Y"));
		Assert.False(exit.IsSet("YesImage.Width"));

		// Setting the value it already holds queues nothing; the next three changes queue one
		// handler each in order, so Y and Pivot give UpdateLayout twice and Alpha gives
		// UpdateBehavior.
		exit.SetValue("YesImage.Y", "-900sc");
		Assert.False(exit.YesImage.HasQueuedChangeHandlers);
		exit.SetValue("YesImage.Y", "-60%");
		exit.SetValue("YesImage.Pivot", "Left");
		exit.SetValue("YesImage.Alpha", 0.5);
		Assert.Equal(new object[] { "UpdateLayout", "UpdateLayout", "UpdateBehavior" }, exit.YesImage.QueuedChangeHandlers);
		Frames(1);
		// After a frame the queued handlers have run: "-60%" becomes an offset of -0.6, and Alpha,
		// set as a double, reads back as the float 0.5.
		Assert.Equal(-0.6f, exit.YesImage.GetComponent<UIAnchor>().relativeOffset.y, 4);
		Assert.Equal(UIWidget.Pivot.Left, exit.YesImage.GetComponent<UIWidget>().pivot);
		Assert.Equal(0.5f, exit.YesImage.GetComponent<UIWidget>().alpha);
		Assert.Equal(0.5f, exit.GetValue("YesImage.Alpha"));

		// A view class's own queued handler runs, also when another class has one of that name.
		Counter counter = new GameObject("counter").AddComponent<Counter>();
		Tally tally = new GameObject("tally").AddComponent<Tally>();
		// Each view queues its own "Counted" and runs it once, so each counter ends at one.
		new ChangeHandlerValueObserver(counter, "Counted", false).Notify(null, null);
		new ChangeHandlerValueObserver(tally, "Counted", false).Notify(null, null);
		counter.TriggerChangeHandlers();
		tally.TriggerChangeHandlers();
		Assert.Equal(new[] { 1, 1 }, new[] { counter.Runs, tally.Runs });
	}

	class Counter : View { public int Runs; void Counted() { Runs++; } }
	class Tally : View { public int Runs; void Counted() { Runs++; } }

	[Fact]
	public void BindingsCarryValuesBothWaysFormattedNegatedLocalOrOneWay()
	{
		LevelCard card = level.Card1;
		View title = card.FindView("TitleLabel");
		// Title and the label's Text are bound both ways; the UILabel shows the new text only
		// after a frame.
		card.Title.Value = "Meadow";
		Assert.Equal("Meadow", title.GetValue("Text"));
		title.SetValue("Text", "Cliff");
		Assert.Equal("Cliff", card.Title.Value);
		Frames(1);
		Assert.Equal("Cliff", Shown(title));

		// {=achProgress} is one way.
		level.FindView("achProgressLabel").SetValue("Text", "99%");
		Assert.NotEqual("99%", level.achProgress);

		// Several fields with text and formats, pushed once Shop had read its prices.
		Shop shop = (Shop)Find("Shop");
		// The label's text is built from two Shop fields by this format.
		Assert.Equal(string.Format("{0} golds ${1:0.00}", shop.Golds_1_Num, shop.Golds_1), shop.FindView("Buy1").GetValue("Text"));

		// Negated: a local source, and one through a path into a child view.
		Label flag = ((Pause)Find("Pause")).MusicLabel;
		// "#" binds to the label's own Enabled and "!" negates it, so activating gives "False" and
		// deactivating "True".
		flag.SetBinding("Text", "{=!#Enabled}");
		flag.Activate();
		Assert.Equal("False", flag.Text);
		flag.Deactivate();
		Assert.Equal("True", flag.Text);
		Label rotated = (Label)card.FindView("NormalProgressLabel");
		// The path reaches R inside the card; after R is activated and deactivated, the negation
		// shows "True".
		rotated.SetBinding("Text", "{=!R.Enabled}");
		card.R.Activate();
		card.R.Deactivate();
		Assert.Equal("True", rotated.Text);
	}

	[Fact]
	public void SwitcherSwitchesGoesBackOneOrTwoAndShowsOverTheCurrentView()
	{
		Shop shop = (Shop)Find("Shop");
		// Shop.Current is set while Shop is shown and null once another view replaces it.
		switcher.SwitchTo("Ach", true, true);
		switcher.SwitchTo("Shop", true, true);
		Frames(1);
		Assert.Equal("Ach", switcher.PrevViewId);
		Assert.Equal("Shop", switcher.CurrentViewId);
		Assert.True(shop.Enabled);
		Assert.False(level.Enabled || Find("Ach").Enabled);
		Assert.Same(shop, Shop.Current);
		switcher.SwitchTo("Preview", true, true);
		Frames(1);
		Assert.Null(Shop.Current);

		// One step back returns to Shop with Preview as the previous view; two steps back skip to
		// Level, the view before Ach.
		switcher.SwitchToPrev();
		Assert.Equal("Preview", switcher.PrevViewId);
		Assert.Equal("Shop", switcher.CurrentViewId);
		switcher.SwitchToPrevPrev();
		Assert.Equal("Level", switcher.CurrentViewId);
		Assert.True(level.Enabled);
		Assert.False(shop.Enabled || Find("Preview").Enabled);

		// Show lays LevelPackage over Level without changing the current view; the next switch
		// disables both.
		switcher.Show("LevelPackage", true, true);
		Assert.True(Find("LevelPackage").Enabled && level.Enabled);
		Assert.Equal("Level", switcher.CurrentViewId);
		switcher.SwitchTo("Ach", true, true);
		Assert.False(Find("LevelPackage").Enabled || level.Enabled);
	}

	[Fact]
	public void ActionsReachTheirHandlersWithTheirDataAndClicksWaitForTheDelay()
	{
		GameContext.Instance._IsTut = false;
		UIEventListener root = level.GetComponent<UIEventListener>();
		// Each drag of -60 flips InMainCard, true after the first and false after the second.
		root.onDrag(level.gameObject, new Vector2(-60f, 0f));
		Assert.True(level.InMainCard);
		root.onDrag(level.gameObject, new Vector2(-60f, 0f));
		Assert.False(level.InMainCard);

		bool sound = GameContext.Instance.Sound_option;
		GameObject music = level.MusicBtn.gameObject;
		// Two clicks in one frame toggle the sound once, as the second falls inside the click
		// delay; after 13 frames a click toggles it back.
		UIEventListener.Get(music).onClick(music);
		UIEventListener.Get(music).onClick(music);
		Assert.Equal(!sound, GameContext.Instance.Sound_option);
		Frames(13);
		UIEventListener.Get(music).onClick(music);
		Assert.Equal(sound, GameContext.Instance.Sound_option);
	}

	[Fact]
	public void SlideAnimationsMoveTheirTargetsToTheirEndValues()
	{
		GameContext.Instance._IsTut = false;
		// After one frame the cards' X is partway; after 30 more both animations have stopped with
		// the cards at 0% and the main card at -100%, an anchor offset of -1.
		level.MainPlay();
		Frames(1);
		Assert.True(level.P100ToZ0Animation.IsAnimationRunning);
		Assert.InRange(level.LevelCards.X.Value, 0.01f, 0.99f);
		Frames(30);
		Assert.False(level.P100ToZ0Animation.IsAnimationRunning || level.Z0ToN100Animation.IsAnimationRunning);
		Assert.Equal(new ElementSize(0f, ElementSizeUnit.Percents), level.LevelCards.X);
		Assert.Equal(new ElementSize(-1f, ElementSizeUnit.Percents), level.MainCard.X);
		Assert.Equal(-1f, level.MainCard.GetComponent<UIAnchor>().relativeOffset.x);
	}
}
