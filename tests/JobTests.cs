/*
 * Plays the game end to end through the base class's command helpers. Each test launches a fresh
 * scene, sends taps, drags, waits and key presses, then checks the printed screen, sound, haptic,
 * ad, store and SDK reports along with saved prefs and the block pool. Commands address board
 * cells by 1-based column and row, while the pool is indexed row by row, so on the 5x5 board index
 * i sits at column i % 5 + 1, row i / 5 + 1. Step, Past and PastLine locate cells for the drag
 * tests and assume the 5x5 board.
 */
using System;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using Facebook.Unity.Example;
using UnityEngine.Purchasing;
using Xunit;

/// <summary>
/// One test a job of the game, played from the start as a player plays it.
/// </summary>
public class JobTests : Play
{
    [Fact]
    public void LaunchGoesIntoTheFirstLevelThenLaterRunsOpenTheMenu()
    {
        string first = Launch();
        Assert.Contains("level 1  5x5  Beginner  MOVE: 0/" + gm.minMoveCount + "  BEST: -  hints 10", first);
        Assert.Contains("tutorial: step 0", first);
        Assert.Contains("windows: game  openWindow 1", first);
        Assert.Contains("play games: signed in", first);
        Assert.Contains("facebook: activate app", first);
        Assert.Contains("ad: banner banner shown", first);

        // The second launch passes no saved values, so it opens the start menu only because the
        // first run stored its own progress in this test's prefs file.
        string later = Launch();
        Assert.Contains("windows: start menu, grid mask  openWindow 0", later);
        Assert.Contains("progress:  5x5 clear 0% star 0%", later);
    }

    [Fact]
    public void ABoardSizeOpensOnThePageOfTheLastClearedLevel()
    {
        // Board sizes map to saved keys by side minus five, so CLEAR_LEVEL_1 is the 6x6 board. Its
        // saved 44 is a zero-based index, shown as level 45 cleared with level 46 next.
        Launch(("CLEAR_LEVEL_1", 44));
        Assert.Contains("level box: page 2 (pages 1 2 3 shown), glow on level 46, cleared 45", Do("tap 6x6", "wait 1", "show"));

        string swiped = Do("swipe 5", "show");
        Assert.Contains("sound: Scroll.wav", swiped);
        Assert.Contains("level box: page 5 (pages 1 4 5 shown)", swiped);
    }

    [Fact]
    public void OnlyALevelAfterTheLastClearedOneStarts()
    {
        Launch(("CLEAR_LEVEL_1", 44));
        // Level 47 lies two past the last cleared one, so the tap is refused with an error sound
        // and a haptic, and no start event is logged.
        string locked = Open(6, 47);
        Assert.Contains("sound: Error.wav", locked);
        Assert.Contains("haptic: LightImpact", locked);
        Assert.DoesNotContain("level_start", locked);

        string open = Do("tap level 46", "wait 1.5", "show");
        Assert.Contains("level 46  6x6  Easy  MOVE: 0/" + gm.minMoveCount + "  BEST: -  hints 10", open);
        Assert.Contains("ad: interstitial interstitial shown", open);
        // The start event carries the zero-based level index, 45 for level 46, and mode 1 for 6x6.
        Assert.Contains("facebook: event level_start mode=1 level=45", open);
        Assert.DoesNotContain("tutorial", open);
        Assert.Contains("windows: game  openWindow 1", open);
    }

