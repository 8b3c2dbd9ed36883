/*
 * Checks the rules the job tests rest on, mostly by calling the game manager and block methods
 * directly. Level 0 of each of the eight board sizes must build the same twice, with an answer
 * that covers the board exactly and clears it. LinePush must refuse bad lines. The hint and undo
 * tests drive the game through the same commands as the job tests, covering a first star's hint
 * and a ten-cell line that undo leaves alone.
 */
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using Xunit;

/// <summary>
/// The rules that the jobs rest on, where a fault could hide.
/// </summary>
public class RuleTests : Play
{
    [Fact]
    public void EveryLevelIsTheSameEachTimeAndItsAnswerCoversEachFreeCellOnceAndClearsIt()
    {
        Launch();
        int[] columnStep = { 1, 0, -1, 0 }, rowStep = { 0, 1, 0, -1 };
        for (int mode = 0; mode < 8; mode++)
        {
            int side = mode + 5;
            // Modes 0 to 7 map to sides 5 to 12. LevelStart builds the level, and MakeLevelBlock
            // rebuilds it, which must give the same layout.
            gm.ModeStart(mode);
            gm.LevelStart(mode, 0);
            var pool = gm.modeValue[mode].blockControlPool;
            // Each cell becomes block:answers; for example, 1:2010 is a numbered block with two
            // cells in dir 0 and one in dir 2.
            string layout = string.Join(",", pool.Select(b => b.block + ":" + string.Join("", b.answerCount)));
            gm._stageManager.MakeLevelBlock(mode, 0);
            Assert.Equal(layout, string.Join(",", pool.Select(b => b.block + ":" + string.Join("", b.answerCount))));
            Assert.Equal(pool.Count(b => b.block == 1), gm.minMoveCount);

            int[] covered = new int[pool.Count];
            for (int i = 0; i < pool.Count; i++)
            {
                if (pool[i].block == 1)
                {
                    Assert.Equal(pool[i].answerCount.Sum(), pool[i].firstBlockLineCount);
                    Assert.True(pool[i].firstBlockLineCount > 0);
                    for (int dir = 0; dir < 4; dir++)
                    {
                        for (int n = 1; n <= pool[i].answerCount[dir]; n++)
                        {
                            // Counts each cell the answer's lines cover. Free cells must end at
                            // one and numbered cells at zero.
                            covered[(i / side + rowStep[dir] * n) * side + i % side + columnStep[dir] * n]++;
                        }
                    }
                }
            }
            Assert.All(Enumerable.Range(0, pool.Count), i => Assert.Equal(pool[i].block == 0 ? 1 : 0, covered[i]));

            foreach (BlockControl block in pool.Where(b => b.block == 1))
            {
                for (int dir = 0; dir < 4; dir++)
                {
                    // Pushing every answer directly must leave the game cleared.
                    block.LinePush(dir, block.answerCount[dir]);
                }
            }
            Assert.True(gm.clear);
        }
    }

    [Fact]
    public void LinePushRefusesALinePastTheNumberThroughABlockOrAcrossAnotherLine()
    {
        Launch();
        foreach (BlockControl cell in Pool)
        {
            cell.block = 0;
            cell.BlockSet();
        }
        // On the emptied 5x5 board, a at 0 holds 2, b at 2 holds 2 and c at 10 holds 3. a's first
        // push ends on b's cell. Its push down of two, after one cell right, exceeds its number
        // and reaches c. c's three cells right cross b's line at cell 12.
        BlockControl a = Number(0, 2), b = Number(2, 2), c = Number(10, 3);
        a.LinePush(0, 2);
        a.LinePush(0, 1);
        a.LinePush(1, 2);
        b.LinePush(1, 2);
        c.LinePush(0, 3);
        Assert.Equal(new[] { 1, 0, 0, 0 }, a.lineDirValue);
        Assert.Equal("1", a.blockLineCountLabel.text);
        Assert.Equal(new[] { 0, 2, 0, 0 }, b.lineDirValue);
        Assert.Equal(new int[4], c.lineDirValue);
    }

    BlockControl Number(int index, int number)
    {
        Pool[index].block = 1;
        Pool[index].firstBlockLineCount = number;
        Pool[index].BlockSet();
        return Pool[index];
    }

    [Fact]
    public void OnlyTheFirstStarOfALevelGivesAHint()
    {
        // Clearing level 1 in the least moves earns a star and a hint. Clearing it perfectly again
        // adds none and leaves the hint box hidden.
        Launch();
        Solve();
        Assert.Contains("hints 11", Do("wait 1.5", "show"));
        Assert.True(gm.getHintBox.activeSelf);
        Do("tap back", "wait 1", "tap level 1", "wait 1.5");
        Solve();
        Assert.Contains("windows: perfect", Do("wait 1.5", "show"));
        Assert.Contains("hints 11", Do("show"));
        Assert.False(gm.getHintBox.activeSelf);
    }

    [Fact]
    public void UndoGivesBackALineOfTenCells()
    {
        // CLEAR_LEVEL_7 is the 12x12 board with level 141 cleared, so level 142 opens. Column 6,
        // row 2 is index 12 + 5 = 17, and entering row 12 draws ten cells down.
        Launch(("CLEAR_LEVEL_7", 140));
        Open(12, 142);
        Do("press 6 2", "enter 6 12", "release");
        Assert.Equal(10, Pool[17].lineDirValue[1]);
        // other is the first numbered block in the top row. It is drawn after the long line, so
        // undo removes only its lines.
        int other = Enumerable.Range(0, 12).First(i => Pool[i].block == 1);
        Solve(other);
        Do("tap undo");
        Assert.Equal(new[] { 0, 10, 0, 0 }, Pool[17].lineDirValue);
        Assert.Equal(new int[4], Pool[other].lineDirValue);
    }
}
