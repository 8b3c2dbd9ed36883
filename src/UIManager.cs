/*
 * Runs the main menu and in-game window UI. At startup it fits camera size and layout to the
 * screen's aspect ratio, loads the sound and vibration options, and colors each mode's level
 * buttons from saved clear and star data. ProgressSet then reads that button state back to fill
 * per-mode progress bars and report stars. The Escape (back) key is routed through the openWindow
 * code to the click handler of the open window, and OpenWindowDelaySet blanks that code for one
 * second while a window opens. FixedUpdate eases the level gauge toward its target, and a
 * coroutine randomly toggles the title line animators each second.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using MagneticScrollView;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using MoreMountains.NiceVibrations;

public class UIManager : MonoBehaviour
{
    /// <summary>
    /// LevelButtonSet walks the levelLineBox rows, five buttons per row, so the 150-long arrays are
    /// indexed by level number row * 5 + column. Thirty rows fill them exactly.
    /// </summary>
    [System.Serializable]
    public class ModeValue
    {
        public MagneticScrollRect levelBoxScrollView;
        public GameObject[] levelBoxObject;

        public Transform[] levelLineBox = new Transform[30];
        public Image[] levelButtonImage = new Image[150];
        public GameObject[] starImageObject = new GameObject[150];
        public Text[] levelButtonLabel = new Text[150];
        public Button[] levelButton = new Button[150];
    }

    /// <summary>
    /// One entry per game mode, indexed by _gameManager.gameMode. The same index picks the mode's
    /// theme color, level box and progress bars.
    /// </summary>
    public ModeValue[] _modeValue = new ModeValue[8];

    public GameManager _gameManager;
    public RectTransform levelBox;
    public RectTransform textBox;
    public HorizontalLayoutGroup textBoxLayOutGroup;

    public float[] test;
    public float defaultCamerSize;

    /// <summary>
    /// Subtracted from a theme color to dim a level that is not yet cleared. Alpha drops by 0.4,
    /// and the zero RGB channels leave the color itself unchanged.
    /// </summary>
    public Color alphaControl = new Color(0.0f, 0.0f, 0.0f, 0.4f);

    public GAui startMask;
    public GAui[] startGaui;
    public GameObject[] gameGauiObject;
    public GAui[] gameGaui;
    public GameObject[] levelButtonBoxGauiObject;
    public GAui[] levelButtonBoxGaui;
    public GameObject[] black;

    //link
    public GameObject[] googleObject;
    public GameObject[] appleObject;

    //ProgressImage
    public GameObject levelButtonPrefab;
    public Image[] starProgressImage;
    public Image[] clearProgressImage;
    public Text[] starProgressText;
    public Text[] clearProgressText;
    /// <summary>
    /// Per-mode counts reused by ProgressSet. They are floats so that dividing by 150 gives a
    /// fraction rather than integer zero.
    /// </summary>
    public float starCount;
    public float clearCount;
    private int totalStarCount;

    //Grid mask
    public GAui gridMaskGaui;
    public GameObject gridMask;

    //window Button
    public GAui quitWindow;

    public Button pauseButton;
    public Button pauseWindowBackButton;
    public Button quitWindowBackButton;
    public Button[] levelBoxBackButton;
    public Button clearWindowBackButton;
    public Button perfectWindowBackButton;
    public Button optionWindowBackButton;
    public Button rateWindowBackButton;
    public Button moreHintBackButton;


    //back button delay control
    public int openWindow = -1;
    /// <summary>
    /// Cached one-second wait, reused by every delayed set instead of allocating a new one.
    /// </summary>
    private WaitForSeconds openWindowSetDelay = new WaitForSeconds(1.0f);
    /// <summary>
    /// Window code that OpenWindowDelaySetCoroutine applies when its wait ends.
    /// </summary>
    private int delayOpenWindow;


    public GameObject touchMask;

    //title count
    public Image levelGauge;
    /// <summary>
    /// Fill amount that FixedUpdate steps levelGauge toward.
    /// </summary>
    public float levelGaugeTarget;
    private WaitForSeconds secondUpdateDelay = new WaitForSeconds(1.0f);
    public Animator[] titleLineAnimator;



    //option
    private int soundOn;
    public GameObject[] soundOnObject;
    public GameObject[] soundOffObject;

    public int viveOn;
    public GameObject[] viveOnObject;
    public GameObject[] viveOffObject;


    //version
    private string iosVersion;


    // Use this for initialization
    void Start()
    {
        //UI
        startMask.gameObject.SetActive(true);

        //ipad view
        float width = Screen.width;
        float height = Screen.height;

        // Screens taller than 16:9 (ratio above 1.7778) grow the orthographic size in proportion.
        // 16:9 itself gives 1.7778 * 90 / 32 = 5, matching the else branch, and 1080x2340 gives
        // 2.1667 * 90 / 32 = 6.09.
        if (height / width > 1.7778f)
        {
            defaultCamerSize = (height / width) * 90 / 32f;
            _gameManager._camera.orthographicSize = defaultCamerSize;

            // Padding shrinks as the screen gets taller, from 10 at 16:9 (16 * 16 / 9 = 28.44). For
            // 1080x2340: 34.67 - 28.44 = 6.22, truncated to 6, so padding is 10 - 6 = 4.
            textBoxLayOutGroup.padding.left = 10 - (int)(height * 16 / width - 28.4444f);
            textBoxLayOutGroup.padding.right = 10 - (int)(height * 16 / width - 28.4444f);
        }
        else
        {
            defaultCamerSize = 5;
            // Wider screens get more padding. 1080x1920 gives (int)56.25 * 10 - 550 = 10, matching
            // the tall branch at 16:9, while 3:4 gives 75 * 10 - 550 = 200.
            textBoxLayOutGroup.padding.left = (int)(width / height * 100) * 10 - 550;
            textBoxLayOutGroup.padding.right = textBoxLayOutGroup.padding.left;
        }

        // Each unit of camera size above 5 moves the level box down 40 and the text box down 80.
        // At size 6.09 they sit near 716 and 543.
        levelBox.anchoredPosition = Vector2.up * (((defaultCamerSize - 5) * -40) + 760);
        textBox.anchoredPosition = Vector2.up * (((defaultCamerSize - 5) * -80) + 630);

        gridMaskGaui.MoveIn();





        //option
        OptionSet();

        //Button Set
        LevelButtonSet();

        // The store links are fixed to the Google set: every Google object is shown and every
        // Apple object is hidden.
        for (int i = 0; i < googleObject.Length; i++)
        {
            googleObject[i].SetActive(true);
        }
        for (int i = 0; i < appleObject.Length; i++)
        {
            appleObject[i].SetActive(false);
        }

        //title update
        StartCoroutine(SecondUpdate());
    }

    /// <summary>
    /// Colors and stars every level button of every mode from saved progress. A level shows in full
    /// theme color when CLEAR_LEVEL_&lt;mode&gt; is at least its index: a stored 7 makes levels 0
    /// to 7 full and 8 onward dimmed, and the default -1 dims them all. Each button is also handed
    /// to StageButtonNumSet with its level number. ProgressSet reads these colors and stars back,
    /// so its numbers are right only after this has run.
    /// </summary>
    public void LevelButtonSet()
    {
        for (int i = 0; i < _modeValue.Length; i++)
        {
            for (int j = 0; j < _modeValue[i].levelLineBox.Length; j++)
            {
                for (int k = 0; k < 5; k++)
                {
                    if (ObscuredPrefs.GetInt("CLEAR_LEVEL_" + i.ToString(), -1) >= (j * 5) + k)
                    {
                        _modeValue[i].levelButtonImage[(j * 5) + k].color = _gameManager.themeColor[i];
                    }
                    else
                    {
                        _modeValue[i].levelButtonImage[(j * 5) + k].color = _gameManager.themeColor[i] - alphaControl;
                    }

                    // A star shows for each level whose STAR_<mode>_<level> flag is saved true. A
                    // missing key counts as no star.
                    if (ObscuredPrefs.GetBool("STAR_" + i.ToString() + "_" + ((j * 5) + k).ToString(), false))
                    {
                        _modeValue[i].starImageObject[(j * 5) + k].SetActive(true);
                    }
                    else
                    {
                        _modeValue[i].starImageObject[(j * 5) + k].SetActive(false);
                    }


                    _gameManager.StageButtonNumSet(i, _modeValue[i].levelButton[(j * 5) + k], (j * 5) + k);
                }
            }
        }
    }


    /// <summary>
    /// Derives progress from button state rather than saved data. A star counts when its object is
    /// active, and a clear counts when the button's alpha is exactly 1. Bars and percentages come
    /// from count / 150, truncated, so 75 stars gives a fill of 0.5 and 50%.
    /// </summary>
    public void ProgressSet()
    {
        totalStarCount = 0;

        for (int i = 0; i < _modeValue.Length; i++)
        {
            // Reset for each mode so every mode's bars use only its own counts, while
            // totalStarCount sums across all modes.
            starCount = 0;
            clearCount = 0;

            for (int j = 0; j < 150; j++)
            {
                if (_modeValue[i].starImageObject[j].activeSelf)
                {
                    starCount++;
                    totalStarCount++;
                }
                if (_modeValue[i].levelButtonImage[j].color.a == 1)
                {
                    clearCount++;
                }
            }

            starProgressImage[i].fillAmount = starCount / 150;
            clearProgressImage[i].fillAmount = clearCount / 150;

            starProgressText[i].text = ((int)((starCount / 150) * 100)).ToString() + "%";
            clearProgressText[i].text = ((int)((clearCount / 150) * 100)).ToString() + "%";

            // Keeps the 100% label for a fraction of exactly 1.
            if (((starProgressText[i].text == "100%") && (starCount / 150 != 1)))
            {
                starProgressText[i].text = "99%";
            }
            if (((clearProgressText[i].text == "100%") && (clearCount / 150 != 1)))
            {
                clearProgressText[i].text = "99%";
            }

            // A mode with all 150 stars triggers the achievement check numbered mode index + 8.
            // The star total across all modes is reported once, after the loop.
            if (starCount == 150)
            {
                _gameManager._googlePlayManager.AchievementCheck(i + 8);
            }
        }
        _gameManager._googlePlayManager.BestStarReport(totalStarCount);
    }

    /// <summary>
    /// Keeps only the selected level box and its two neighbours active, wrapping at both ends. With
    /// 5 boxes, selecting 0 keeps 4, 0 and 1, and selecting 4 keeps 3, 4 and 0.
    /// </summary>
    public void SelectLevelBoxOnOff()
    {
        if (_modeValue[_gameManager.gameMode].levelBoxScrollView.CurrentSelectedIndex == 0)
        {
            targetLevelBox[0] = _modeValue[_gameManager.gameMode].levelBoxObject.Length - 1;
            targetLevelBox[1] = 0;
            targetLevelBox[2] = 1;
        }
        else if (_modeValue[_gameManager.gameMode].levelBoxScrollView.CurrentSelectedIndex == (_modeValue[_gameManager.gameMode].levelBoxObject.Length - 1))
        {
            targetLevelBox[0] = _modeValue[_gameManager.gameMode].levelBoxObject.Length - 2;
            targetLevelBox[1] = _modeValue[_gameManager.gameMode].levelBoxObject.Length - 1;
            targetLevelBox[2] = 0;
        }
        else
        {
            targetLevelBox[0] = _modeValue[_gameManager.gameMode].levelBoxScrollView.CurrentSelectedIndex - 1;
            targetLevelBox[1] = _modeValue[_gameManager.gameMode].levelBoxScrollView.CurrentSelectedIndex;
            targetLevelBox[2] = _modeValue[_gameManager.gameMode].levelBoxScrollView.CurrentSelectedIndex + 1;
        }

        for (int i = 0; i < _modeValue[_gameManager.gameMode].levelBoxObject.Length; i++)
        {
            // Each non-matching target sets the box inactive, and a match sets it active and
            // breaks, so a box ends active exactly when any target equals its index.
            for (int j = 0; j < targetLevelBox.Length; j++)
            {
                if (i == targetLevelBox[j])
                {
                    _modeValue[_gameManager.gameMode].levelBoxObject[i].SetActive(true);
                    break;
                }
                else
                {
                    _modeValue[_gameManager.gameMode].levelBoxObject[i].SetActive(false);
                }
            }
        }
    }

    //Window
    public void GridMaskOnOff(bool onOff)
    {
        // The object is activated before MoveIn is called. Closing calls only MoveOut and does not
        // deactivate the object here.
        if (onOff)
        {
            gridMask.SetActive(true);
            gridMaskGaui.MoveIn();
        }
        else
        {
            gridMaskGaui.MoveOut();
        }
    }
    public void LevelBoxOnOff(bool onOff)
    {
        if (onOff)
        {
            // Opens and closes the level box of the current gameMode only.
            levelButtonBoxGauiObject[_gameManager.gameMode].SetActive(true);
            levelButtonBoxGaui[_gameManager.gameMode].MoveIn();
        }
        else
        {
            levelButtonBoxGaui[_gameManager.gameMode].MoveOut();
        }
    }

    void Update()
    {
        // Unity reports the Android back button as Escape, so the device back button goes through
        // the same routing.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            BackButtonClick();
        }
    }


    /// <summary>
    /// Indices of the level boxes SelectLevelBoxOnOff leaves active: previous, selected and next.
    /// </summary>
    private int[] targetLevelBox = new int[3];


    /// <summary>
    /// Routes the back key by openWindow. Code 0 opens the quit window, and codes 1 to 8 invoke the
    /// onClick of the matching on-screen button, so the back key runs the same listeners as a tap.
    /// Any other value, including -1 during an opening delay, does nothing.
    /// </summary>
    public void BackButtonClick()
    {

        if (openWindow == 0)
        {
            // The quit window becomes the back target only after the one-second delay, so back
            // presses during that second do nothing.
            OpenWindowDelaySet(3);

            quitWindow.gameObject.SetActive(true);
            quitWindow.MoveIn();
            _gameManager.ClickSoundPlay();

            foreach (GAui gaui in startGaui)
            {
                gaui.MoveOut();
            }
        }
        else if (openWindow == 1)
        {
            pauseButton.onClick.Invoke();
        }
        else if (openWindow == 2)
        {
            pauseWindowBackButton.onClick.Invoke();
        }
        else if (openWindow == 3)
        {
            quitWindowBackButton.onClick.Invoke();
        }
        else if (openWindow == 4)
        {
            levelBoxBackButton[_gameManager.gameMode].onClick.Invoke();
        }
        else if (openWindow == 5)
        {
            // Code 5 covers both result windows, which are told apart by whether the move count
            // equals the minimum.
            if(_gameManager.minMoveCount == _gameManager.currentMoveCount)
            {
                perfectWindowBackButton.onClick.Invoke();
            }
            else
            {
                clearWindowBackButton.onClick.Invoke();
            }
        }
        else if (openWindow == 6)
        {
            optionWindowBackButton.onClick.Invoke();
        }
        else if (openWindow == 7)
        {
            rateWindowBackButton.onClick.Invoke();
        }
        else if (openWindow == 8)
        {
            moreHintBackButton.onClick.Invoke();
        }
    }

    /// <summary>
    /// Sets the back target at once and cancels any pending delayed set, which would otherwise
    /// overwrite this value when its wait ends.
    /// </summary>
    public void OpenWindowSet(int num)
    {
        StopCoroutine("OpenWindowDelaySetCoroutine");
        openWindow = num;
    }
    /// <summary>
    /// Stopping before restarting means only the latest delayed value lands. StopCoroutine with a
    /// string stops only coroutines started by name, which is why both calls use the same string.
    /// </summary>
    public void OpenWindowDelaySet(int num)
    {
        StopCoroutine("OpenWindowDelaySetCoroutine");
        delayOpenWindow = num;
        StartCoroutine("OpenWindowDelaySetCoroutine");
    }
    /// <summary>
    /// Runs TouchMaskOn, then blocks back input with -1 for one second before applying the delayed
    /// code.
    /// </summary>
    IEnumerator OpenWindowDelaySetCoroutine()
    {
        TouchMaskOn();
        openWindow = -1;
        yield return openWindowSetDelay;
        openWindow = delayOpenWindow;
    }

    /// <summary>
    /// Deactivating first makes the mask go through disable and enable even when it is already
    /// active.
    /// </summary>
    public void TouchMaskOn()
    {
        touchMask.SetActive(false);
        touchMask.SetActive(true);
    }


    void FixedUpdate()
    {
        // Steps the gauge by 0.02 per fixed step and snaps once it is within 0.04, twice the step,
        // so it cannot bounce around the target. For example, 0.5 heading to 0.61 goes 0.52, 0.54,
        // 0.56, 0.58, then snaps to 0.61.
        if (levelGauge.fillAmount != levelGaugeTarget)
        {
            if (Mathf.Abs(levelGauge.fillAmount - levelGaugeTarget) < 0.04f)
            {
                levelGauge.fillAmount = levelGaugeTarget;
            }
            else
            {

                if (levelGauge.fillAmount > levelGaugeTarget)
                {
                    levelGauge.fillAmount -= 0.02f;
                }
                else if (levelGauge.fillAmount < levelGaugeTarget)
                {
                    levelGauge.fillAmount += 0.02f;
                }
            }
        }
    }


    /// <summary>
    /// Loops for as long as the coroutine runs. Each second, every title line animator gets its On
    /// flag from a coin flip, since Random.Range with int bounds 0 and 2 returns 0 or 1.
    /// </summary>
    IEnumerator SecondUpdate()
    {
        while (true)
        {
            for(int i = 0; i < titleLineAnimator.Length; i++)
            {
                if (Random.Range(0,2) == 0)
                {
                    titleLineAnimator[i].SetBool("On", true);
                }
                else
                {
                    titleLineAnimator[i].SetBool("On", false);
                }
            }

            yield return secondUpdateDelay;
        }
    }


    //Option
    void OptionSet()
    {
        // Both options default to on (1) when nothing is saved. Sound swaps its on and off objects
        // and mutes the game's audio source when off. Vibration only swaps its on and off objects
        // here.
        soundOn = ObscuredPrefs.GetInt("SOUND_ON", 1);
        if (soundOn == 1)
        {
            for (int i = 0; i < soundOnObject.Length; i++)
            {
                soundOnObject[i].SetActive(true);
            }
            for (int i = 0; i < soundOffObject.Length; i++)
            {
                soundOffObject[i].SetActive(false);
            }
            _gameManager._audioSource.mute = false;
        }
        else
        {
            for (int i = 0; i < soundOnObject.Length; i++)
            {
                soundOnObject[i].SetActive(false);
            }
            for (int i = 0; i < soundOffObject.Length; i++)
            {
                soundOffObject[i].SetActive(true);
            }
            _gameManager._audioSource.mute = true;
        }

        //vive
        viveOn = ObscuredPrefs.GetInt("VIVE_ON", 1);
        if (viveOn == 1)
        {
            for (int i = 0; i < viveOnObject.Length; i++)
            {
                viveOnObject[i].SetActive(true);
            }
            for (int i = 0; i < viveOffObject.Length; i++)
            {
                viveOffObject[i].SetActive(false);
            }
        }
        else
        {
            for (int i = 0; i < viveOnObject.Length; i++)
            {
                viveOnObject[i].SetActive(false);
            }
            for (int i = 0; i < viveOffObject.Length; i++)
            {
                viveOffObject[i].SetActive(true);
            }
        }
    }

    /// <summary>
    /// Flips the saved flag and reapplies all options. The click sound plays only when sound is
    /// turned back on, after OptionSet has unmuted the audio source.
    /// </summary>
    public void SoundOnOff()
    {
        if (ObscuredPrefs.GetInt("SOUND_ON", 1) == 1)
        {
            ObscuredPrefs.SetInt("SOUND_ON", 0);
            OptionSet();
        }
        else
        {
            ObscuredPrefs.SetInt("SOUND_ON", 1);
            OptionSet();

            _gameManager.ClickSoundPlay();
        }
    }

    /// <summary>
    /// A selection haptic plays only when vibration is being turned on.
    /// </summary>
    public void ViveOnOff()
    {
        if (ObscuredPrefs.GetInt("VIVE_ON", 1) == 1)
        {
            ObscuredPrefs.SetInt("VIVE_ON", 0);
            OptionSet();
        }
        else
        {
            ObscuredPrefs.SetInt("VIVE_ON", 1);
            MMVibrationManager.Haptic(HapticTypes.Selection);
            OptionSet();
        }
    }


    //URL
    public void ReviewURLOpen()
    {
        // Opens the game's store page through Application.OpenURL.
        Application.OpenURL("https://play.google.com/store/apps/details?id=com.rallelin.crossudoku");
    }
}