    [Fact]
    public void DraggingDrawsALineThatStopsAtTheNumberAndResumesFromACoveredCell()
    {
        Launch();
        int side = 5;
        // Which block and direction are used depends on the layout. PastLine only needs an answer
        // with at least one cell that way and a free cell just beyond it.
        var (block, dir) = PastLine();
        int[] answer = Pool[block].answerCount;
        string drawn = Solve(block);
        Assert.Contains("sound: LineComplete", drawn);
        // After its answer is drawn, the block's label shows how many cells remain, here zero.
        Assert.Equal("0", Pool[block].blockLineCountLabel.text);
        Assert.True(Pool[block].blockGlow[0].activeSelf);
        Assert.Contains("MOVE: 1/", Do("show"));

        int past = Past(block, dir);
        // Drags from the block onto the cell one past its answer's end; for example, block 6 with
        // answer 2 in dir 0 enters cell 9. Directions 0 and 2 run along a row, so they shake the
        // horizontal line box, and lineDirValue must stay equal to the answer.
        string shaken = Do("wait 0.3", "press " + (block % side + 1) + " " + (block / side + 1), "enter " + (past % side + 1) + " " + (past / side + 1));
        Assert.Contains("animation: line box " + (dir % 2 == 0 ? "Hor" : "Ver"), shaken);
        Assert.Contains("sound: Error.wav", shaken);
        Assert.Contains("haptic: LightImpact", shaken);
        Assert.Equal(answer, Pool[block].lineDirValue);

        // end is the last cell of the drawn line and back the one before it. Pressing end and
        // entering back shortens the line by one, which leaves one cell to draw on the label.
        int end = Step(block, dir, answer[dir]), back = Step(block, dir, answer[dir] - 1);
        Do("release", "wait 0.3", "press " + (end % side + 1) + " " + (end / side + 1), "enter " + (back % side + 1) + " " + (back / side + 1), "release");
        Assert.Equal(answer[dir] - 1, Pool[block].lineDirValue[dir]);
        Assert.Equal("1", Pool[block].blockLineCountLabel.text);
    }

    /// <summary>
    /// Direction 0 adds a column, 1 adds a row, 2 takes a column away and 3 takes a row away, in
    /// the same order as answerCount, lineDirValue and the enters in Solve.
    /// </summary>
    static readonly int[] columnStep = { 1, 0, -1, 0 }, rowStep = { 0, 1, 0, -1 };

    int Step(int block, int dir, int cells)
    {
        // Moves the given number of cells from the block on the 5x5 board; for example, block 7
        // with dir 1 and 2 cells gives 7 + 2 * 5 = 17.
        return block + rowStep[dir] * cells * 5 + columnStep[dir] * cells;
    }

    /// <summary>
    /// A numbered block and a direction with a free cell one past its answer's line.
    /// </summary>
    (int, int) PastLine()
    {
        // Pairs are tried block by block, then direction 0 to 3. First throws when no pair fits,
        // which fails the calling test.
        return Enumerable.Range(0, Pool.Count).SelectMany(i => Enumerable.Range(0, 4).Select(d => (i, d))).First(x => Past(x.i, x.d) >= 0);
    }

    /// <summary>
    /// The free cell one past the answer's line in that direction, or -1.
    /// </summary>
    int Past(int block, int dir)
    {
        // n is one past the answer's length that way. For block 6 (column 1, row 1) with answer 2
        // in dir 0, n is 3 and the target is column 4, row 1, cell 9.
        int n = Pool[block].answerCount[dir] + 1, column = block % 5 + columnStep[dir] * n, row = block / 5 + rowStep[dir] * n;
        // The source must be numbered, n > 1 demands that the answer draws a line that way, the
        // bounds keep the target on the board, and block 0 means the target is free.
        bool free = Pool[block].block == 1 && n > 1 && column >= 0 && column < 5 && row >= 0 && row < 5 && Pool[row * 5 + column].block == 0;
        return free ? row * 5 + column : -1;
    }

    [Fact]
    public void ADoubleTapClearsABlocksLines()
    {
        Launch();
        int block = FirstBlock();
        string cell = "press " + (block % 5 + 1) + " " + (block / 5 + 1);
        Solve(block);
        // Two press-and-release pairs on the block's cell count as a double tap, which removes all
        // its lines and resets its label to its full number.
        Assert.Contains("sound: Refresh.wav", Do("wait 0.3", cell, "release", cell, "release"));
        Assert.Equal(new int[4], Pool[block].lineDirValue);
        Assert.Equal(Pool[block].firstBlockLineCount.ToString(), Pool[block].blockLineCountLabel.text);
    }

    [Fact]
    public void UndoTakesBackTheLastBlocksLines()
    {
        Launch();
        int first = FirstBlock(), second = Pool.FindIndex(first + 1, b => b.block == 1);
        Solve(first);
        Solve(second);
        // Undo takes back only the latest block's lines, so the move count drops from two to one.
        Do("tap undo");
        Assert.Equal(Pool[first].answerCount, Pool[first].lineDirValue);
        Assert.Equal(new int[4], Pool[second].lineDirValue);
        Assert.Contains("MOVE: 1/", Do("show"));
    }

