// The rules, branches and error paths the game rests on, related cases grouped.
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class RuleTests {
    /// <summary>
    /// Rates levels 1 to levels of the difficulty with 100, so the next level becomes the first
    /// unrated one and is playable.
    /// </summary>
    static void Unlock(int difficulty, int levels) {
        for (int i = 1; i <= levels; i++) { PlayerPrefs.SetString("levelScore_" + difficulty + "_" + i, "100"); }
    }

    [Fact]
    public void LevelData_ReadsALayeredMap() {
        // The header gives layers, columns and rows (2 4 3), then one line per row and a blank
        // line between layers; in map[column, row, layer], layer 0 row 0 "1010" sets columns 0 and
        // 2, row 2 "0010" sets column 2, and layer 1 row 0 sets column 2, with CRLF endings read
        // as well.
        LevelData data = new LevelData(new TextAsset("2 4 3\r\n1010\r\n0000\r\n0010\r\n\r\n0010\r\n0000\r\n0000\r\n"));
        Assert.Equal((2, 4, 3), (data.layers, data.columns, data.rows));
        Assert.True(data.map[0, 0, 0] && data.map[2, 0, 0] && data.map[2, 2, 0] && data.map[2, 0, 1]);
        Assert.False(data.map[1, 0, 0] || data.map[0, 2, 0] || data.map[0, 0, 1] || data.map[2, 2, 1]);
    }

    [Fact]
    public void FreeTiles_TileAboveOrNeighboursOnBothSidesLock() {
        using Game g = new Game();
        Unlock(1, 2);
        g.Level(1, 3);
        // layer 0: three rows of four; layer 1 on the middles; layer 2 covers layer 1
        Assert.All(Game.Tiles, t => Assert.Equal(
            t.logicalPosition.z == 2 || (t.logicalPosition.z == 0 && (t.logicalPosition.x == 0 || t.logicalPosition.x == 6)), t.isFree));
        // checkFreeTiles recomputes freedom after the top layer is hidden: layer 1 is now free,
        // but a layer-0 tile at x 2 still has neighbours at 0 and 4 and stays locked.
        foreach (Tile top in Game.Tiles.Where(t => t.logicalPosition.z == 2).ToList()) { top.hide(); }
        Game.Controller.checkFreeTiles();
        Assert.All(Game.Tiles.Where(t => t.logicalPosition.z == 1), t => Assert.True(t.isFree));
        Assert.All(Game.Tiles.Where(t => t.logicalPosition.z == 0 && t.logicalPosition.x == 2), t => Assert.False(t.isFree));
    }

    [Fact]
    public void Pairs_SameFaceOrJokersOfOneClass() {
        using Game g = new Game();
        g.Level(1, 1);
        Tile[] t = Game.Tiles.Take(4).ToArray();
        void Face(Tile tile, string cls, string id, bool joker) { tile.textureClass = cls; tile.textureIdentifier = id; tile.isJoker = joker; }
        // Plain tiles pair only on the same identifier, so two Circle_1 tiles match and Circle_2
        // does not.
        Face(t[0], "Circle", "Circle_1", false); Face(t[1], "Circle", "Circle_1", false); Face(t[2], "Circle", "Circle_2", false);
        Assert.True(t[0].isPairOf(t[1]));
        Assert.False(t[0].isPairOf(t[2]));
        // Jokers match any tile of their class both ways, even a plain Flower_2, but never a joker
        // of another class such as Season.
        Face(t[0], "Flower", "Flower_1", true); Face(t[1], "Flower", "Flower_3", true); Face(t[2], "Season", "Season_1", true);
        Assert.True(t[0].isPairOf(t[1]) && t[1].isPairOf(t[0]));
        Assert.False(t[0].isPairOf(t[2]));
        Face(t[3], "Flower", "Flower_2", false);
        Assert.True(t[0].isPairOf(t[3]));
    }

    [Fact]
    public void Shuffle_EveryMapDealsASolvableBoard() {
        // Four hard maps with three seeds each: every deal and every reshuffle must leave a free
        // pair, load every texture and log no exception.
        for (int map = 1; map <= 4; map++) {
            for (int seed = 1; seed <= 3; seed++) {
                using Game g = new Game(seed: seed);
                Unlock(2, 3);
                g.Level(2, map);
                Assert.NotNull(Game.FreePair());
                g.Do("click ShuffleButton", "wait 0.6");
                Assert.NotNull(Game.FreePair());
                Assert.True(!g.Log.Contains("Exception") && !g.Log.Contains("Texture not found"), g.Log);
            }
        }
    }

    [Fact]
    public void Undo_RestoresPairsLastFirst() {
        using Game g = new Game();
        g.Level(1, 1);
        Tile[] first = Game.FreePair();
        g.Remove(first);
        Tile[] second = Game.FreePair();
        g.Remove(second);
        g.Do("wait 1", "click UndoButton", "wait 1");
        // One undo brings back the second pair while the first stays gone, so pairs return last
        // removed first.
        Assert.True(second.All(t => t.isVisible && t.gameObject.activeSelf) && first.All(t => !t.isVisible));
        // After the two pairs are back, a third undo must leave all eight tiles in place.
        g.Do("click UndoButton", "wait 1", "click UndoButton", "wait 1");
        Assert.Equal(8, Game.Tiles.Count);
    }

    [Fact]
    public void Score_StarEdgesAndBestScoreKeptUnlessBeaten() {
        MahjongLevel level = new MahjongLevel();
        // Star edges: -1 for an unplayed level and anything under 30 give 0, 30 to 59 give 1, 60
        // to 89 give 2, and 90 and above give 3.
        Assert.Equal(new[] { 0, 0, 1, 1, 2, 2, 3 }, new[] { -1, 29, 30, 59, 60, 89, 90 }.Select(level.getScoreRating));
        using Game g = new Game();
        // A stored 500 beats the new run and is kept, while a stored 20 is replaced by the new
        // score of at least 100.
        PlayerPrefs.SetString("levelScore_1_1", "500");
        g.Level(1, 1);
        g.ClearBoard();
        Assert.Equal("500", PlayerPrefs.GetString("levelScore_1_1"));
        using Game again = new Game();
        PlayerPrefs.SetString("levelScore_1_1", "20");
        again.Level(1, 1);
        again.ClearBoard();
        Assert.InRange(int.Parse(PlayerPrefs.GetString("levelScore_1_1")), 100, 140);
    }

    [Fact]
    public void Progress_SurvivesARestartOfThePlayer() {
        // Both games are given the same prefs file, and the first is disposed in its own block
        // before the second starts, so level 2 can only be open if the score reached the file; the
        // file is deleted even when an assertion fails.
        string file = Path.GetTempFileName();
        try {
            using (Game g = new Game(prefs: file)) {
                g.Level(1, 1);
                g.ClearBoard();
            }
            using Game restarted = new Game(prefs: file);
            Assert.Contains("button Level2 \"2\" stars 0\n", restarted.Do("wait 3", "click PlayButton", "click EasyButton", "screen"));
        } finally {
            File.Delete(file);
        }
    }

    [Fact]
    public void HighestPlayableLevel_IsTheFirstUnrated() {
        using Game g = new Game();
        g.Do("wait 3");
        Assert.Equal(1, LevelsContainer.getHighestPlayableLevel(1));
        // Difficulty 7 does not exist and gives -1.
        Assert.Equal(-1, LevelsContainer.getHighestPlayableLevel(7));
        LevelsContainer.getLevel(1, 1).score = 95;
        // With levels 1 and 3 rated and level 2 not, the answer is 2, the first gap; once level 2
        // has a score of 30 (one star), levels 1 to 3 are all rated and the answer is 4.
        LevelsContainer.getLevel(1, 3).score = 95;
        Assert.Equal(2, LevelsContainer.getHighestPlayableLevel(1));
        LevelsContainer.getLevel(1, 2).score = 30;
        Assert.Equal(4, LevelsContainer.getHighestPlayableLevel(1));
    }

    [Fact]
    public void JsonFields_PremiumThenPlatformThenPlain() {
        using Game premium = new Game(premium: true);
        // The premium build's rate link is the premium store entry, and the Upsight secret is read
        // through the same lookup.
        Assert.Contains("[open URL] market://details?id=com.example.mahjong.premium", premium.Do("wait 3", "click RateButton"));
        Assert.Equal("example-upsight-secret", AD_Manager.getPlatformDependentJsonField("ads", "UpsightSecret").str);
        using Game amazonPremium = new Game(amazon: true, premium: true);
        amazonPremium.Do("wait 3");
        // With both Amazon and premium set, the rate field resolves to the Amazon link, and a
        // field that exists nowhere gives null.
        Assert.Equal("amzn://apps/android?p=com.example.mahjong", AD_Manager.getPlatformDependentJsonField("ads", "rate").str);
        Assert.Equal("ca-app-pub-0000000000000000/1111111111", AD_Manager.getPlatformDependentJsonField("ads", "AdMobInterstitialID").str);
        Assert.Null(AD_Manager.getPlatformDependentJsonField("ads", "missing"));
    }

    [Fact]
    public void Ads_FailedUpsightFallsBackToAdMobButStartupAndExitDoNot() {
        using Game g = new Game();
        // Element 1 of the rotator is the level_finished Upsight slot; with its placement name
        // emptied, the stub fails the request, which falls back to AdMob and moves the rotator on
        // to 2.
        PlayerPrefs.SetInt("AdRotatorElement", 1);
        g.Do("wait 3.1");
        AD_Manager.instance.Upsight1PlacementName = "";
        string log = Tools.Show(g);
        Assert.Contains("ADDEBUG: Fallback to admob", log);
        Assert.Contains("AdMob: interstitial shown", log);
        Assert.Equal(2, PlayerPrefs.GetInt("AdRotatorElement"));
        // The exit placement failing through the same stub event logs the failure but must not
        // trigger the AdMob fallback.
        AD_Manager.instance.UpsightExitPlacementName = "";
        log = g.Do("key Escape", "click ExitMoreGamesButton");
        Assert.Contains("content request failed", log);
        Assert.DoesNotContain("Fallback", log);
    }

    [Fact]
    public void Ads_PremiumVersionShowsNone() {
        using Game g = new Game(premium: true);
        // Premium shows nothing even with the rotator pointed at an Upsight slot and the no-ads
        // time passed, and nothing is shown anywhere in the log.
        PlayerPrefs.SetInt("AdRotatorElement", 1);
        g.Do("wait 3");
        Assert.DoesNotContain("shown", Tools.Show(g));
        g.Do("wait 31");
        Assert.DoesNotContain("shown", Tools.Show(g));
        Assert.DoesNotContain("shown", g.Log);
    }

    [Fact]
    public void Escape_StepsBackFromEveryMenuScreen() {
        using Game g = new Game();
        // Escape from help goes back to options; from the reset confirmation it closes the dialog
        // and makes the reset button pressable again.
        g.Do("wait 3.1", "click OptionsButton", "click HelpButton", "key Escape");
        Assert.Contains("screen canvOptions:", g.Do("screen"));
        g.Do("click ResetButton", "key Escape");
        Assert.DoesNotContain("canvConfirmReset", g.Do("screen"));
        Assert.DoesNotContain("(not pressable)", g.Do("screen"));
        g.Do("key Escape");
        Assert.Contains("screen canvMain:", g.Do("screen"));
        // From main, Escape opens the exit dialog, and Escape on that dialog closes it back to
        // main.
        Assert.Contains("screen canvExit:", g.Do("key Escape", "screen"));
        string screen = g.Do("key Escape", "screen");
        Assert.Contains("screen canvMain:", screen);
        Assert.DoesNotContain("canvExit", screen);
    }

    [Fact]
    public void Escape_StepsBackFromEveryGameScreen() {
        using Game g = new Game();
        g.Level(1, 1);
        // In a level, Escape opens pause and a second Escape resumes.
        Assert.Contains("screen canvPause:", g.Do("key Escape", "screen"));
        g.Do("key Escape");
        Assert.False(Game.Controller.paused);
        Tools.DealWithoutFreePair();
        // On the no-more-moves dialog Escape acts as its shuffle, leaving a board with a free
        // pair.
        g.Do("wait 0.1", "key Escape", "wait 1");
        Assert.DoesNotContain("canvIngameNoMoreMoves", g.Do("screen"));
        Assert.NotNull(Game.FreePair());
        g.ClearBoard();
        // On the level-finished screen Escape goes to the menu.
        Assert.Contains("scene: menu", g.Do("wait 4", "key Escape", "wait 0.1", "screen"));
        Unlock(1, 3);
        g.Do("click PlayButton", "click EasyButton", "click Level3", "wait 1");
        g.ClearBoard();
        g.Do("wait 4", "click ButtonNext");
        // Easy level 3 ends the difficulty, and Escape on the difficulty-finished screen also goes
        // to the menu.
        string screen = g.Do("key Escape", "wait 0.1", "screen");
        Assert.Contains("scene: menu", screen);
        Assert.DoesNotContain("canvDifficultyFinished", screen);
    }
}
