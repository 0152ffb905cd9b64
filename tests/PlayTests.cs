// One short test for each thing the game does, through the player's scenes, loop and typed commands.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PlayTests {
    static void NoException(Game g) => Assert.True(!g.Log.Contains("Exception"), g.Log);

    [Fact]
    public void SplashOpensTheMenuAfterThreeSeconds() {
        using Game g = new Game();
        // The splash hands over after three seconds: at 2.9 seconds the scene is still splash, and
        // 0.2 more crosses the mark and shows the main menu canvas.
        Assert.Contains("scene: splash", g.Do("wait 2.9", "screen"));
        string log = g.Do("wait 0.2", "screen");
        Assert.Contains("screen canvMain:", log);
        // The Upsight stub logs the content request line as soon as it is asked, whether or not
        // the placement is then shown, so this only proves the launch placement was requested.
        Assert.Contains("Upsight: content request for placement 'game_launch'", log);
        Assert.Contains("GA design event: Game_Started", g.Log);
        Assert.Contains("[plays menuMusic", g.Log);
        NoException(g);
    }

    [Fact]
    public void LevelSelectorShowsLocksAndStars() {
        using Game g = new Game();
        // A stored 95 is above the 90 edge for three stars, so level 1 shows 3; level 2 is the
        // first unrated level and is pressable, while levels 3 and 4 stay locked.
        PlayerPrefs.SetString("levelScore_1_1", "95");
        string screen = g.Do("wait 3", "click PlayButton", "click EasyButton", "screen");
        Assert.True(screen.Contains("button Level1 \"1\" stars 3\n"), screen);
        Assert.Contains("button Level2 \"2\" stars 0\n", screen);
        Assert.Contains("button Level3 \"3\" stars 0 (not pressable)", screen);
        Assert.Contains("button Level4 \"4\" stars 0 (not pressable)", screen);
    }

    [Fact]
    public void StartingALevelDealsTheBoardAndSetsTheTimer() {
        using Game g = new Game();
        // The theme is stored before the level loads, so the first deal must already use the
        // modern pictures.
        PlayerPrefs.SetInt("theme_number", 1);
        string log = g.Level(1, 1);
        // The first map is two rows of four, so eight tiles are dealt.
        Assert.Equal(8, Game.Tiles.Count);
        Assert.All(Game.Tiles, t => Assert.StartsWith("Themes/modern/", t.renderer.material.mainTexture.name));
        // Every face class must occur an even number of times, or some tile could never be paired.
        Assert.All(Game.Tiles.GroupBy(t => t.textureClass), c => Assert.True(c.Count() % 2 == 0));
        Assert.NotNull(Game.FreePair());
        string screen = g.Do("screen");
        // After the one second of play in Level, the 120-second timer reads 119, and the
        // three-star mark sits at 90.
        Assert.Contains("slider SliderTimer 119", screen);
        Assert.Contains("slider SliderStar3 90 of 120", screen);
        Assert.Contains("[plays ingameMusic", log);
        NoException(g);
    }

    [Fact]
    public void SelectRemoveAndShakeLockedTiles() {
        using Game g = new Game();
        g.Level(1, 1);
        Tile[] pair = Game.FreePair();
        // A first click on a free tile selects it and a second click on the same tile deselects
        // it, which the screen dump shows through the selected tint.
        Assert.Contains(" selected tint selected", g.Do("click " + pair[0].name, "screen"));
        Assert.DoesNotContain(" selected", g.Do("click " + pair[0].name, "screen"));
        // The timer is read before the pair goes, because removing a pair is expected to add at
        // least one second back.
        int before = Game.Find<TimerController>("canvIngameTimer").getCurrentTimerValue();
        string log = g.Remove(pair);
        Assert.Contains("[plays tileRemoved]", log);
        Assert.True(Game.Find<TimerController>("canvIngameTimer").getCurrentTimerValue() >= before + 1);
        // Removal is animated, so the objects only become inactive and the count drops from 8 to 6
        // after a wait.
        g.Do("wait 1");
        Assert.False(pair[0].gameObject.activeSelf);
        Assert.Equal(6, Game.Tiles.Count);
        // A locked tile is not selected when clicked: it plays its sound, vibrates and starts the
        // shake animation instead.
        Tile locked = Game.Tiles.First(t => !t.isFree);
        log = g.Do("click " + locked.name);
        Assert.Contains("[plays lockedTile]", log);
        Assert.Contains("[vibrate]", log);
        Assert.True(locked.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("tileShake"));
    }

    [Fact]
    public void UndoRestoresTheLastPair() {
        using Game g = new Game();
        g.Level(1, 1);
        Tile[] pair = Game.FreePair();
        g.Remove(pair);
        // Each step waits a second so the removal and the restore animations finish before the
        // tiles are counted.
        g.Do("wait 1", "click UndoButton", "wait 1");
        Assert.Equal(8, Game.Tiles.Count);
        Assert.True(pair[0].gameObject.activeSelf && pair[1].gameObject.activeSelf);
    }

    [Fact]
    public void HintShowsAFreePairAndCostsTime() {
        using Game g = new Game();
        g.Level(1, 1);
        TimerController timer = Game.Find<TimerController>("canvIngameTimer");
        int before = timer.getCurrentTimerValue();
        string screen = g.Do("click HintButton", "screen");
        // A hint costs ten seconds, and the upper bound of 11 leaves one second of slack for the
        // clock ticking during the commands.
        Assert.InRange(before - timer.getCurrentTimerValue(), 10, 11);
        // Of the eight tiles, six get the locked tint and the two hinted ones keep their colour.
        Assert.Equal(6, screen.Split('\n').Count(l => l.StartsWith("tile ") && l.EndsWith("tint locked")));
        // The hinted tiles are found by a full red channel in their material colour, and they must
        // be a free matching pair.
        Tile[] shown = Game.Tiles.Where(t => t.renderer.material.color.r == 1f).ToArray();
        Assert.True(shown.Length == 2 && shown[0].isFree && shown[1].isFree && shown[0].isPairOf(shown[1]));
        Assert.True(GameObject.Find("hintShower2").GetComponentInChildren<Animator>().GetCurrentAnimatorStateInfo(0).IsName("getOut"));

        using Game one = new Game();
        // Rating level 1 opens level 2, the second map, which LeaveOneStackedPair cuts down to one
        // free tile over another, so the hint has no pair to show and logs its error message
        // instead.
        PlayerPrefs.SetString("levelScore_1_1", "100");
        one.Level(1, 2);
        Tools.LeaveOneStackedPair();
        Assert.Contains("showHint: Something is very wrong, no pairs found!", one.Do("wait 1", "click HintButton"));
    }

    [Fact]
    public void ShuffleRedealsAndCostsTime() {
        using Game g = new Game();
        g.Level(1, 1);
        TimerController timer = Game.Find<TimerController>("canvIngameTimer");
        int before = timer.getCurrentTimerValue();
        g.Do("click ShuffleButton", "wait 1");
        // A shuffle costs 15 seconds, and the bound of 17 leaves room for the second waited after
        // the click plus a tick.
        Assert.InRange(before - timer.getCurrentTimerValue(), 15, 17);
        // The redeal must leave at least one free pair, like the first deal.
        Assert.NotNull(Game.FreePair());
    }

    [Fact]
    public void HighlightTintsLockedTilesAndCostsTime() {
        using Game g = new Game();
        g.Level(1, 1);
        TimerController timer = Game.Find<TimerController>("canvIngameTimer");
        int before = timer.getCurrentTimerValue();
        string screen = g.Do("click HighlightButton", "screen");
        // Turning highlight on costs five seconds, with one second of slack for a tick.
        Assert.InRange(before - timer.getCurrentTimerValue(), 5, 6);
        // While highlight is on, a tile line ends in tint locked exactly when the tile is listed
        // as locked, and in tint white otherwise.
        Assert.All(screen.Split('\n').Where(l => l.StartsWith("tile ")), l => Assert.EndsWith(l.Contains(" locked ") ? "tint locked" : "tint white", l));
        Assert.Contains("tint locked", screen);
        before = timer.getCurrentTimerValue();
        Assert.DoesNotContain("tint locked", g.Do("click HighlightButton", "screen"));
        // The second click turns highlight off again and costs nothing beyond a possible tick.
        Assert.InRange(before - timer.getCurrentTimerValue(), 0, 1);
    }

    [Fact]
    public void ThemeChangesEveryPictureAndIsRemembered() {
        using Game g = new Game();
        g.Level(1, 1);
        // Starting from empty prefs, one click moves the theme to number 1, the modern set, and
        // changes the ground and every tile picture at once.
        string screen = g.Do("click ThemeButton", "screen");
        Assert.Contains("ground picture Themes/modern/ground", screen);
        Assert.All(Game.Tiles, t => Assert.StartsWith("Themes/modern/", t.renderer.material.mainTexture.name));
        Assert.Equal(1, PlayerPrefs.GetInt("theme_number"));
    }

    [Fact]
    public void TimerCountsDownAndDisablesUnreachableStars() {
        using Game g = new Game();
        g.Level(1, 1);
        // After 20 more seconds the timer is near 99 (120 minus about 21 seconds of play), still
        // above 90, so no star slider is disabled.
        string screen = g.Do("wait 20", "screen");
        Assert.DoesNotContain("disabled colour", screen);
        Assert.InRange(Game.Find<TimerController>("canvIngameTimer").getCurrentTimerValue(), 98, 100);
        // Fifteen more seconds bring it to about 84: below 90 the three-star slider is greyed,
        // while the two-star mark at 60 is still reachable and stays coloured.
        screen = g.Do("wait 15", "screen");
        Assert.Contains("slider SliderStar3 90 of 120 (disabled colour)", screen);
        Assert.DoesNotContain("SliderStar2 60 of 120 (disabled colour)", screen);
    }

    [Fact]
    public void NoMoreMovesDialogShufflesAndPlayGoesOn() {
        using Game g = new Game();
        g.Level(1, 1);
        // Repainting the faces so that no free pair exists must be noticed within 0.1 seconds,
        // pausing the game and opening the no-more-moves dialog.
        Tools.DealWithoutFreePair();
        Assert.Contains("screen canvIngameNoMoreMoves:", g.Do("wait 0.1", "screen"));
        Assert.True(Game.Controller.paused);
        // The dialog's shuffle button closes it, unpauses and redeals a board that has a free pair
        // again.
        string screen = g.Do("click NoMoreMovesShuffleButton", "wait 1", "screen");
        Assert.DoesNotContain("canvIngameNoMoreMoves", screen);
        Assert.False(Game.Controller.paused);
        Assert.NotNull(Game.FreePair());

        using Game stacked = new Game();
        // The board cut down to one free tile over another is not empty, so the no-more-moves
        // dialog appears rather than the level-finished screen.
        PlayerPrefs.SetString("levelScore_1_1", "100");
        stacked.Level(1, 2);
        Tools.LeaveOneStackedPair();
        string log = stacked.Do("wait 1", "screen");
        Assert.Contains("screen canvIngameNoMoreMoves:", log);
        Assert.DoesNotContain("canvLevelFinished", log);
    }

    [Fact]
    public void FinishedLevelScoresSavesAndShowsStars() {
        using Game g = new Game();
        g.Level(1, 1);
        // Four seconds after the board is cleared the finished screen is up and its star animation
        // has run.
        g.ClearBoard();
        string log = g.Do("wait 4", "screen");
        int score = int.Parse(PlayerPrefs.GetString("levelScore_1_1"));
        // The score is only checked as a range here, but it must equal the one sent in the
        // analytics event below.
        Assert.InRange(score, 110, 140);
        Assert.Contains("screen canvLevelFinished:", log);
        Assert.Contains("button ButtonNext \"Next\"\n", log);
        // The landing sound is counted by splitting the whole log on its marker: three landings
        // give four parts.
        Assert.Equal(3, g.Log.Split("[plays finishedStarLand]").Length - 1);
        Assert.Contains("star Star3 fallen", log);
        // A finished level asks the ad rotator for an interstitial, and a fresh rotator starts
        // with Chartboost.
        Assert.Contains("ADDEBUG: Chartboost", g.Log);
        Assert.Contains("GA design event: Level D1_L1 Finished with Score:" + score, g.Log);
        NoException(g);
    }

    [Fact]
    public void NextLevelThenNextDifficultyThenMenu() {
        using Game g = new Game();
        // With level 1 rated, level 2 is playable; Next after it loads the level named Twin Peaks,
        // and clearing that one ends the difficulty.
        PlayerPrefs.SetString("levelScore_1_1", "100");
        g.Level(1, 2);
        g.ClearBoard();
        g.Do("wait 4", "click ButtonNext", "wait 1");
        Assert.Equal("Twin Peaks", Game.Find<UIController>("UIController").activeLevel.levelName);
        g.ClearBoard();
        Assert.Contains("screen canvDifficultyFinished:", g.Do("wait 4", "click ButtonNext", "screen"));
        // The difficulty-finished screen's Next starts hard level 1.
        g.Do("click DifficultyNextButton", "wait 1");
        MahjongLevel level = Game.Find<UIController>("UIController").activeLevel;
        Assert.Equal((2, 1), (level.difficulty, level.levelOrdinal));
        NoException(g);
    }

    [Fact]
    public void AfterTheLastLevelOnlyTheMenuIsLeft() {
        using Game g = new Game();
        // Rating hard levels 1 to 15 makes 16 the first unrated level and so playable.
        for (int i = 1; i <= 15; i++) { PlayerPrefs.SetString("levelScore_2_" + i, "100"); }
        g.Level(2, 16);
        g.ClearBoard();
        // Hard level 16 has no level after it, so Next is shown but not pressable and only the
        // menu button leads on.
        Assert.Contains("button ButtonNext \"Next\" (not pressable)", g.Do("wait 4", "screen"));
        string screen = g.Do("click FinishedMenuButton", "wait 0.1", "screen");
        Assert.Contains("scene: menu", screen);
        Assert.Contains("screen canvMain:", screen);
        NoException(g);
    }

    [Fact]
    public void PauseShowsTheLevelNameAndItsButtonsWork() {
        using Game g = new Game();
        g.Level(1, 1);
        // The pause screen names the level, First Steps for easy level 1, and pausing sets the
        // controller's paused flag.
        string screen = g.Do("click PauseButton", "screen");
        Assert.Contains("text Text \"First Steps\"", screen);
        Assert.True(Game.Controller.paused);
        g.Do("click ResumeButton");
        Assert.False(Game.Controller.paused);
        GameController first = Game.Controller;
        screen = g.Do("click PauseButton", "click RestartButton", "wait 0.5", "screen");
        // Restart reloads the scene: the old controller compares equal to null once destroyed,
        // through Unity's overloaded equality, and a new one is found.
        Assert.True(first == null && Game.Controller != null);
        Assert.DoesNotContain("canvPause", screen);
        Assert.Contains("screen canvDifficultySelector:", g.Do("click PauseButton", "click PauseLevelsButton", "screen"));
        g.Do("key Escape", "click PauseButton");
        // Choosing another level from the pause menu sends an event saying that D1_L1 was changed
        // for another.
        Assert.Contains("GA design event: Level D1_L1 Changed for Another", g.Do("click PauseLevelsButton", "click EasyButton", "click Level1", "wait 1", "click PauseButton"));
        Assert.Contains("scene: menu", g.Do("click MainMenuButton", "wait 0.5", "screen"));
        NoException(g);
    }

    [Fact]
    public void GroundAndMenuKeyToggleTheBottomPanel() {
        using Game g = new Game();
        g.Level(1, 1);
        // Clicking the ground toggles the bottom panel; hiding is animated, so the dump shows it
        // hidden only after half a second, and the Menu key shows it again.
        Assert.Contains("bottom panel shown", g.Do("click ground", "screen"));
        Assert.Contains("bottom panel hidden", g.Do("click ground", "wait 0.5", "screen"));
        Assert.Contains("bottom panel shown", g.Do("key Menu", "screen"));
    }

    [Fact]
    public void OptionsSwitchesAreSavedAndMute() {
        using Game g = new Game();
        // Each toggle switched off is saved as 0 under its own key.
        g.Do("wait 3", "click OptionsButton", "click MusicToggle", "click SoundToggle", "click VibrationToggle");
        Assert.Equal(0, PlayerPrefs.GetInt("music_enabled"));
        Assert.Equal(0, PlayerPrefs.GetInt("sound_enabled"));
        Assert.Equal(0, PlayerPrefs.GetInt("vibration_enabled"));
        // With sound off, effects are still logged but marked muted.
        Assert.Contains("[plays buttonClick, muted]", g.Do("click HelpButton"));
        g.Do("key Escape", "key Escape", "click PlayButton", "click EasyButton", "click Level1", "wait 1");
        string log = g.Do("click " + Game.Tiles.First(t => !t.isFree).name);
        Assert.Contains("[plays lockedTile, muted]", log);
        // With vibration off, a locked tile still plays its muted sound but no longer vibrates.
        Assert.DoesNotContain("[vibrate]", log);
        // The ingame music still starts while music is off, but never as a bare unmuted
        // ingameMusic1 line.
        Assert.Contains("[plays ingameMusic", g.Log);
        Assert.DoesNotContain("[plays ingameMusic1]", g.Log);
    }

    [Fact]
    public void HelpAndBack() {
        using Game g = new Game();
        Assert.Contains("screen canvHelp:", g.Do("wait 3", "click OptionsButton", "click HelpButton", "screen"));
        // The help back button returns to options and the help canvas is gone.
        string screen = g.Do("click HelpBackButton", "screen");
        Assert.Contains("screen canvOptions:", screen);
        Assert.DoesNotContain("canvHelp", screen);
    }

    [Fact]
    public void ResetProgressConfirmAndCancel() {
        using Game g = new Game();
        PlayerPrefs.SetString("levelScore_1_1", "95");
        // While the reset confirmation is open the reset button behind it is not pressable, and
        // cancelling leaves the stored 95 untouched.
        g.Do("wait 3", "click OptionsButton", "click ResetButton");
        Assert.Contains("ResetButton \"Reset progress\" (not pressable)", g.Do("screen"));
        g.Do("click ResetCancelButton");
        Assert.Equal("95", PlayerPrefs.GetString("levelScore_1_1"));
        // Confirming writes -1 into every level score, checked here at the first easy and the last
        // hard key.
        g.Do("click ResetButton", "click ResetOkButton");
        Assert.Equal("-1", PlayerPrefs.GetString("levelScore_1_1"));
        Assert.Equal("-1", PlayerPrefs.GetString("levelScore_2_16"));
    }

    [Fact]
    public void DebugResetUnlocksAll() {
        using Game g = new Game(debug: true);
        // In debug builds the reset dialog becomes a cheat that sets scores for every level, so
        // even hard level 16 shows one star.
        Assert.Contains("text ConfirmResetText \"CHEAT: ENABLE ALL!\"", g.Do("wait 3", "click OptionsButton", "click ResetButton", "screen"));
        g.Do("click ResetOkButton", "key Escape", "click PlayButton", "click HardButton");
        Assert.Contains("button Level16 \"16\" stars 1\n", g.Do("screen"));
    }

    [Fact]
    public void RateAndMoreGamesOpenTheirLinks() {
        using Game g = new Game();
        // The rate and more-games buttons open store links, and the Amazon build opens Amazon
        // store links instead.
        Assert.Contains("[open URL] market://details?id=com.example.mahjong\n", g.Do("wait 3", "click RateButton"));
        Assert.Contains("[open URL] market://search?q=pub:Example+Games", g.Do("click MoreGamesButton"));
        using Game amazon = new Game(amazon: true);
        Assert.Contains("[open URL] amzn://apps/android?p=com.example.mahjong", amazon.Do("wait 3", "click RateButton"));
    }

    [Fact]
    public void BackKeyStepsBackAndExitDialogQuits() {
        using Game g = new Game();
        // Escape steps back one screen at a time: from the level selector to the difficulty
        // selector, then to main, and from main it opens the exit dialog.
        g.Do("wait 3", "click PlayButton", "click EasyButton", "key Escape");
        Assert.Contains("screen canvDifficultySelector:", g.Do("screen"));
        Assert.Contains("screen canvMain:", g.Do("key Escape", "screen"));
        Assert.Contains("screen canvExit:", g.Do("key Escape", "screen"));
        // The exit dialog's more-games button shows the game_exit placement here, while the Amazon
        // build opens a store link instead.
        Assert.Contains("Upsight: content shown for placement 'game_exit'", g.Do("click ExitMoreGamesButton"));
        Assert.Contains("[application quits]", g.Do("click ExitOkButton"));
        // Quitting is recorded in Engine.quitRequested as well as logged.
        Assert.True(Engine.quitRequested);
        using Game amazon = new Game(amazon: true);
        Assert.Contains("[open URL] amzn://apps/android?showAll=1", amazon.Do("wait 3", "key Escape", "click ExitMoreGamesButton"));
    }

    [Fact]
    public void ClicksScreenChangesAndLoopingMusic() {
        using Game g = new Game();
        // A button click and the screen change it causes each play their own sound.
        string log = g.Do("wait 3", "click OptionsButton");
        Assert.Contains("[plays buttonClick]", log);
        Assert.Contains("[plays screenChange]", log);
        Assert.Contains("[plays buttonClick]", g.Do("click MusicToggle"));
        // Over 200 seconds the menu music must start at least twice, so it plays again after the
        // track ends.
        log = g.Do("wait 200");
        Assert.True(log.Split("[plays menuMusic").Length - 1 >= 2, log);
    }

    [Fact]
    public void RotatorShowsEachNetworkInTurnAfterNoAdsTime() {
        using Game g = new Game();
        // The rotator shows the networks in this order and then wraps round to Chartboost; the
        // Upsight stub shows only preloaded placements, so both Upsight lines also prove those
        // placements were preloaded.
        g.Do("wait 3");
        string[] expected = { "Chartboost: interstitial shown", "Upsight: content shown for placement 'level_finished'",
            "Upsight: content shown for placement 'level_failed'", "AdMob: interstitial shown" };
        foreach (string ad in expected) {
            Assert.Contains(ad, Tools.Show(g));
            // A second request right after a shown ad shows nothing, while one made after 31 more
            // seconds shows the next network.
            Assert.DoesNotContain("shown", Tools.Show(g));
            g.Do("wait 31");
        }
        Assert.Contains("Chartboost: interstitial shown", Tools.Show(g));
    }

    [Fact]
    public void DebugAdTestMenuCallsEachNetwork() {
        using Game g = new Game(debug: true);
        // Debug builds draw gui buttons for an ad test menu that calls each network directly,
        // while a release build draws no gui button at all.
        string screen = g.Do("wait 3", "click Ad Test Menu", "screen");
        Assert.Contains("gui button \"Test Call Menu\"", screen);
        g.Do("click Test Call Menu");
        Assert.Contains("Chartboost: interstitial shown", g.Do("click Chartboost Interstitial"));
        Assert.Contains("content shown for placement 'level_failed'", g.Do("click Upsight 2"));
        Assert.Contains("AdMob: interstitial shown", g.Do("click AdMob Interstitial show"));
        g.Do("click Ad Test Menu", "click Ad Test Menu", "click AD Rotator Menu");
        // The rotator submenu names the network it will show next and shows it through the rotator
        // path.
        Assert.Contains("ADDEBUG: Chartboost", g.Do("click AD ROTATOR NEXT: ChartboostInterstitial"));
        using Game release = new Game();
        Assert.DoesNotContain("gui button", release.Do("wait 3", "screen"));
    }

    [Fact]
    public void AnalyticsEventsReachGameAnalytics() {
        using Game g = new Game();
        g.Level(1, 1);
        g.Do("click HintButton", "click PauseButton", "click RestartButton", "wait 0.5");
        // Scene changes, the game start, the level start, the hint, the restart and the launch
        // interstitial each send a GameAnalytics design event.
        Assert.Contains("GA design event: Scene_Loaded: splash -> menu = 1", g.Log);
        Assert.Contains("GA design event: Scene_Loaded: menu -> action = 1", g.Log);
        Assert.Contains("GA design event: Game_Started = 1", g.Log);
        Assert.Contains("GA design event: Level Started:D1_L1", g.Log);
        Assert.Contains("GA design event: Hint Clicked", g.Log);
        Assert.Contains("GA design event: Level D1_L1 Restarted in Time:", g.Log);
        Assert.Contains("GA design event: Show_Interstital: Upsight: game_launch = 1", g.Log);
    }

    [Fact]
    public void BannerRotatesIsRememberedAndOpensItsLink() {
        using Game g = new Game();
        // The menu banner starts at banner1 and after 15 seconds moves to banner2, storing its
        // index 1.
        Assert.Contains("banner picture Banners/banner1", g.Do("wait 3", "screen"));
        Assert.Contains("banner picture Banners/banner2", g.Do("wait 15", "screen"));
        Assert.Equal(1, PlayerPrefs.GetInt("BannerListActualElement"));
        string log = g.Do("click PS_Banner");
        Assert.Contains("[plays buttonClick]", log);
        Assert.Contains("[open URL] https://example.com/games/sudoku", log);
        // Only the banner opens its link; the play button opens none.
        Assert.DoesNotContain("[open URL]", g.Do("click PlayButton"));
    }

    [Fact]
    public void LevelSelectorPages() {
        using Game g = new Game();
        // The easy selector reads page 1 of 2, shows level 16 and has no next-page button, while
        // the hard selector has one that leads to page 2.
        string screen = g.Do("wait 3", "click PlayButton", "click EasyButton", "screen");
        Assert.Contains("page 1 of 2", screen);
        Assert.Contains("button Level16 \"16\"", screen);
        Assert.DoesNotContain("NextPageButton", screen);
        screen = g.Do("key Escape", "click HardButton", "screen");
        Assert.Contains("button NextPageButton", screen);
        Assert.Contains("page 2 of 2", g.Do("click NextPageButton", "screen"));
        // Choosing hard again starts back at page 1.
        Assert.Contains("page 1 of 2", g.Do("key Escape", "click HardButton", "screen"));
    }

    [Fact]
    public void DebugActionSceneStartsItsOwnLevel() {
        using Game g = new Game("action", debug: true);
        Assert.Equal(12, Game.Tiles.Count);
        Assert.Contains("scene: action", g.Do("wait 1", "screen"));
        g.Remove(Game.FreePair());
        Assert.Equal(10, Game.Tiles.Count);
        using Game release = new Game("action");
        Assert.Contains("scene: menu", release.Do("wait 0.1", "screen"));
    }
}