    [Fact]
    public void RestartClearsTheBoard()
    {
        Launch();
        Solve(FirstBlock());
        Do("tap restart");
        Assert.All(Pool, b => Assert.Equal(new int[4], b.lineDirValue));
        Assert.Contains("MOVE: 0/", Do("show"));
    }

    [Fact]
    public void AHintShowsOneAnswerAndWithNoneLeftOffersMore()
    {
        Launch();
        // A hint draws one block's whole answer, counts as one move and uses one of the ten hints.
        Assert.Contains("MOVE: 1/" + gm.minMoveCount + "  BEST: -  hints 9", Do("tap hint", "show"));
        BlockControl hinted = Assert.Single(Pool, b => b.block == 1 && b.lineDirValue.Sum() > 0);
        Assert.Equal(hinted.answerCount, hinted.lineDirValue);

        // With a saved value given the launch starts at the menu, and with HINT_COUNT at 0 a hint
        // tap opens the window offering more.
        Launch(("HINT_COUNT", 0));
        Open(5, 1);
        string none = Do("tap hint", "wait 1", "show");
        Assert.Contains("sound: Error.wav", none);
        Assert.Contains("windows: game, more hints  openWindow 8", none);
    }

    [Fact]
    public void ClearingALevelSavesItAndOpensTheNext()
    {
        Launch();
        int least = gm.minMoveCount;
        // Solving every block once takes the least number of moves, which opens the perfect window
        // and adds a hint, 10 to 11.
        Assert.Contains("windows: perfect  openWindow 5", Solve() + Do("wait 1.5", "show"));
        Assert.Contains("hints 11", Do("show"));
        // Level 1 is saved as cleared index 0 on the 5x5 board, and its best move count is the
        // least.
        Assert.Equal(0, ObscuredPrefs.GetInt("CLEAR_LEVEL_0", -1));
        Assert.Equal(least, ObscuredPrefs.GetInt("BEST_MOVE_0_0", 99999));
        Assert.Contains("level 2  5x5", Do("tap next", "wait 1.5", "show"));

        // Clearing level 2 in more moves opens the clear window instead and adds no hint.
        Assert.Contains("windows: clear  openWindow 5", ClearInMoreMoves());
        Assert.Contains("hints 11", Do("show"));

        // Index 148 means level 149 is cleared, so level 150, the last, opens. Clearing it reports
        // an achievement and offers no next button.
        Launch(("CLEAR_LEVEL_0", 148));
        Open(5, 150);
        string last = Solve() + Do("wait 1.5", "buttons");
        Assert.Contains("play games: achievement achievement_0 100", last);
        Assert.DoesNotContain("next", last);
    }

    /// <summary>
    /// Clears the level in more moves than the least: draws two blocks, double-taps the first
    /// clear, then draws every block.
    /// </summary>
    string ClearInMoreMoves()
    {
        int block = FirstBlock();
        string cell = "press " + (block % 5 + 1) + " " + (block / 5 + 1);
        Solve(block);
        Solve(Pool.FindIndex(block + 1, b => b.block == 1));
        // The double tap removes the first block's lines after two blocks were drawn, so the final
        // full solve ends above the least move count.
        Do("wait 0.3", cell, "release", cell, "release");
        return Solve() + Do("wait 1.5", "show");
    }

    [Fact]
    public void ProgressShows99PercentUntilAll150AndReportsStars()
    {
        // With index 148 saved, 149 of 150 levels count as cleared, which shows as 99%, not
        // rounded up.
        Assert.Contains("5x5 clear 99% star 0%", Launch(("CLEAR_LEVEL_0", 148)));
        for (int i = 0; i < 150; i++)
        {
            // Stars are written straight to the prefs file between launches, so the next launch
            // reads all 150 as earned.
            ObscuredPrefs.SetBool("STAR_0_" + i, true);
        }
        string all = Launch(("CLEAR_LEVEL_0", 149));
        Assert.Contains("5x5 clear 100% star 100%", all);
        Assert.Contains("play games: achievement achievement_8 100", all);
        Assert.Contains("play games: leaderboard leaderboard_best_star score 150", all);
    }

