/*
 * Runs the puzzle's board and play session. At startup it builds eight pooled square grids, from
 * 5x5 up to 12x12, and shows the one picked by gameMode. LevelStart checks saved progress, resets
 * the board, has the stage manager lay out the level and fills the labels. SavePrevious keeps a
 * two-deep history of the line values of every block whose block field is 1, and LoadPrevious uses
 * it to undo. ClearCheck sums the lines still left; once none remain, Clear stores progress, best
 * moves and stars in ObscuredPrefs and opens the result window.
 */
using MoreMountains.NiceVibrations;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using E7.Native;
using UnityEngine;
using UnityEngine.UI;
using MagneticScrollView;

public class GameManager : MonoBehaviour
{
    public UIManager _uiManager;
    public StageManager _stageManager;
    public Camera _camera;
    public GameManager _gameManager;
    public GameCenterControl _gameCenterControl;
    public GooglePlayManager _googlePlayManager;
    public FaceBookManager _faceBookManager;
    public AdMobManager _adMobManager;
    public HapticFeedback _hapticFeedback;

    public bool blockSelected;
    public Transform selectBlockPos;
    public GameObject selectBlockObject;

    public BlockControl selectBlockControl;
    public BlockControl lastPointInBlockControl;
    public BlockControl lastMoveInBlockControl;
    /// <summary>
    /// Only the alpha channel is non-zero, so subtracting this from a theme color keeps its RGB and
    /// lowers alpha by 0.4 (by 0.64 when scaled by 1.6 in Clear).
    /// </summary>
    private Color alphaControl = new Color(0, 0, 0, 0.4f);

    public BlockControl defaultBlockControl;
    public int lastDir;

    public int[] lineDirValue = new int[4];

    public GameObject blockPrefab;

    public Color[] themeColor;

    public Color blockBackColor;
    public Color hardBlockBackColor;

    public int gameMode;
    public int minMoveCount = 0;
    public int currentMoveCount = 0;
    public Text[] moveCountLabel;

    /// <summary>
    /// Two-slot undo history, shared with the lists below: index 0 is the latest snapshot and index
    /// 1 the one before it; SavePrevious shifts 0 into 1 before writing 0.
    /// </summary>
    public Transform[] previousSelectBlockPos = new Transform[2];
    public GameObject[] previousSelectBlockObject = new GameObject[2];
    public BlockControl[] previousSelectBlockControl = new BlockControl[2];
    public BlockControl[] previousLastPointInBlockControl = new BlockControl[2];
    public BlockControl[] previousLastMoveInBlockControl = new BlockControl[2];

    public int[] previousMoveCount = new int[2];

    public bool previousLoading;
    /// <summary>
    /// The _0/_1 lists are parallel: entry j of a Num list is a pool index, and entry j of the
    /// matching Value list is that block's "x"-prefixed string of four two-digit line values.
    /// </summary>
    public List<int> previousBlockNum_0 = new List<int>();
    public List<int> previousBlockNum_1 = new List<int>();
    public List<string> previousBlockNumValue_0 = new List<string>();
    public List<string> previousBlockNumValue_1 = new List<string>();

    public int level;
    public Text[] levelLabel;

    /// <summary>
    /// One grid per board size: blockBox parents the blocks, and the two pools hold each block's
    /// BlockControl and Transform at the same index, in row-major order from the top-left.
    /// </summary>
    [System.Serializable]
    public class ModeValue
    {
        public Transform blockBox;
        public List<BlockControl> blockControlPool = new List<BlockControl>();
        public List<Transform> blockTransformlPool = new List<Transform>();
    }

    /// <summary>
    /// Slot n holds the (5 + n) x (5 + n) grid built by CreateBlock, so gameMode and these indexes
    /// mean the same board size.
    /// </summary>
    public ModeValue[] modeValue = new ModeValue[8];
    public Text modeLabel;
    public Text[] modeNameLabel;
    public string[] modeName;

    public RectTransform backGlowRect;
    public Image backGlowImage;
    public MagneticScrollRect[] magneticScrollRect;
    private int lastLevel;
    public GAui rateWindowGaui;
    private bool levelSetting;


    /// <summary>
    /// Shows either the no-ads or the rate-us button depending on the saved NO_ADS flag, then
    /// builds all grids before DelayStart can start a level; hints default to 10 on a fresh
    /// install.
    /// </summary>
    void Start()
    {
        Application.targetFrameRate = 60;

        noAds = ObscuredPrefs.GetBool("NO_ADS", false);

        if (noAds == true)
        {
            noAdsButton.SetActive(false);
            rateUsButton.SetActive(true);
        }
        else
        {
            noAdsButton.SetActive(true);
            rateUsButton.SetActive(false);
        }

        // Must run before DelayStart's first LevelStart, which indexes into the pools filled here.
        CreateBlock();

        StartCoroutine(DelayStart());

        hintCount = ObscuredPrefs.GetInt("HINT_COUNT", 10);
        hintCountLabel.text = hintCount.ToString();
    }

