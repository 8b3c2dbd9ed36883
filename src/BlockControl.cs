/*
 * Runs one cell of a grid puzzle in which numbered cells (block 1) stretch lines over empty cells
 * (block 0) in four directions, while any other block value marks a hard cell. AroundBlockCheck
 * fills per-direction neighbour arrays from a pool of cells by position offset. Pointer events
 * route through shared GameManager state (selectBlockControl, lastDir, lastPointInBlockControl,
 * lastMoveInBlockControl) into LinePush on the selected cell. LinePush checks the path and the
 * line total, sets the targets that FixedUpdate animates toward, and marks the covered cells as
 * owned. It also flags clearBlock and answerBlock once every line is used.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BlockControl : MonoBehaviour {

    /// <summary>
    /// Compared against the manager's selection and last-move fields as this cell's identity.
    /// </summary>
    public GameManager _gameManager;
    public BlockControl _blockControl;

    public SpriteRenderer _spriteRenderer;

    public Animator lineBoxAnimator;
    public List<BlockControl> childBlockControl = new List<BlockControl>();

    /// <summary>
    /// Solution line length per direction; LinePush compares against it and Hint replays it.
    /// </summary>
    public int[] answerCount = new int[4];

    /// <summary>
    /// Current line length per direction, counted in cells: index 0 is +x, 1 is -y, 2 is -x, 3 is
    /// +y.
    /// </summary>
    public int[] lineDirValue = new int[4];
    /// <summary>
    /// Tentative copy of lineDirValue, used to test a new total before committing it.
    /// </summary>
    int[] lineDirValueTest = new int[4];

    public RectTransform[] linePos;
    /// <summary>
    /// Anchored x position each line slides toward: one cell is 100 units.
    /// </summary>
    public int[] pushTargetDirValue = new int[4];
    public GameObject[] lineMask;

    /// <summary>
    /// Total line cells this block may place; blockLineCount is what remains of it.
    /// </summary>
    public int firstBlockLineCount;
    public int blockLineCount;
    public Text blockLineCountLabel;

    public Image blockImage;

    public Image[] lineImage;
    public Animator blockAnimator;

    public GameObject[] blockGlow;
    public GameObject clearBlockEffect;
    public SpriteRenderer clearBlockEffectSprite;

    /// <summary>
    /// On empty cells: set while some block's line covers the cell, with parentBlockControl and
    /// parentBlockDir naming that block and direction.
    /// </summary>
    public bool lineOn;

    public BlockControl parentBlockControl;
    public int parentBlockDir;

    public float speed;

    public int colorNum;
    Color blockColor;
    /// <summary>
    /// Colour subtraction with zero RGB lowers only alpha, so alpha 1 becomes 0.6 here and 0.4 with
    /// backAlphaControl.
    /// </summary>
    Color alphaControl = new Color(0, 0, 0, 0.4f);
    Color backAlphaControl = new Color(0, 0, 0, 0.6f);

    WaitForSeconds secondDelay = new WaitForSeconds(1f);

    public DirBlockControl[] dirBlockControl = new DirBlockControl[4];

    Vector3 horTouchZoneScale = new Vector3(1.1f, 1.6f, 1);
    Vector3 verTouchZoneScale = new Vector3(1.6f, 1.1f, 1);
    Vector3 blockTouchZoneScale = new Vector3(1.2f, 1.2f, 1);

    bool blockClick;
    WaitForSeconds clickCheckDelay = new WaitForSeconds(0.2f);

    public int blockNum;
    /// <summary>
    /// 0 is an empty cell, 1 a numbered block; BlockSet treats every other value as a hard cell.
    /// </summary>
    public int block;

    public GameObject lineBox;
    public RectTransform touchZoneRect;

    public bool linePushAble;
    public bool clearBlock;
    public bool answerBlock;

    /// <summary>
    /// Slides each line by speed per physics step toward its target, then shows a line's mask only
    /// while it is off x = 0. With speed 20 and a target of 200, the line arrives after 10 steps.
    /// </summary>
    void FixedUpdate() {
        for (int i = 0; i < pushTargetDirValue.Length; i++) {
            if (linePos[i].anchoredPosition.x < pushTargetDirValue[i]) {
                linePos[i].anchoredPosition += Vector2.right * speed;
            }
            else if (linePos[i].anchoredPosition.x > pushTargetDirValue[i]) {
                linePos[i].anchoredPosition += Vector2.left * speed;
            }
        }
        for (int i = 0; i < linePos.Length; i++) {
            if (linePos[i].anchoredPosition.x == 0) {
                lineMask[i].SetActive(false);
            } else {
                lineMask[i].SetActive(true);
            }
        }
    }

    /// <summary>
    /// Same mask refresh as FixedUpdate, repeated once per second for as long as the coroutine
    /// runs.
    /// </summary>
    IEnumerator SecondUpdate() {
        while (true) {
            for (int i = 0; i < linePos.Length; i++) {
                if (linePos[i].anchoredPosition.x == 0) {
                    lineMask[i].SetActive(false);
                }
                else {
                    lineMask[i].SetActive(true);
                }
            }
            yield return secondDelay;
        }
    }

    /// <summary>
    /// Each enable shows the line box only for numbered cells and restores the full line count.
    /// </summary>
    void OnEnable() {
        lineBox.SetActive(block == 1);
        blockLineCount = firstBlockLineCount;
        BlockLineCountSet();
    }

    /// <summary>
    /// num is the length of each direction array, and a neighbour at distance d lands at index d-1.
    /// For a cell at (2,0), a pool cell at (5,0) gives vec.x = -3 and goes to dirBlockControl[0],
    /// index 2. Offsets are compared exactly, so cells must sit on whole-unit grid positions. A
    /// distance above num is outside the array, and diagonal cells and the cell itself are skipped.
    /// </summary>
    public void AroundBlockCheck(int num, List<BlockControl> pool) {
        for (int i = 0; i < dirBlockControl.Length; i++) {
            dirBlockControl[i].arrayBlockControl = new BlockControl[num];
        }
        for (int i = 0; i < pool.Count; i++) {
            Vector2 vec = transform.position - pool[i].transform.position;
            if (vec == Vector2.zero) {
                continue;
            }
            if (vec.y == 0) {
                if (vec.x > 0) {
                    dirBlockControl[2].arrayBlockControl[Mathf.RoundToInt(vec.x) - 1] = pool[i];
                }
                else if (vec.x < 0) {
                    dirBlockControl[0].arrayBlockControl[-Mathf.RoundToInt(vec.x) - 1] = pool[i];
                }
            }
            else if (vec.x == 0) {
                if (vec.y > 0) {
                    dirBlockControl[1].arrayBlockControl[Mathf.RoundToInt(vec.y) - 1] = pool[i];
                }
                else if (vec.y < 0) {
                    dirBlockControl[3].arrayBlockControl[-Mathf.RoundToInt(vec.y) - 1] = pool[i];
                }
            }
        }
    }

    /// <summary>
    /// Sets colour, line box and touch zone by cell type. Empty and hard cells get a zero-size
    /// touch zone, so they take no input until a selection enlarges it.
    /// </summary>
    public void BlockSet() {
        clearBlock = false;
        if (block == 0) {
            lineBox.SetActive(false);
            _spriteRenderer.color = _gameManager.blockBackColor;
            touchZoneRect.localScale = Vector2.zero;
        }
        else if (block == 1) {
            lineBox.SetActive(true);
            blockLineCount = firstBlockLineCount;
            BlockLineCountSet();
            blockColor = _gameManager.themeColor[colorNum];
            blockImage.color = blockColor;
            for (int i = 0; i < lineImage.Length; i++) {
                lineImage[i].color = blockColor - alphaControl;
            }
            _spriteRenderer.color = _gameManager.blockBackColor;
            touchZoneRect.localScale = blockTouchZoneScale;
        }
        else {
            lineBox.SetActive(false);
            _spriteRenderer.color = _gameManager.hardBlockBackColor;
            touchZoneRect.localScale = Vector2.zero;
        }
    }

    /// <summary>
    /// Retracts all four lines through LinePush, which also releases the owned cells. It then marks
    /// this block as last pointed and last moved, so the next push on it does not count as a new
    /// move. Finally it restores neighbour touch zones: numbered cells get 1.2, empty cells lit by
    /// a line whose parent differs from this cell's parentBlockControl get 1, and all others get
    /// zero.
    /// </summary>
    public void Reset() {
        for (int i = 0; i < 4; i++) {
            LinePush(i, 0);
        }
        _gameManager.lastPointInBlockControl = _blockControl;
        _gameManager.lastMoveInBlockControl = _blockControl;
        for (int i = 0; i < dirBlockControl.Length; i++) {
            for (int j = 0; j < dirBlockControl[i].arrayBlockControl.Length; j++) {
                if (dirBlockControl[i].arrayBlockControl[j] != null) {
                    if (dirBlockControl[i].arrayBlockControl[j].block == 1) {
                        dirBlockControl[i].arrayBlockControl[j].touchZoneRect.localScale = blockTouchZoneScale;
                    }
                    else if (dirBlockControl[i].arrayBlockControl[j].block == 0 && dirBlockControl[i].arrayBlockControl[j].lineOn && dirBlockControl[i].arrayBlockControl[j].parentBlockControl != parentBlockControl) {
                        dirBlockControl[i].arrayBlockControl[j].touchZoneRect.localScale = Vector2.one;
                    }
                    else {
                        dirBlockControl[i].arrayBlockControl[j].touchZoneRect.localScale = Vector3.zero;
                    }
                }
            }
        }
        if (block == 1) {
            touchZoneRect.localScale = Vector3.one;
        }
        childBlockControl.Clear();
    }

    /// <summary>
    /// Acts only within 0.2 s of the last BlockSelect, so a quick tap retracts every line. The
    /// refreshing flag silences LinePush sounds and stops BlockRelease from saving during the
    /// reset.
    /// </summary>
    public void BlockClick() {
        if (blockClick) {
            _gameManager.refreshing = true;
            _gameManager.RefreshSoundPlay();
            Reset();
            _gameManager.refreshing = false;
            if (!_gameManager.previousLoading) {
                if (_gameManager.SaveAbleCheck()) {
                    _gameManager.SavePrevious();
                }
            }
        }
    }

    /// <summary>
    /// A numbered cell restarts the tap timer, becomes the selection and enlarges its neighbours'
    /// touch zones so a drag can reach them. An empty cell covered by a line selects that line's
    /// owner instead, resuming the drag from this cell.
    /// </summary>
    public void BlockSelect() {
        if (block == 1) {
            StopCoroutine("ClickCheckCoroutine");
            StartCoroutine("ClickCheckCoroutine");
            if (_gameManager.selectBlockControl != _blockControl) {
                _gameManager.selectBlockControl = _blockControl;
                _gameManager.selectBlockObject = gameObject;
                _gameManager.selectBlockPos = transform;
            }
            _gameManager.blockSelected = true;
            blockAnimator.SetBool("Select", true);
            for (int i = 0; i < dirBlockControl.Length; i++) {
                // Even indices (0 and 2) are the x-axis directions.
                if (i % 2 == 0) {
                    for (int j = 0; j < dirBlockControl[i].arrayBlockControl.Length; j++) {
                        if (dirBlockControl[i].arrayBlockControl[j] != null) {
                            dirBlockControl[i].arrayBlockControl[j].touchZoneRect.localScale = horTouchZoneScale;
                        }
                    }
                }
                else {
                    for (int j = 0; j < dirBlockControl[i].arrayBlockControl.Length; j++) {
                        if (dirBlockControl[i].arrayBlockControl[j] != null) {
                            dirBlockControl[i].arrayBlockControl[j].touchZoneRect.localScale = verTouchZoneScale;
                        }
                    }
                }
            }
        }
        else {
            if (lineOn) {
                _gameManager.lastDir = parentBlockDir;
                parentBlockControl.BlockSelect();
                PointerIn();
            }
        }
        // Overwrites whatever PointerIn stored, so the next pointer entry is handled even if it is
        // on this same cell.
        _gameManager.lastPointInBlockControl = _gameManager.defaultBlockControl;
    }

    /// <summary>
    /// Keeps blockClick true for 0.2 s after each select; BlockSelect restarts it on every press.
    /// </summary>
    IEnumerator ClickCheckCoroutine() {
        blockClick = true;
        yield return clickCheckDelay;
        blockClick = false;
    }

    /// <summary>
    /// Release on any cell ends the current selection: non-selected cells forward the call to the
    /// selected block. The selected block shrinks its neighbours' zones back to their rest sizes
    /// and saves the state unless a load or refresh is running.
    /// </summary>
    public void BlockRelease() {
        if (_gameManager.selectBlockControl == _blockControl) {
            _gameManager.blockSelected = false;
            blockAnimator.SetBool("Select", false);
            for (int i = 0; i < dirBlockControl.Length; i++) {
                for (int j = 0; j < dirBlockControl[i].arrayBlockControl.Length; j++) {
                    if (dirBlockControl[i].arrayBlockControl[j] != null) {
                        if (dirBlockControl[i].arrayBlockControl[j].block == 1) {
                            dirBlockControl[i].arrayBlockControl[j].touchZoneRect.localScale = blockTouchZoneScale;
                        }
                        else if (dirBlockControl[i].arrayBlockControl[j].block == 0 && dirBlockControl[i].arrayBlockControl[j].lineOn) {
                            dirBlockControl[i].arrayBlockControl[j].touchZoneRect.localScale = Vector2.one;
                        }
                        else {
                            dirBlockControl[i].arrayBlockControl[j].touchZoneRect.localScale = Vector3.zero;
                        }
                    }
                }
            }
            if (!_gameManager.previousLoading && _gameManager.SaveAbleCheck() && !_gameManager.refreshing) {
                _gameManager.SavePrevious();
            }
        }
        else if (_gameManager.selectBlockControl != null) {
            _gameManager.selectBlockControl.BlockRelease();
        }
    }

    /// <summary>
    /// Walks the first value cells in dir. The push is refused if any of them is not empty or is
    /// covered by another block's line. It expects at least value non-null entries in that
    /// direction.
    /// </summary>
    void linePushAbleCheck(int dir, int value) {
        linePushAble = true;
        for (int i = 0; i < value; i++) {
            if (dirBlockControl[dir].arrayBlockControl[i].block != 0) {
                linePushAble = false;
                break;
            }
            if (dirBlockControl[dir].arrayBlockControl[i].lineOn) {
                if (dirBlockControl[dir].arrayBlockControl[i].parentBlockControl != _blockControl) {
                    linePushAble = false;
                    break;
                }
            }
        }
    }

    public void BlockColorOn(Color color) {
        _spriteRenderer.color = color;
        clearBlockEffectSprite.color = color;
    }

    /// <summary>
    /// Runs only when the length changes. The new length is tried in lineDirValueTest, and a total
    /// above firstBlockLineCount undoes the trial. With a count of 3 and lines {2,0,0,0}, pushing
    /// dir 1 to 2 sums to 4 and is refused, while pushing it to 1 sums to 3 and is accepted,
    /// leaving 0.
    /// </summary>
    public void LinePush(int dir, int value) {
        if (lineDirValue[dir] != value) {
            linePushAbleCheck(dir, value);
            if (linePushAble) {
                lineDirValueTest[dir] = value;
                int lineTotal = 0;
                for (int i = 0; i < lineDirValue.Length; i++) {
                    lineTotal += lineDirValueTest[i];
                }
                if (lineTotal > firstBlockLineCount) {
                    lineDirValueTest[dir] = lineDirValue[dir];
                }
                else {
                    pushTargetDirValue[dir] = value * 100;
                    _gameManager.lastDir = dir;
                    lineDirValue[dir] = value;
                    lineTotal = 0;
                    for (int i = 0; i < lineDirValue.Length; i++) {
                        lineTotal += lineDirValue[i];
                    }
                    blockLineCount = firstBlockLineCount - lineTotal;
                    BlockLineCountSet();
                    // Consecutive pushes on the same block count as a single move.
                    if (_gameManager.lastMoveInBlockControl != _blockControl) {
                        _gameManager.MoveCountUp();
                        _gameManager.lastMoveInBlockControl = _blockControl;
                    }

                    // Releases every cell this block owned in dir before re-marking the first
                    // value cells. Released cells get themselves as parent, so they no longer
                    // match this block.
                    for (int i = 0; i < dirBlockControl[dir].arrayBlockControl.Length; i++) {
                        if (dirBlockControl[dir].arrayBlockControl[i] != null) {
                            if (dirBlockControl[dir].arrayBlockControl[i].parentBlockControl == _blockControl) {
                                dirBlockControl[dir].arrayBlockControl[i].LineOn(false, dirBlockControl[dir].arrayBlockControl[i], dir);
                            }
                        }
                    }
                    for (int i = 0; i < value; i++) {
                        dirBlockControl[dir].arrayBlockControl[i].LineOn(true, _blockControl, dir);
                    }

                    // The manager's ClearCheck runs before this block's clearBlock and answerBlock
                    // are updated for this push.
                    _gameManager.ClearCheck();
                    // All lines used: on the first time only, this plays the clear or
                    // line-complete sound, restarts the glow objects by toggling them, and tints
                    // the block and every owned cell. The owned cells are collected into
                    // childBlockControl so the tint can be undone later.
                    if (lineTotal == firstBlockLineCount) {
                        if (!clearBlock) {
                            clearBlock = true;
                            childBlockControl.Clear();
                            if (!_gameManager.refreshing) {
                                if (_gameManager.clear) {
                                    _gameManager.ClearSoundPlay();
                                }
                                else {
                                    _gameManager.LineCompleteSoundPlay();
                                }
                            }
                            for (int i = 0; i < blockGlow.Length; i++) {
                                blockGlow[i].SetActive(false);
                                blockGlow[i].SetActive(true);
                            }
                            BlockColorOn(blockColor - backAlphaControl);
                            blockLineCountLabel.color = blockColor*0.7f;
                            for (int i = 0; i < dirBlockControl.Length; i++) {
                                for (int j = 0; j < dirBlockControl[i].arrayBlockControl.Length; j++) {
                                    if (dirBlockControl[i].arrayBlockControl[j] != null) {
                                        if (dirBlockControl[i].arrayBlockControl[j].parentBlockControl == _blockControl) {
                                            dirBlockControl[i].arrayBlockControl[j].BlockColorOn(blockColor - backAlphaControl);
                                            childBlockControl.Add(dirBlockControl[i].arrayBlockControl[j]);
                                        }
                                    }
                                }
                            }
                        }
                        // True only when every direction length equals answerCount.
                        answerBlock = true;
                        for (int i = 0; i < answerCount.Length; i++) {
                            if (answerCount[i] != lineDirValue[i]) {
                                answerBlock = false;
                                break;
                            }
                        }
                    }
                    else {
                        // Below the full count, the tint is cleared from this block and the cells
                        // recorded at completion.
                        clearBlock = false;
                        answerBlock = false;
                        if (!_gameManager.refreshing) {
                            _gameManager.LineOnSoundPlay(lineTotal);
                        }
                        BlockColorOn(_gameManager.blockBackColor);
                        blockLineCountLabel.color = Color.white;
                        for (int i = 0; i < childBlockControl.Count; i++) {
                            childBlockControl[i].BlockColorOn(_gameManager.blockBackColor);
                        }
                        childBlockControl.Clear();
                    }
                }
            }
            // Runs whether or not the push was accepted; FixedUpdate hides the mask again once the
            // line rests at x = 0.
            lineMask[dir].SetActive(true);
        }
    }

    /// <summary>
    /// Clears this block and any other block whose line sits on a solution cell. It then pushes
    /// each answer length.
    /// </summary>
    public void Hint() {
        Reset();
        for (int i = 0; i < 4; i++) {
            for (int j = 0; j < answerCount[i]; j++) {
                if (dirBlockControl[i].arrayBlockControl[j].lineOn) {
                    dirBlockControl[i].arrayBlockControl[j].parentBlockControl.Reset();
                }
            }
        }
        for (int i = 0; i < 4; i++) {
            LinePush(i, answerCount[i]);
        }
    }

    /// <summary>
    /// Parent and direction are stored even when switching the line off.
    /// </summary>
    public void LineOn(bool onOff, BlockControl parent, int dir) {
        lineOn = onOff;
        parentBlockControl = parent;
        parentBlockDir = dir;
    }

    /// <summary>
    /// The label shows remaining cells. Lines stay faded until none remain, then take the full
    /// block colour.
    /// </summary>
    void BlockLineCountSet() {
        blockLineCountLabel.text = blockLineCount.ToString();
        if (blockLineCount != 0) {
            for (int i = 0; i < lineImage.Length; i++) {
                lineImage[i].color = blockColor - alphaControl;
            }
        }
        else {
            for (int i = 0; i < lineImage.Length; i++) {
                lineImage[i].color = blockColor;
            }
        }
    }

    /// <summary>
    /// vec runs from the selected block to this cell. A push happens only with a block selected and
    /// when this cell differs from the last one handled.
    /// </summary>
    public void PointerIn() {
        Vector2 vec  = transform.position - _gameManager.selectBlockPos.position;
        if (_gameManager.lastPointInBlockControl != _blockControl&& _gameManager.blockSelected) {
            // Pointer back on the selected block: retracts the line in the last direction entered.
            if (vec == Vector2.zero) {
                _gameManager.selectBlockControl.LinePush(_gameManager.lastDir, 0);
                _gameManager.lastPointInBlockControl = _blockControl;
            }
            else if (vec.y == 0) {
                if (vec.x > 0) {
                    _gameManager.selectBlockControl.LinePush(0, Mathf.RoundToInt(vec.x));
                    // When the block is already complete and this free empty cell is one step past
                    // the current line end, the push was refused for lack of count, so the block
                    // shakes. For example, with a line of 2 to the right, entering the empty cell
                    // 3 to the right triggers VibeBlock(0).
                    if (_gameManager.selectBlockControl.clearBlock && !lineOn && block == 0) {
                        if (_gameManager.selectBlockControl.lineDirValue[0] + 1 == (int)vec.x) {
                            VibeBlock(0);
                        }
                    }
                    _gameManager.lastPointInBlockControl = _blockControl;
                }
                else if (vec.x < 0) {
                    _gameManager.selectBlockControl.LinePush(2, -Mathf.RoundToInt(vec.x));
                    if (_gameManager.selectBlockControl.clearBlock && !lineOn && block == 0) {
                        if (_gameManager.selectBlockControl.lineDirValue[2] + 1 == -(int)vec.x) {
                            VibeBlock(0);
                        }
                    }
                    _gameManager.lastPointInBlockControl = _blockControl;
                }
            }
            else if (vec.x == 0) {
                if (vec.y > 0) {
                    _gameManager.selectBlockControl.LinePush(3, Mathf.RoundToInt(vec.y));
                    if (_gameManager.selectBlockControl.clearBlock && !lineOn && block == 0) {
                        if (_gameManager.selectBlockControl.lineDirValue[3] + 1 == (int)vec.y) {
                            VibeBlock(1);
                        }
                    }
                    _gameManager.lastPointInBlockControl = _blockControl;
                }
                else if (vec.y < 0) {
                    _gameManager.selectBlockControl.LinePush(1, -Mathf.RoundToInt(vec.y));
                    if (_gameManager.selectBlockControl.clearBlock && !lineOn && block == 0) {
                        if (_gameManager.selectBlockControl.lineDirValue[1] + 1 == -(int)vec.y) {
                            VibeBlock(1);
                        }
                    }
                    _gameManager.lastPointInBlockControl = _blockControl;
                }
            }
        }
        // Records the direction of this cell from the selected block even when no push happened;
        // the return-to-block case above relies on it. Diagonal offsets leave lastDir unchanged.
        if (vec.y == 0) {
            if (vec.x > 0) {
                _gameManager.lastDir = 0;
            }
            else if (vec.x < 0) {
                _gameManager.lastDir = 2;
            }
        }
        else if (vec.x == 0) {
            if (vec.y > 0) {
                _gameManager.lastDir = 3;
            }
            else if (vec.y < 0) {
                _gameManager.lastDir = 1;
            }
        }
    }

    /// <summary>
    /// num 0 plays the horizontal shake and any other value the vertical one. Vibration happens
    /// only when the UI manager's viveOn is 1.
    /// </summary>
    void VibeBlock(int num) {
        if (num == 0) {
            _gameManager.selectBlockControl.lineBoxAnimator.SetTrigger("Hor");
        }
        else {
            _gameManager.selectBlockControl.lineBoxAnimator.SetTrigger("Ver");
        }
        _gameManager.ErrorSoundPlay();
        if (_gameManager._uiManager.viveOn == 1) {
            _gameManager.VibrationLight();
        }
    }

    /// <summary>
    /// Serializable so the per-direction neighbour arrays appear in the inspector; index d-1 holds
    /// the cell d steps away.
    /// </summary>
    [System.Serializable]
    public class DirBlockControl {
        public BlockControl[] arrayBlockControl;
    }
}