    [Fact]
    public void TheBackKeyClosesOrOpensTheRightWindow()
    {
        Launch();
        // From the game, back opens pause and a second back closes it. From the level box, back
        // goes to the start menu, where it opens the quit window, and back closes that too.
        Assert.Contains("windows: game, pause  openWindow 2", Do("back", "wait 1", "show"));
        Assert.Contains("windows: game  openWindow 1", Do("back", "wait 1", "show"));
        Assert.Contains("windows: level box 5x5  openWindow 4", Do("tap pause", "wait 1", "tap levels", "wait 1", "show"));
        Assert.Contains("windows: start menu  openWindow 0", Do("back", "wait 1", "show"));
        Assert.Contains("windows: quit  openWindow 3", Do("back", "wait 1", "show"));
        Assert.Contains("windows: start menu  openWindow 0", Do("back", "wait 1", "show"));
        // Confirming quit is read through the engine's quit flag.
        Do("back", "wait 1", "tap quit");
        Assert.True(UnityEngine.Engine.quit);

        // With saved values given, this run starts at the menu. With no hints left, a hint tap
        // opens the more-hints window, which back closes.
        Launch(("LEVEL_START", 18), ("HINT_COUNT", 0));
        Assert.Contains("windows: start menu, grid mask  openWindow 0", Do("tap options", "wait 1", "back", "wait 1", "show"));
        Open(5, 1);
        Assert.Contains("windows: game  openWindow 1", Do("tap hint", "wait 1", "back", "wait 1", "show"));
        Assert.Contains("windows: clear  openWindow 5", ClearInMoreMoves());
        // Back from the clear and perfect windows goes to the level box, not the game.
        Assert.Contains("windows: level box 5x5  openWindow 4", Do("back", "wait 1", "show"));
        Assert.Contains("windows: game  openWindow 1", Do("tap level 1", "wait 1.5", "back", "wait 1", "show"));
        Assert.Contains("windows: perfect  openWindow 5", Solve() + Do("wait 1.5", "show"));
        Assert.Contains("windows: level box 5x5  openWindow 4", Do("back", "wait 1", "show"));
    }

    [Fact]
    public void SoundAndVibrationSwitchOffAndStaySo()
    {
        // Any saved value marks the run as not the first, so the launch opens the start menu,
        // where options can be tapped.
        Launch(("LEVEL_START", 0));
        Assert.Contains("options: sound off, vibration off", Do("tap options", "wait 1", "tap sound", "tap vibration", "show"));
        Assert.Equal(0, ObscuredPrefs.GetInt("SOUND_ON", 1));

        Do("tap back", "wait 1");
        Open(5, 1);
        var (block, dir) = PastLine();
        Solve(block);
        int past = Past(block, dir);
        // The drag past the line still shakes the box but, with vibration off, sends no haptic.
        string shaken = Do("wait 0.3", "press " + (block % 5 + 1) + " " + (block / 5 + 1), "enter " + (past % 5 + 1) + " " + (past / 5 + 1), "release");
        Assert.Contains("animation: line box", shaken);
        Assert.DoesNotContain("haptic:", shaken);

        // A fresh launch reads the saved settings, so opening a level plays no sound. Switching
        // both back on plays the click and a selection haptic.
        Assert.Contains("options: sound off, vibration off", Launch());
        Assert.DoesNotContain("sound:", Open(5, 3));
        string on = Do("tap back", "wait 1", "tap options", "wait 1", "tap sound", "tap vibration");
        Assert.Contains("sound: Click.wav", on);
        Assert.Contains("haptic: Selection", on);
    }