    /// <summary>
    /// Staggers startup: services and the start mask at 0.1 s, the first screen at 0.5 s, and
    /// Facebook login plus progress display at 0.9 s.
    /// </summary>
    IEnumerator DelayStart()
    {
        yield return new WaitForSeconds(0.1f);

        _googlePlayManager.StartGooglePlayActivate();

        _uiManager.startMask.MoveOut();
        _faceBookManager.ActivateApp();
        _adMobManager.Init();

        yield return new WaitForSeconds(0.4f);

        // On first launch the flag is cleared and level 0 of mode 0 opens directly; CLEAR_LEVEL_0
        // still defaults to -1, so the unlock test (-1 >= 0 - 1) passes.
        if(ObscuredPrefs.GetBool("FIRST_TIME",true) == true)
        {
            ObscuredPrefs.SetBool("FIRST_TIME", false);

            LevelButtonClick(0, 0);

            LevelStart(0,0);
        }
        else
        {
            for (int i = 0; i < _uiManager.startGaui.Length; i++)
            {
                _uiManager.startGaui[i].gameObject.SetActive(true);
                _uiManager.startGaui[i].MoveIn();
            }

            _uiManager.OpenWindowDelaySet(0);
        }

        yield return new WaitForSeconds(0.4f);

        _faceBookManager.LogIn();

        _uiManager.ProgressSet();
    }

