using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lays out the levels. A level is made, not stored: the same board size and level number always
/// give the same board, from a generator seeded with both.
/// </summary>
public class StageManager : MonoBehaviour
{
    public GameManager _gameManager;

    // Steps in cells for each direction, as BlockControl numbers them: 0 right, 1 down, 2 left, 3 up.
    int[] dirColumn = { 1, 0, -1, 0 };
    int[] dirRow = { 0, 1, 0, -1 };

    /// <summary>
    /// About one cell in five starts as a numbered block. Their lines grow one random cell at a time
    /// until none can grow; a cell still without a line then becomes a numbered block and the lines
    /// grow again. A numbered block that got no line is hard. The answer so covers every free cell
    /// with exactly one line, and the least move count is one move a numbered block.
    /// </summary>
    public void MakeLevelBlock(int mode, int num)
    {
        int side = mode + 5;
        System.Random random = new System.Random(mode * 1000 + num);

        // -1 not yet given, 0 free and covered by a line, 1 numbered.
        int[] cell = new int[side * side];
        int[,] answer = new int[side * side, 4];
        List<int> numbered = new List<int>();

        for (int i = 0; i < cell.Length; i++)
        {
            cell[i] = -1;
        }
        for (int i = 0; i < cell.Length / 5; i++)
        {
            int index = random.Next(cell.Length);
            if (cell[index] == -1)
            {
                cell[index] = 1;
                numbered.Add(index);
            }
        }

        while (true)
        {
            GrowLines(side, random, cell, answer, numbered);

            List<int> left = new List<int>();
            for (int i = 0; i < cell.Length; i++)
            {
                if (cell[i] == -1)
                {
                    left.Add(i);
                }
            }
            if (left.Count == 0)
            {
                break;
            }
            int index = left[random.Next(left.Count)];
            cell[index] = 1;
            numbered.Add(index);
        }

        List<BlockControl> pool = _gameManager.modeValue[mode].blockControlPool;
        int blockCount = 0;
        for (int i = 0; i < pool.Count; i++)
        {
            int total = 0;
            for (int dir = 0; dir < 4; dir++)
            {
                pool[i].answerCount[dir] = answer[i, dir];
                total += answer[i, dir];
            }
            pool[i].block = (cell[i] == 1 && total == 0) ? 2 : cell[i];
            pool[i].firstBlockLineCount = total;
            pool[i].colorNum = mode;
            pool[i].answerBlock = false;
            pool[i].BlockSet();

            if (pool[i].block == 1)
            {
                blockCount++;
            }
        }

        _gameManager.minMoveCount = blockCount;
    }

    /// <summary>
    /// Lengthens a random numbered block's line by one cell while any line's next cell is not yet
    /// given.
    /// </summary>
    void GrowLines(int side, System.Random random, int[] cell, int[,] answer, List<int> numbered)
    {
        List<int> grow = new List<int>();

        while (true)
        {
            grow.Clear();
            for (int i = 0; i < numbered.Count; i++)
            {
                for (int dir = 0; dir < 4; dir++)
                {
                    int column = numbered[i] % side + dirColumn[dir] * (answer[numbered[i], dir] + 1);
                    int row = numbered[i] / side + dirRow[dir] * (answer[numbered[i], dir] + 1);

                    if (column >= 0 && column < side && row >= 0 && row < side && cell[row * side + column] == -1)
                    {
                        grow.Add(i * 4 + dir);
                    }
                }
            }
            if (grow.Count == 0)
            {
                return;
            }

            int pick = grow[random.Next(grow.Count)];
            int block = numbered[pick / 4];
            int way = pick % 4;
            answer[block, way]++;
            cell[(block / side + dirRow[way] * answer[block, way]) * side + block % side + dirColumn[way] * answer[block, way]] = 0;
        }
    }
}