    [Fact]
    public void TheRateWindowOpensOnThe20thLevelStart()
    {
        // With 18 starts saved, opening level 1 is the 19th start and shows no rate window. The
        // next start is the 20th and opens it, and the one after is the 21st, the count left
        // saved.
        Launch(("LEVEL_START", 18));
        Assert.DoesNotContain("rate", Open(5, 1) + Do("show"));
        Assert.Contains("windows: game, rate  openWindow 7", Do("tap pause", "wait 1", "tap levels", "wait 1", "tap level 1", "wait 1.5", "show"));
        Assert.Contains("url: https://play.google.com/store/apps/details?id=", Do("tap rate"));
        Assert.Contains("windows: game  openWindow 1", Do("tap back", "wait 1", "show"));
        // The review request is made directly, and its report appears in the next read of the
        // output.
        NativeReviewRequest.RequestReview();
        Assert.Contains("review: store review requested", Do());

        Assert.DoesNotContain("rate", Do("tap pause", "wait 1", "tap levels", "wait 1", "tap level 1", "wait 1.5", "show"));
        Assert.Equal(21, ObscuredPrefs.GetInt("LEVEL_START", 0));
    }

    [Fact]
    public void NoAdsIsRefusedUnpaidAndEndsAdsOncePaid()
    {
        Launch(("LEVEL_START", 0));
        // An unpaid purchase is refused and leaves both the no ads button and the NO_ADS pref
        // unchanged.
        Assert.Contains("store: no_ads unpaid", Do("tap no ads"));
        Assert.Contains("no ads", Do("buttons"));
        Assert.False(ObscuredPrefs.GetBool("NO_ADS", false));

        // Once marked paid, the same tap removes the banner, and rate us takes the place of no ads
        // among the buttons.
        IAPButton.MarkPaid("no_ads");
        string paid = Do("tap no ads", "buttons");
        Assert.Contains("ad: banner banner removed", paid);
        Assert.Contains("rate us", paid);
        // Only the text from the buttons listing on is checked, so earlier lines of the same
        // output are not counted.
        Assert.DoesNotContain("no ads", paid.Substring(paid.IndexOf("buttons:")));
        // A later launch and level open print no ad report at all, neither banner nor
        // interstitial.
        Assert.DoesNotContain("ad:", Launch() + Open(5, 1));
    }

    [Fact]
    public void EffectsHideThemselvesAfterEachEnable()
    {
        Launch();
        Solve(FirstBlock());
        BlockControl block = Pool[FirstBlock()];
        Assert.True(block.blockGlow[0].activeSelf);
        // The glow shown on the drawn block hides itself after half a second.
        Do("wait 0.5");
        Assert.False(block.blockGlow[0].activeSelf);

        // The touch mask comes up with the pause window, and a back tap while it shows is ignored.
        // The mask hides after half a second, and the next back tap brings it up again.
        Assert.Contains("touch mask shown: input ignored", Do("tap pause", "tap back"));
        Do("wait 0.5");
        Assert.False(player.scene.uiManager.touchMask.activeSelf);
        Do("tap back");
        Assert.True(player.scene.uiManager.touchMask.activeSelf);
        Do("wait 0.5");
        Assert.False(player.scene.uiManager.touchMask.activeSelf);
    }

    [Fact]
    public void TheFacebookMenusCallTheSdk()
    {
        // This test drives the SDK example menus scene instead of the game.
        player = Player.Facebook();
        string refreshed = Do("tap Refresh Access Token", "show");
        Assert.Contains("AccessTokenMenu: Call succeeded", refreshed);
        Assert.Contains("log: {\"call\":\"refresh access token\"}", refreshed);
        string logged = Do("tap Log FB App Event", "show");
        Assert.Contains("facebook: event fb_mobile_achievement_unlocked fb_description=Clicked 'Log AppEvent' button", logged);
        Assert.Contains("AppEvents: Logged FB.AppEvent", logged);
        Assert.Contains("AppLinks: Call succeeded", Do("tap Get App Link", "show"));
        // Without the platform variable, the deferred app link button is not on screen.
        Assert.Contains("no button \"Fetch Deferred App Link\" on screen", Do("tap Fetch Deferred App Link"));

        // The platform variable is read by the next player and cleared in finally, so later tests,
        // which run one at a time, see it unset.
        Environment.SetEnvironmentVariable("UNITY_PLATFORM", "Android");
        try
        {
            player = Player.Facebook();
            Assert.Contains("facebook: fetch deferred app link", Do("tap Fetch Deferred App Link"));
        }
        finally
        {
            Environment.SetEnvironmentVariable("UNITY_PLATFORM", null);
        }
    }
}