    /// <summary>
    /// Each block of size n is laid out n by n, one unit apart and centred on the origin. Even
    /// sizes get a 0.5 offset; for example, 6x6 spans x = -2.5..2.5. Once a grid's pool is
    /// complete, every block gets AroundBlockCheck with n - 1 and the whole pool, so neighbour
    /// lookup can see every block in the grid.
    /// </summary>
    public void CreateBlock()
    {
        // 5x5: rows run from y = 2 down to -2 and columns from x = -2 to 2, giving pool index =
        // row * 5 + column.
        for (int j = 2; j > -3; j--)
        {
            for (int i = -2; i < 3; i++)
            {
                GameObject blockObject = Instantiate(blockPrefab);
                blockObject.transform.SetParent(modeValue[0].blockBox);
                blockObject.transform.position = new Vector2(i, j);
                blockObject.SetActive(true);
                modeValue[0].blockControlPool.Add(blockObject.GetComponent<BlockControl>());
                modeValue[0].blockTransformlPool.Add(blockObject.transform);
                blockObject.GetComponent<BlockControl>()._gameManager = _gameManager;
            }
        }
        // Neighbour lookup runs only after the whole grid exists, because a block near the start
        // of the pool needs blocks added later.
        for (int i = 0; i < modeValue[0].blockControlPool.Count; i++)
        {
            modeValue[0].blockControlPool[i].AroundBlockCheck(4, modeValue[0].blockControlPool);
        }



        // 6x6: the integer ranges -3..2 and 3..-2 are shifted by +0.5 and -0.5 so the grid is
        // centred.
        for (int j = 3; j > -3; j--)
        {
            for (int i = -3; i < 3; i++)
            {
                GameObject blockObject = Instantiate(blockPrefab);
                blockObject.transform.SetParent(modeValue[1].blockBox);
                blockObject.transform.position = new Vector2(i + 0.5f, j - 0.5f);
                blockObject.SetActive(true);
                modeValue[1].blockControlPool.Add(blockObject.GetComponent<BlockControl>());
                modeValue[1].blockTransformlPool.Add(blockObject.transform);
                blockObject.GetComponent<BlockControl>()._gameManager = _gameManager;
            }
        }
        for (int i = 0; i < modeValue[1].blockControlPool.Count; i++)
        {
            modeValue[1].blockControlPool[i].AroundBlockCheck(5, modeValue[1].blockControlPool);
        }


        for (int j = 3; j > -4; j--)
        {
            for (int i = -3; i < 4; i++)
            {
                GameObject blockObject = Instantiate(blockPrefab);
                blockObject.transform.SetParent(modeValue[2].blockBox);
                blockObject.transform.position = new Vector2(i, j);
                blockObject.SetActive(true);
                modeValue[2].blockControlPool.Add(blockObject.GetComponent<BlockControl>());
                modeValue[2].blockTransformlPool.Add(blockObject.transform);
                blockObject.GetComponent<BlockControl>()._gameManager = _gameManager;
            }
        }
        for (int i = 0; i < modeValue[2].blockControlPool.Count; i++)
        {
            modeValue[2].blockControlPool[i].AroundBlockCheck(6, modeValue[2].blockControlPool);
        }

        for (int j = 4; j > -4; j--)
        {
            for (int i = -4; i < 4; i++)
            {
                GameObject blockObject = Instantiate(blockPrefab);
                blockObject.transform.SetParent(modeValue[3].blockBox);
                blockObject.transform.position = new Vector2(i + 0.5f, j - 0.5f);
                blockObject.SetActive(true);
                modeValue[3].blockControlPool.Add(blockObject.GetComponent<BlockControl>());
                modeValue[3].blockTransformlPool.Add(blockObject.transform);
                blockObject.GetComponent<BlockControl>()._gameManager = _gameManager;
            }
        }
        for (int i = 0; i < modeValue[3].blockControlPool.Count; i++)
        {
            modeValue[3].blockControlPool[i].AroundBlockCheck(7, modeValue[3].blockControlPool);
        }

        for (int j = 4; j > -5; j--)
        {
            for (int i = -4; i < 5; i++)
            {
                GameObject blockObject = Instantiate(blockPrefab);
                blockObject.transform.SetParent(modeValue[4].blockBox);
                blockObject.transform.position = new Vector2(i, j);
                blockObject.SetActive(true);
                modeValue[4].blockControlPool.Add(blockObject.GetComponent<BlockControl>());
                modeValue[4].blockTransformlPool.Add(blockObject.transform);
                blockObject.GetComponent<BlockControl>()._gameManager = _gameManager;
            }
        }
        for (int i = 0; i < modeValue[4].blockControlPool.Count; i++)
        {
            modeValue[4].blockControlPool[i].AroundBlockCheck(8, modeValue[4].blockControlPool);
        }

        for (int j = 5; j > -5; j--)
        {
            for (int i = -5; i < 5; i++)
            {
                GameObject blockObject = Instantiate(blockPrefab);
                blockObject.transform.SetParent(modeValue[5].blockBox);
                blockObject.transform.position = new Vector2(i + 0.5f, j - 0.5f);
                blockObject.SetActive(true);
                modeValue[5].blockControlPool.Add(blockObject.GetComponent<BlockControl>());
                modeValue[5].blockTransformlPool.Add(blockObject.transform);
                blockObject.GetComponent<BlockControl>()._gameManager = _gameManager;
            }
        }
        for (int i = 0; i < modeValue[5].blockControlPool.Count; i++)
        {
            modeValue[5].blockControlPool[i].AroundBlockCheck(9, modeValue[5].blockControlPool);
        }

        for (int j = 5; j > -6; j--)
        {
            for (int i = -5; i < 6; i++)
            {
                GameObject blockObject = Instantiate(blockPrefab);
                blockObject.transform.SetParent(modeValue[6].blockBox);
                blockObject.transform.position = new Vector2(i, j);
                blockObject.SetActive(true);
                modeValue[6].blockControlPool.Add(blockObject.GetComponent<BlockControl>());
                modeValue[6].blockTransformlPool.Add(blockObject.transform);
                blockObject.GetComponent<BlockControl>()._gameManager = _gameManager;
            }
        }
        for (int i = 0; i < modeValue[6].blockControlPool.Count; i++)
        {
            modeValue[6].blockControlPool[i].AroundBlockCheck(10, modeValue[6].blockControlPool);
        }

        for (int j = 6; j > -6; j--)
        {
            for (int i = -6; i < 6; i++)
            {
                GameObject blockObject = Instantiate(blockPrefab);
                blockObject.transform.SetParent(modeValue[7].blockBox);
                blockObject.transform.position = new Vector2(i + 0.5f, j - 0.5f);
                blockObject.SetActive(true);
                modeValue[7].blockControlPool.Add(blockObject.GetComponent<BlockControl>());
                modeValue[7].blockTransformlPool.Add(blockObject.transform);
                blockObject.GetComponent<BlockControl>()._gameManager = _gameManager;
            }
        }
        for (int i = 0; i < modeValue[7].blockControlPool.Count; i++)
        {
            modeValue[7].blockControlPool[i].AroundBlockCheck(11, modeValue[7].blockControlPool);
        }


        // Raises each grid by 0.1 per size step, starting at 0.5: mode 0 sits at y = 0.5 and mode
        // 7 at y = 1.2.
        for (int i = 0; i < modeValue.Length; i++)
        {
            modeValue[i].blockBox.position = Vector3.up * (i * 0.1f + 0.5f);
        }
    }

    /// <summary>
    /// Only the chosen grid stays active. The camera's orthographic size scales with the side
    /// length: it is divided by 5 and multiplied by (5 + num), so num = 3 (8x8) gives 1.6 times the
    /// 5x5 value.
    /// </summary>
    public void BlockSizeSet(int num)
    {
        gameMode = num;

        for (int i = 0; i < modeValue.Length; i++)
        {
            modeValue[i].blockBox.gameObject.SetActive(false);
        }
        modeValue[num].blockBox.gameObject.SetActive(true);

        _camera.orthographicSize = (_uiManager.defaultCamerSize / 5) * (5 + num);
    }

    /// <summary>
    /// The first label shows progress against the level minimum, for example "MOVE: 7/5"; the
    /// others show only the current count.
    /// </summary>
    public void MoveCountUp()
    {
        currentMoveCount++;

        moveCountLabel[0].text = "MOVE: " + currentMoveCount.ToString() + "/" + minMoveCount.ToString();

        for (int i = 1; i < moveCountLabel.Length; i++)
        {
            moveCountLabel[i].text = "MOVE: " + currentMoveCount.ToString();
        }
    }

    /// <summary>
    /// Rebuilds the line string of each block in the latest snapshot and returns true at the first
    /// mismatch with the stored one, so the result means the board changed since SavePrevious last
    /// ran; an empty snapshot returns false.
    /// </summary>
    public bool SaveAbleCheck()
    {
        string data;

        for (int j = 0; j < previousBlockNum_0.Count; j++)
        {
            data = "x";

            for (int i = 0; i < 4; i++)
            {
                // Each value becomes two characters: 12 stays "12" and 7 becomes "07", so {3, 12,
                // 0, 7} encodes as "x03120007".
                if (modeValue[gameMode].blockControlPool[previousBlockNum_0[j]].lineDirValue[i].ToString().Length == 2)
                {
                    data += modeValue[gameMode].blockControlPool[previousBlockNum_0[j]].lineDirValue[i];
                }
                else
                {
                    data += "0" + modeValue[gameMode].blockControlPool[previousBlockNum_0[j]].lineDirValue[i];

                }
            }

            if (previousBlockNumValue_0[j] != data)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Moves the latest snapshot into slot 1, then records, for every block whose block field is 1,
    /// its pool index and its encoded line values, along with the selection references and move
    /// count.
    /// </summary>
    public void SavePrevious()
    {
        previousBlockNum_1.Clear();
        for (int j = 0; j < previousBlockNum_0.Count; j++) previousBlockNum_1.Add(previousBlockNum_0[j]);

        previousBlockNumValue_1.Clear();
        for (int j = 0; j < previousBlockNumValue_0.Count; j++) previousBlockNumValue_1.Add(previousBlockNumValue_0[j]);

        previousBlockNumValue_0.Clear();
        previousBlockNum_0.Clear();

        string data;
        // Only blocks with block == 1 are recorded, so later undo and hint logic work with those
        // blocks only.
        for (int j = 0; j < modeValue[gameMode].blockControlPool.Count; j++)
        {
            if (modeValue[gameMode].blockControlPool[j].block == 1)
            {
                data = "x";

                for (int i = 0; i < 4; i++)
                {
                    if (modeValue[gameMode].blockControlPool[j].lineDirValue[i].ToString().Length == 2)
                    {
                        data += modeValue[gameMode].blockControlPool[j].lineDirValue[i];
                    }
                    else
                    {
                        data += "0" + modeValue[gameMode].blockControlPool[j].lineDirValue[i];
                    }
                }

                previousBlockNumValue_0.Add(data);
                previousBlockNum_0.Add(j);
            }
        }

        // Slot 1 must be written from slot 0 before slot 0 is overwritten, or both slots would end
        // up holding the current state.
        previousSelectBlockPos[1] = previousSelectBlockPos[0];
        previousSelectBlockObject[1] = previousSelectBlockObject[0];
        previousSelectBlockControl[1] = previousSelectBlockControl[0];
        previousLastPointInBlockControl[1] = previousLastPointInBlockControl[0];
        previousLastMoveInBlockControl[1] = previousLastMoveInBlockControl[0];
        previousMoveCount[1] = previousMoveCount[0];

        previousSelectBlockPos[0] = selectBlockPos;
        previousSelectBlockObject[0] = selectBlockObject;
        previousSelectBlockControl[0] = selectBlockControl;
        previousLastPointInBlockControl[0] = lastPointInBlockControl;
        previousLastMoveInBlockControl[0] = lastMoveInBlockControl;
        previousMoveCount[0] = currentMoveCount;
    }

    /// <summary>
    /// Restores the snapshot in slot 1 by pushing each stored line value back into its block, then
    /// restores the selection references and move count and refreshes the labels.
    /// </summary>
    public void LoadPrevious()
    {
        previousLoading = true;

        for (int j = 0; j < previousBlockNum_1.Count; j++)
        {
            for (int i = 0; i < 4; i++)
            {
                // Characters 1-2, 3-4, 5-6 and 7-8 after the "x" hold directions 0-3; for
                // "x03120007", i = 1 reads Substring(3, 2) = "12".
                modeValue[gameMode].blockControlPool[previousBlockNum_1[j]].LinePush(i, int.Parse(previousBlockNumValue_1[j].Substring(i * 2 + 1, 2)));
            }
        }

        selectBlockPos = previousSelectBlockPos[1];
        selectBlockObject = previousSelectBlockObject[1];
        selectBlockControl = previousSelectBlockControl[1];
        lastPointInBlockControl = previousLastPointInBlockControl[1];
        lastMoveInBlockControl = previousLastMoveInBlockControl[1];
        currentMoveCount = previousMoveCount[1];

        moveCountLabel[0].text = "MOVE: " + currentMoveCount.ToString() + "/" + minMoveCount.ToString();

        for (int i = 1; i < moveCountLabel.Length; i++)
        {
            moveCountLabel[i].text = "MOVE: " + currentMoveCount.ToString();
        }

        previousLoading = false;

        // Re-snapshots so slot 0 matches the restored board and slot 1 holds the state that was
        // just undone.
        SavePrevious();
    }

    /// <summary>
    /// UnityEvent calls listeners in the order they were added, so LevelButtonClick runs its UI
    /// transition before LevelStart builds the level; both apply the same unlock test.
    /// </summary>
    public void StageButtonNumSet(int mode,Button button, int level)
    {
        button.onClick.AddListener(() => LevelButtonClick(mode,level));
        button.onClick.AddListener(() => LevelStart(mode,level));
    }

    /// <summary>
    /// A level is open when the saved highest cleared index for the mode is at least num - 1; with
    /// the default -1 only level 0 is open, and after clearing level 4, levels up to 5 open.
    /// </summary>
    public void LevelButtonClick(int mode, int num)
    {
        // The level-button box that moves out is chosen by gameMode, not by the mode argument.
        if (ObscuredPrefs.GetInt("CLEAR_LEVEL_" + mode.ToString(), -1) >= num - 1)
        {
            for (int i = 0; i < _uiManager.gameGauiObject.Length; i++)
            {
                _uiManager.gameGauiObject[i].SetActive(true);

                _uiManager.gameGaui[i].MoveIn();
            }

            _uiManager.levelButtonBoxGaui[gameMode].MoveOut();

            ClickSoundPlay();
        }
        else
        {
            ErrorSoundPlay();
            VibrationLight();
        }
    }

    public void ModeStart(int num)
    {
        gameMode = num;
    }

    /// <summary>
    /// Tints the glow and level gauge with the mode's theme color and moves the glow behind the
    /// first uncleared level's button, then scrolls to that level's page.
    /// </summary>
    public void BackGlowSet()
    {
        lastLevel = ObscuredPrefs.GetInt("CLEAR_LEVEL_" + gameMode.ToString(), -1);

        backGlowImage.color = themeColor[gameMode];
        levelGaugeBack.color = themeColor[gameMode] - alphaControl;
        _uiManager.levelGauge.color = themeColor[gameMode];

        // Levels run 0-149. When all are cleared, the glow stays on button 149; otherwise it goes
        // to lastLevel + 1, so a fresh mode (-1) points at button 0.
        if(lastLevel < 149)
        {
            backGlowRect.parent = _uiManager._modeValue[gameMode].levelButton[lastLevel + 1].transform;
        }
        else
        {
            backGlowRect.parent = _uiManager._modeValue[gameMode].levelButton[lastLevel].transform;
        }

        backGlowRect.SetAsFirstSibling();
        backGlowRect.localPosition = Vector3.zero;
        backGlowRect.localScale = Vector3.one;

        // Integer division gives 30 levels per page: lastLevel 65 scrolls to page 2, and -1 to
        // page 0.
        magneticScrollRect[gameMode].ScrollTo(lastLevel / 30);
    }

    /// <summary>
    /// Starts level num if it is unlocked for mode. The board, labels and prefs keys all use
    /// gameMode, which ModeStart sets, while the unlock test reads mode. A locked level does
    /// nothing here.
    /// </summary>
    public void LevelStart(int mode, int num)
    {
        if (ObscuredPrefs.GetInt("CLEAR_LEVEL_" + mode.ToString(), -1) >= num - 1)
        {
            levelSetting = true;
            Refresh();
            // The grid must be active and the move count reset before MakeLevelBlock fills it;
            // Refresh runs again afterwards to reset the newly placed blocks and re-snapshot them.
            BlockSizeSet(gameMode);

            _stageManager.MakeLevelBlock(gameMode, num);

            level = num;
            for (int i = 0; i < levelLabel.Length; i++)
            {
                levelLabel[i].text = (num+1).ToString();
            }

            // The mode label shows the side length, for example gameMode 2 gives "7x7".
            modeLabel.text = (gameMode + 5) + "x" + (gameMode+5);
            for (int i = 0; i < modeNameLabel.Length; i++)
            {
                modeNameLabel[i].text = modeName[gameMode];
            }

            Refresh();
            levelSetting = false;

            _uiManager.GridMaskOnOff(false);

            _uiManager.OpenWindowDelaySet(1);

            // The counter keeps rising, so the rate window opens only on the twentieth level
            // start.
            ObscuredPrefs.SetInt("LEVEL_START", ObscuredPrefs.GetInt("LEVEL_START", 0) + 1);

            if (ObscuredPrefs.GetInt("LEVEL_START", 0) == 20)
            {
                rateWindowGaui.gameObject.SetActive(true);
                rateWindowGaui.MoveIn();

                _uiManager.OpenWindowDelaySet(7);
            }

            // 99999 is the "no record yet" default, shown as "-".
            if (ObscuredPrefs.GetInt("BEST_MOVE_" + gameMode.ToString() + "_" + level.ToString(), 99999) == 99999)
            {
                bestMoveLabel.text = "BEST: " + "-";
            }
            else
            {
                bestMoveLabel.text = "BEST: " + ObscuredPrefs.GetInt("BEST_MOVE_" + gameMode.ToString() + "_" + level.ToString(), 99999);
            }

            // The tutorial animation shows only in mode 0 on levels 0-2 and receives the level
            // index.
            if (gameMode == 0)
            {
                if (level < 3)
                {
                    tutorialAnimator.gameObject.SetActive(true);
                    tutorialAnimator.SetInteger("Level", level);
                }
                else
                {
                    tutorialAnimator.gameObject.SetActive(false);
                }
            }
            else
            {
                tutorialAnimator.gameObject.SetActive(false);
            }

            _faceBookManager.LevelStart(mode, num);

            _adMobManager.Interstitial();
        }
    }

    public void Reset()
    {
        currentMoveCount = 0;
    }

    public Text bestMoveLabel;
    public Animator tutorialAnimator;
    public Image levelGaugeBack;

    /// <summary>
    /// Resets every block with block == 1, empties the gauge, points all three selection references
    /// at defaultBlockControl and zeroes the move count.
    /// </summary>
    public void Refresh()
    {
        refreshing = true;

        if (ObscuredPrefs.GetInt("BEST_MOVE_" + gameMode.ToString() + "_" + level.ToString(), 99999) == 99999)
        {
            bestMoveLabel.text = "BEST: " + "-";
        }
        else
        {
            bestMoveLabel.text = "BEST: " + ObscuredPrefs.GetInt("BEST_MOVE_" + gameMode.ToString() + "_" + level.ToString(), 99999);
        }

        // Only blocks with block == 1 are reset.
        for (int i = 0; i < modeValue[gameMode].blockControlPool.Count; i++)
        {
            if (modeValue[gameMode].blockControlPool[i].block == 1)
            {
                modeValue[gameMode].blockControlPool[i].Reset();
            }
        }

        _uiManager.levelGaugeTarget = 0;
        _uiManager.levelGauge.fillAmount = 0;

        selectBlockControl = defaultBlockControl;
        lastPointInBlockControl = defaultBlockControl;
        lastMoveInBlockControl = defaultBlockControl;

        Reset();

        moveCountLabel[0].text = "MOVE: " + currentMoveCount.ToString() + "/" + minMoveCount.ToString();

        for (int i = 1; i < moveCountLabel.Length; i++)
        {
            moveCountLabel[i].text = "MOVE: " + currentMoveCount.ToString();
        }

        refreshing = false;



        // Called twice so both history slots hold the reset board, and an immediate undo restores
        // the start position rather than an older level.
        SavePrevious();

        SavePrevious();
    }

    public bool refreshing;

    public float firstBlockCountTotal;
    public float currentBlockCountTotal;

    /// <summary>
    /// Totals the initial and remaining line counts of all blocks with block == 1. The gauge target
    /// is the fraction done, rounded to two decimals: 30 first and 7 left give 23/30 = 0.7667,
    /// which is stored as 0.77. The level counts as cleared once nothing remains.
    /// </summary>
    public void ClearCheck()
    {
        firstBlockCountTotal = 0;
        currentBlockCountTotal = 0;

        for (int i = 0; i < modeValue[gameMode].blockControlPool.Count; i++)
        {
            if (modeValue[gameMode].blockControlPool[i].block == 1)
            {
                firstBlockCountTotal += modeValue[gameMode].blockControlPool[i].firstBlockLineCount;
                currentBlockCountTotal += modeValue[gameMode].blockControlPool[i].blockLineCount;
            }
        }

        _uiManager.levelGaugeTarget = Mathf.Round(((firstBlockCountTotal - currentBlockCountTotal) / firstBlockCountTotal) * 100) * 0.01f;

        if (currentBlockCountTotal == 0)
        {
            clear = true;
            Clear();
        }
        else
        {
            clear = false;
        }
    }

    public GAui clearWindowGaui;
    public GameObject clearWindow;
    public GAui perfectWindowGaui;
    public GameObject perfectWindow;
    public GameObject getHintBox;

    public Image[] clearWindowImage;
    public Text[] clearWindowText;

    public GameObject[] nextLevelButton;

    public bool clear;

    WaitForSeconds clearDelay = new WaitForSeconds(0.5f);
    WaitForSeconds nextLevelDelay = new WaitForSeconds(0.6f);

    /// <summary>
    /// Colors the result window, raises the saved highest cleared level (never lowering it), keeps
    /// the lower best move count, lights the clear effect on blocks that have lines, and shows the
    /// perfect window when the move count equals the minimum.
    /// </summary>
    private void Clear()
    {
        tutorialAnimator.gameObject.SetActive(false);

        // The first image's alpha drops by 0.64; the rest use the full theme color.
        clearWindowImage[0].color = themeColor[gameMode] - alphaControl * 1.6f;

        for (int i = 1; i < clearWindowImage.Length; i++)
        {
            clearWindowImage[i].color = themeColor[gameMode];
        }

        for (int i = 0; i < clearWindowText.Length; i++)
        {
            clearWindowText[i].color = themeColor[gameMode];
        }

        if (ObscuredPrefs.GetInt("CLEAR_LEVEL_" + gameMode.ToString(), -1) < level)
        {
            ObscuredPrefs.SetInt("CLEAR_LEVEL_" + gameMode.ToString(), level);
            _uiManager._modeValue[gameMode].levelButtonImage[level].color = themeColor[gameMode];
        }

        if (ObscuredPrefs.GetInt("BEST_MOVE_" + gameMode.ToString() + "_" + level.ToString(), 99999) > currentMoveCount)
        {
            ObscuredPrefs.SetInt("BEST_MOVE_" + gameMode.ToString() + "_" + level.ToString(), currentMoveCount);
        }

        // Blocks with block == 1 light up, and so do blocks with block == 0 that have lineOn set.
        for (int i = 0; i < modeValue[gameMode].blockControlPool.Count; i++)
        {
            if (modeValue[gameMode].blockControlPool[i].block == 1)
            {
                modeValue[gameMode].blockControlPool[i].clearBlockEffect.SetActive(true);
            }
            else if (modeValue[gameMode].blockControlPool[i].block == 0 && modeValue[gameMode].blockControlPool[i].lineOn == true)
            {
                modeValue[gameMode].blockControlPool[i].clearBlockEffect.SetActive(true);
            }
        }

        // A perfect clear grants one hint only the first time its STAR key is set; later perfect
        // clears of the same level show the star but hide the hint box.
        if (minMoveCount == currentMoveCount)
        {
            perfectWindow.SetActive(true);
            perfectWindowGaui.MoveIn();

            if (!ObscuredPrefs.GetBool("STAR_" + gameMode.ToString() + "_" + level.ToString(), false))
            {
                ObscuredPrefs.SetBool("STAR_" + gameMode.ToString() + "_" + level.ToString(),true);
                getHintBox.SetActive(true);

                HintCountUp(1);
            }
            else
            {
                getHintBox.SetActive(false);
            }

            _uiManager._modeValue[gameMode].starImageObject[level].SetActive(true);
        }
        else
        {
            clearWindow.SetActive(true);
            clearWindowGaui.MoveIn();
        }

        // Level 149 is the last level, so the next-level buttons are hidden and the achievement
        // check runs for the mode instead.
        if (level == 149)
        {
            for (int i = 0; i < nextLevelButton.Length; i++)
            {
                nextLevelButton[i].SetActive(false);
            }

            _googlePlayManager.AchievementCheck(gameMode);
        }
        else
        {
            for (int i = 0; i < nextLevelButton.Length; i++)
            {
                nextLevelButton[i].SetActive(true);
            }

        }

        for (int i = 0; i < _uiManager.gameGaui.Length; i++)
        {
            _uiManager.gameGaui[i].MoveOut();
        }


        _uiManager.OpenWindowSet(-1);

        _uiManager.ProgressSet();

        StartCoroutine(ClearCoroutine());
    }

    /// <summary>
    /// Waits 0.5 s twice, plays the window sound, then waits 0.5 s more before opening window 5,
    /// for 1.5 s in total; the same WaitForSeconds instance is reused for each wait.
    /// </summary>
    IEnumerator ClearCoroutine()
    {
        yield return clearDelay;

        yield return clearDelay;

        ClearWindowSoundPlay();

        yield return clearDelay;

        _uiManager.OpenWindowSet(5);
    }

    private int hintCount;

    /// <summary>
    /// Spends one hint. The hint always counts as a move and re-snapshots the board, but it only
    /// reveals a block when at least one block in the latest snapshot is not yet an answer block.
    /// With no hints left, it opens the more-hints window instead.
    /// </summary>
    public void Hint()
    {
        if (hintCount > 0)
        {
            hintCount--;
            ObscuredPrefs.SetInt("HINT_COUNT", hintCount);
            hintCountLabel.text = hintCount.ToString();

            int answerBlockCount = 0;

            // Counts snapshot blocks already marked as answers. This check guarantees the random
            // retry loop below can find a block that is not.
            for (int j = 0; j < previousBlockNum_0.Count; j++)
            {
                if (modeValue[gameMode].blockControlPool[previousBlockNum_0[j]].answerBlock == true)
                {
                    answerBlockCount++;
                }
            }

            MoveCountUp();

            if (answerBlockCount != previousBlockNum_0.Count)
            {
                int num = Random.Range(0, previousBlockNum_0.Count);
                // Draws again until it picks a block whose answerBlock is false; this loop is
                // reached only when such a block exists.
                while (modeValue[gameMode].blockControlPool[previousBlockNum_0[num]].answerBlock == true)
                {
                    num = Random.Range(0, previousBlockNum_0.Count);
                }

                modeValue[gameMode].blockControlPool[previousBlockNum_0[num]].Hint();
            }

            SavePrevious();
        }
        else
        {
            ErrorSoundPlay();

            moreHintGaui.gameObject.SetActive(true);
            moreHintGaui.MoveIn();

            _uiManager.OpenWindowDelaySet(8);

            VibrationLight();
        }
    }

    public Text hintCountLabel;
    public GAui moreHintGaui;

    /// <summary>
    /// Adds num hints and saves the new total right away, so Start reloads it on the next launch.
    /// </summary>
    public void HintCountUp(int num)
    {
        hintCount += num;
        ObscuredPrefs.SetInt("HINT_COUNT", hintCount);
        hintCountLabel.text = hintCount.ToString();
    }

    /// <summary>
    /// level is increased before the coroutine runs, and LevelStart then reads the new value
    /// through its num argument.
    /// </summary>
    public void NextLevelStart()
    {
        _uiManager.OpenWindowSet(-1);
        level++;
        StartCoroutine(NextLevelStartCoroutine());
    }

    /// <summary>
    /// Shows the grid mask for 0.6 s, starts the level and brings the game UI in. The UI moves in
    /// even if LevelStart found the level locked.
    /// </summary>
    IEnumerator NextLevelStartCoroutine()
    {
        _uiManager.gridMask.SetActive(true);
        _uiManager.gridMaskGaui.MoveIn();

        yield return nextLevelDelay;

        LevelStart(gameMode,level);

        for (int i = 0; i < _uiManager.gameGaui.Length; i++)
        {
            _uiManager.gameGauiObject[i].SetActive(true);
            _uiManager.gameGaui[i].MoveIn();
        }
    }

    public bool noAds;
    public GameObject noAdsButton;
    public GameObject rateUsButton;

    /// <summary>
    /// Stores NO_ADS so Start shows the same button state on later launches, and removes the banner
    /// right away.
    /// </summary>
    public void NoAds()
    {
        ObscuredPrefs.SetBool("NO_ADS", true);

        noAds = true;
        noAdsButton.SetActive(false);
        rateUsButton.SetActive(true);

        _adMobManager.DestroyBanner();
    }

    public void VibrationLight()
    {
        MMVibrationManager.Haptic(HapticTypes.LightImpact);
    }
    public void VibrationLMedium()
    {
        MMVibrationManager.Haptic(HapticTypes.MediumImpact);
    }

    public AudioSource _audioSource;
    public AudioClip[] lineOnSound;
    public AudioClip lineCompleteSound;
    public AudioClip refreshSound;
    public AudioClip errorSound;
    public AudioClip clickSound;
    public AudioClip scrollSound;
    public AudioClip clearWindowSound;

    public AudioSource lineOnSoundSource;
    public AudioSource lineCompleteSoundSource;
    public AudioSource clearSoundSource;

    NativeAudioPointer nativeAudioPointer;
    NativeAudioController nativeAudioController;

    /// <summary>
    /// The native-audio sounds respect _audioSource.mute. Each call loads its clip again and
    /// replaces the stored pointer before playing it.
    /// </summary>
    public void ErrorSoundPlay()
    {

        if (!_audioSource.mute)
        {
            LoadAudio("Error.wav");
            nativeAudioController = nativeAudioPointer.Play();
        }
    }

    public void ClickSoundPlay()
    {
        if (!_audioSource.mute)
        {
            LoadAudio("Click.wav");
            nativeAudioController = nativeAudioPointer.Play();
        }

    }

    public void ScrollSoundPlay()
    {
        if (!_audioSource.mute)
        {
            LoadAudio("Scroll.wav");
            nativeAudioController = nativeAudioPointer.Play();
        }
    }

    public void ClearWindowSoundPlay()
    {
        _audioSource.PlayOneShot(clearWindowSound);
    }

    public void ClearSoundPlay()
    {
        clearSoundSource.Play();

    }

    /// <summary>
    /// Raises pitch by 0.1 per step from 0.2: num 3 plays at 0.5 and num 8 at 1.0.
    /// </summary>
    public void LineOnSoundPlay(int num)
    {
        lineOnSoundSource.pitch = 0.2f + num * 0.1f;
        lineOnSoundSource.Play();
    }

    public void LineCompleteSoundPlay()
    {
        lineCompleteSoundSource.Play();
    }

    public void RefreshSoundPlay()
    {
        if (!_audioSource.mute)
        {
            LoadAudio("Refresh.wav");
            nativeAudioController = nativeAudioPointer.Play();
        }
    }

    /// <summary>
    /// Overwrites nativeAudioPointer, so the sound methods always play whichever clip was loaded
    /// last.
    /// </summary>
    void LoadAudio(string name)
    {
        nativeAudioPointer = NativeAudio.Load(name);
    }
}
