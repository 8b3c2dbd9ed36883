// The game's scene, as a scene file would hold it: the objects that the scripts use, and the buttons
// wired to them. The start and the tests build it; no rule of the game lives here.
using System;
using System.Collections.Generic;
using MagneticScrollView;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.Purchasing;
using UnityEngine.UI;

/// <summary>
/// Holds only the two managers that Player and the tests read; everything else is reached through
/// their fields.
/// </summary>
public class Scene
{
    public GameManager gameManager;
    public UIManager uiManager;

    /// <summary>
    /// Indexed by board size minus 5: 5x5 is Beginner, 12x12 Legend.
    /// </summary>
    static readonly string[] modeNames = { "Beginner", "Easy", "Normal", "Hard", "Expert", "Master", "Genius", "Legend" };

    /// <summary>
    /// With a null parent the object stays at the root; otherwise it is parented right after
    /// creation.
    /// </summary>
    static GameObject Make(string name, Transform parent, params Type[] types)
    {
        var go = new GameObject(name, types);
        if (parent != null)
        {
            go.transform.SetParent(parent);
        }
        return go;
    }

    /// <summary>
    /// Makes an object with just T and returns that component.
    /// </summary>
    static T Add<T>(string name, Transform parent) where T : Component
    {
        return Make(name, parent, typeof(T)).GetComponent<T>();
    }

    /// <summary>
    /// Every window starts inactive at the root; the buttons below show and hide it through MoveIn
    /// and MoveOut.
    /// </summary>
    static GAui Window(string name)
    {
        GAui gaui = Add<GAui>(name, null);
        gaui.gameObject.SetActive(false);
        return gaui;
    }

    /// <summary>
    /// Listeners are added in argument order, which is the order onClick calls them in: the 7x7
    /// button runs ModeStart(2), BackGlowSet, start.MoveOut, LevelBoxOnOff(true) and
    /// OpenWindowDelaySet(4) in turn.
    /// </summary>
    static Button Button(string name, Transform parent, params UnityAction[] calls)
    {
        Button button = Make(name, parent, typeof(Image), typeof(Button)).GetComponent<Button>();
        foreach (UnityAction call in calls)
        {
            button.onClick.AddListener(call);
        }
        return button;
    }

    /// <summary>
    /// The clip is an AudioClip with only its name set.
    /// </summary>
    static AudioSource Sound(string name, string clip)
    {
        AudioSource source = Add<AudioSource>(name, null);
        source.clip = new AudioClip { name = clip };
        return source;
    }

    public static Scene Build()
    {
        // Engine.Reset comes first and Engine.EndLoad last, with loading set between them; every
        // field below is wired inside that window.
        Engine.Reset();
        Engine.loading = true;

        var scene = new Scene();
        // All the managers share one object, so each is fetched from it by GetComponent.
        GameObject managers = Make("managers", null, typeof(GameManager), typeof(StageManager), typeof(GooglePlayManager),
            typeof(FaceBookManager), typeof(AdMobManager), typeof(GameCenterControl), typeof(HapticFeedback));
        GameManager gm = scene.gameManager = managers.GetComponent<GameManager>();
        UIManager ui = scene.uiManager = Add<UIManager>("ui", null);

        // GameManager and UIManager refer to each other, and GameManager also holds itself in
        // _gameManager.
        gm._gameManager = gm;
        gm._uiManager = ui;
        ui._gameManager = gm;
        gm._stageManager = managers.GetComponent<StageManager>();
        gm._stageManager._gameManager = gm;
        gm._googlePlayManager = managers.GetComponent<GooglePlayManager>();
        // Sixteen ids fill achievementId, which holds exactly 16.
        for (int i = 0; i < 16; i++)
        {
            gm._googlePlayManager.achievementId[i] = "achievement_" + i;
        }
        gm._googlePlayManager.bestStarLeaderboardId = "leaderboard_best_star";
        gm._faceBookManager = managers.GetComponent<FaceBookManager>();
        gm._adMobManager = managers.GetComponent<AdMobManager>();
        gm._adMobManager._gameManager = gm;
        gm._adMobManager.bannerId = "banner";
        gm._adMobManager.interstitialId = "interstitial";
        gm._gameCenterControl = managers.GetComponent<GameCenterControl>();
        gm._hapticFeedback = managers.GetComponent<HapticFeedback>();
        gm._camera = Add<Camera>("camera", null);

        // Theme colours run from (0.2, 0.8, 0.5) for 5x5 to (0.9, 0.45, 0.5) for 12x12.
        gm.themeColor = new Color[8];
        for (int i = 0; i < 8; i++)
        {
            gm.themeColor[i] = new Color(0.2f + i * 0.1f, 0.8f - i * 0.05f, 0.5f);
        }
        gm.blockBackColor = new Color(0.15f, 0.15f, 0.2f);
        gm.hardBlockBackColor = new Color(0.05f, 0.05f, 0.05f);
        gm.modeName = modeNames;

        // The clear window sound is the clip of the shared _audioSource, not a separate source.
        gm._audioSource = Sound("audio", "ClearWindow");
        gm.clearWindowSound = gm._audioSource.clip;
        gm.lineOnSoundSource = Sound("line on sound", "LineOn");
        gm.lineCompleteSoundSource = Sound("line complete sound", "LineComplete");
        gm.clearSoundSource = Sound("clear sound", "Clear");

        gm.blockPrefab = BlockPrefab();
        // defaultBlockControl is a copy made with Instantiate, wired back to gm, and its transform
        // becomes selectBlockPos.
        gm.defaultBlockControl = UnityEngine.Object.Instantiate(gm.blockPrefab).GetComponent<BlockControl>();
        gm.defaultBlockControl._gameManager = gm;
        gm.selectBlockPos = gm.defaultBlockControl.transform;

        Transform boards = Make("boards", null).transform;
        // Eight board containers under boards, named by size; Player.Board takes the first one
        // whose blockBox is active as the board on screen.
        for (int i = 0; i < 8; i++)
        {
            gm.modeValue[i] = new GameManager.ModeValue { blockBox = Make("board " + (i + 5) + "x" + (i + 5), boards).transform };
        }

        // The start mask and the start menu.
        ui.startMask = Window("start mask");
        GAui start = Window("start menu");
        ui.startGaui = new GAui[] { start };
        // Two animators, both named title line.
        ui.titleLineAnimator = new Animator[] { Add<Animator>("title line", start.transform), Add<Animator>("title line", start.transform) };
        ui.levelBox = (RectTransform)Make("level box", start.transform, typeof(RectTransform)).transform;
        ui.textBox = (RectTransform)Make("text box", start.transform, typeof(RectTransform), typeof(HorizontalLayoutGroup)).transform;
        ui.textBoxLayOutGroup = ui.textBox.GetComponent<HorizontalLayoutGroup>();
        ui.starProgressImage = new Image[8];
        ui.clearProgressImage = new Image[8];
        ui.starProgressText = new Text[8];
        ui.clearProgressText = new Text[8];
        ui.levelButtonBoxGauiObject = new GameObject[8];
        ui.levelButtonBoxGaui = new GAui[8];
        ui.levelBoxBackButton = new Button[8];
        gm.magneticScrollRect = new MagneticScrollRect[8];
        for (int i = 0; i < 8; i++)
        {
            // mode copies i because a C# for loop shares one variable across its iterations;
            // capturing i itself would give every size button ModeStart(8).
            int mode = i;
            string size = (i + 5) + "x" + (i + 5);
            Button(size, start.transform, () => gm.ModeStart(mode), gm.BackGlowSet, () => start.MoveOut(), () => ui.LevelBoxOnOff(true), () => ui.OpenWindowDelaySet(4));
            // The star and clear labels share their names with the images.
            ui.starProgressImage[i] = Add<Image>("star " + size, start.transform);
            ui.clearProgressImage[i] = Add<Image>("clear " + size, start.transform);
            ui.starProgressText[i] = Add<Text>("star " + size, start.transform);
            ui.clearProgressText[i] = Add<Text>("clear " + size, start.transform);
        }
        GAui options = Window("options");
        Button("options", start.transform, options.MoveIn, () => ui.OpenWindowDelaySet(6));
        // no ads has no click listener of its own: IAPButton.Purchase is added as one, and a
        // completed purchase calls gm.NoAds.
        Button noAds = Button("no ads", start.transform);
        IAPButton store = noAds.gameObject.AddComponent<IAPButton>();
        store.productId = "no_ads";
        store.onPurchaseComplete.AddListener(gm.NoAds);
        noAds.onClick.AddListener(store.Purchase);
        gm.noAdsButton = noAds.gameObject;
        gm.rateUsButton = Button("rate us", start.transform, ui.ReviewURLOpen).gameObject;

        // The game screen.
        GAui game = Window("game");
        // The game window is kept both as its GAui and as its GameObject.
        ui.gameGaui = new GAui[] { game };
        ui.gameGauiObject = new GameObject[] { game.gameObject };
        // Slots 1 and 2 stay null here and are filled by the clear and perfect windows further
        // down, as are moveCountLabel's.
        gm.levelLabel = new Text[] { Add<Text>("level", game.transform), null, null };
        gm.modeLabel = Add<Text>("size", game.transform);
        gm.modeNameLabel = new Text[] { Add<Text>("size name", game.transform) };
        gm.moveCountLabel = new Text[] { Add<Text>("move", game.transform), null, null };
        gm.bestMoveLabel = Add<Text>("best", game.transform);
        gm.hintCountLabel = Add<Text>("hints", game.transform);
        ui.levelGauge = Add<Image>("level gauge", game.transform);
        gm.levelGaugeBack = Add<Image>("level gauge back", game.transform);
        gm.tutorialAnimator = Add<Animator>("tutorial", game.transform);
        GAui pause = Window("pause");
        // Each path into or out of a window passes a number to OpenWindowDelaySet: 0 on the way
        // back to the start menu or out of options, 1 when the pause, rate or more-hints window
        // closes, 2 for pause, 4 for a level box, 6 for options.
        ui.pauseButton = Button("pause", game.transform, pause.MoveIn, () => ui.OpenWindowDelaySet(2));
        Button("hint", game.transform, gm.Hint);
        Button("undo", game.transform, gm.LoadPrevious);
        Button("restart", game.transform, gm.Refresh);

        // The level boxes: 150 level buttons a board size, in 5 pages of 6 lines of 5.
        gm.backGlowRect = (RectTransform)Make("back glow", null, typeof(RectTransform), typeof(Image)).transform;
        gm.backGlowImage = gm.backGlowRect.GetComponent<Image>();
        for (int i = 0; i < 8; i++)
        {
            // One level box window per size, made with 150 buttons each.
            GAui box = Window("level box " + (i + 5) + "x" + (i + 5));
            ui.levelButtonBoxGaui[i] = box;
            ui.levelButtonBoxGauiObject[i] = box.gameObject;
            var value = ui._modeValue[i] = new UIManager.ModeValue();
            // The same MagneticScrollRect goes into both gm.magneticScrollRect and the box's
            // levelBoxScrollView.
            value.levelBoxScrollView = gm.magneticScrollRect[i] = Add<MagneticScrollRect>("scroll", box.transform);
            // Changing the selected page calls ui.SelectLevelBoxOnOff.
            value.levelBoxScrollView.onSelectionChange.AddListener(ui.SelectLevelBoxOnOff);
            value.levelBoxObject = new GameObject[5];
            for (int page = 0; page < 5; page++)
            {
                value.levelBoxObject[page] = Make("page " + (page + 1), value.levelBoxScrollView.transform);
                for (int line = 0; line < 6; line++)
                {
                    // Lines are numbered through all pages, 0 to 29.
                    int lineIndex = page * 6 + line;
                    value.levelLineBox[lineIndex] = Make("line", value.levelBoxObject[page].transform).transform;
                    for (int k = 0; k < 5; k++)
                    {
                        int n = lineIndex * 5 + k;
                        value.levelButton[n] = Button("level " + (n + 1), value.levelLineBox[lineIndex]);
                        value.levelButtonImage[n] = value.levelButton[n].GetComponent<Image>();
                        value.starImageObject[n] = Make("star", value.levelButton[n].transform);
                        value.levelButtonLabel[n] = Add<Text>("label", value.levelButton[n].transform);
                        value.levelButtonLabel[n].text = (n + 1).ToString();
                    }
                }
            }
            // Back from a level box hides it, brings the start menu back and passes 0.
            ui.levelBoxBackButton[i] = Button("back", box.transform, () => ui.LevelBoxOnOff(false), start.MoveIn, () => ui.OpenWindowDelaySet(0));
        }

        // The windows.
        ui.pauseWindowBackButton = Button("back", pause.transform, pause.MoveOut, () => ui.OpenWindowDelaySet(1));
        // levels leaves pause and the game screen and opens the level box, as a size button does.
        Button("levels", pause.transform, pause.MoveOut, game.MoveOut, () => ui.LevelBoxOnOff(true), () => ui.OpenWindowDelaySet(4));

        ui.quitWindow = Window("quit");
        ui.quitWindowBackButton = Button("back", ui.quitWindow.transform, ui.quitWindow.MoveOut, start.MoveIn, () => ui.OpenWindowDelaySet(0));
        // Application.Quit is the quit button's only listener.
        Button("quit", ui.quitWindow.transform, Application.Quit);

        gm.clearWindowGaui = Window("clear");
        gm.perfectWindowGaui = Window("perfect");
        gm.clearWindow = gm.clearWindowGaui.gameObject;
        gm.perfectWindow = gm.perfectWindowGaui.gameObject;
        // get hint sits inside the perfect window, so it is active in the hierarchy only while
        // that window is.
        gm.getHintBox = Make("get hint", gm.perfectWindow.transform);
        var clearImages = new List<Image>();
        var clearTexts = new List<Text>();
        var nextButtons = new List<GameObject>();
        var backButtons = new List<Button>();
        // w starts at 1 so the clear window's labels go to slot 1 of levelLabel and moveCountLabel
        // and the perfect window's to slot 2.
        int w = 1;
        foreach (GAui window in new GAui[] { gm.clearWindowGaui, gm.perfectWindowGaui })
        {
            GAui closing = window;
            gm.levelLabel[w] = Add<Text>("level", window.transform);
            gm.moveCountLabel[w++] = Add<Text>("move", window.transform);
            // Two images per window: clearWindowImage ends as clear window, clear title, perfect
            // window, perfect title.
            clearImages.Add(Add<Image>("window", window.transform));
            clearImages.Add(Add<Image>("title", window.transform));
            clearTexts.Add(Add<Text>("title", window.transform));
            // next closes its own window, then starts the next level.
            nextButtons.Add(Button("next", window.transform, closing.MoveOut, gm.NextLevelStart).gameObject);
            backButtons.Add(Button("back", window.transform, closing.MoveOut, () => ui.LevelBoxOnOff(true), gm.BackGlowSet, () => ui.OpenWindowDelaySet(4)));
        }
        gm.clearWindowImage = clearImages.ToArray();
        gm.clearWindowText = clearTexts.ToArray();
        gm.nextLevelButton = nextButtons.ToArray();
        // backButtons keeps the windows' order: 0 clear, 1 perfect.
        ui.clearWindowBackButton = backButtons[0];
        ui.perfectWindowBackButton = backButtons[1];

        // Each on and off object sits alone in an array of one; Player reads only soundOnObject[0]
        // and viveOnObject[0].
        ui.soundOnObject = new GameObject[] { Make("sound on", options.transform) };
        ui.soundOffObject = new GameObject[] { Make("sound off", options.transform) };
        ui.viveOnObject = new GameObject[] { Make("vibration on", options.transform) };
        ui.viveOffObject = new GameObject[] { Make("vibration off", options.transform) };
        Button("sound", options.transform, ui.SoundOnOff);
        Button("vibration", options.transform, ui.ViveOnOff);
        ui.optionWindowBackButton = Button("back", options.transform, options.MoveOut, () => ui.OpenWindowDelaySet(0));

        gm.rateWindowGaui = Window("rate");
        // The rate window gets two buttons named rate, one opening the review URL and one asking
        // for a native review; Player.Tap clicks only the last active one of a name.
        ui.googleObject = new GameObject[] { Button("rate", gm.rateWindowGaui.transform, ui.ReviewURLOpen).gameObject };
        ui.appleObject = new GameObject[] { Button("rate", gm.rateWindowGaui.transform, NativeReviewRequest.RequestReview).gameObject };
        ui.rateWindowBackButton = Button("back", gm.rateWindowGaui.transform, gm.rateWindowGaui.MoveOut, () => ui.OpenWindowDelaySet(1));

        gm.moreHintGaui = Window("more hints");
        ui.moreHintBackButton = Button("back", gm.moreHintGaui.transform, gm.moreHintGaui.MoveOut, () => ui.OpenWindowDelaySet(1));

        ui.gridMaskGaui = Window("grid mask");
        ui.gridMask = ui.gridMaskGaui.gameObject;
        // black and test are set to empty arrays rather than left null.
        ui.black = new GameObject[0];
        ui.test = new float[0];

        // While the touch mask is shown, no touch or tap reaches anything.
        EffectManager touchMask = Add<EffectManager>("touch mask", null);
        // The mask's effect time is 0.5 seconds; it starts hidden.
        touchMask._leftTime = 0.5f;
        ui.touchMask = touchMask.gameObject;
        ui.touchMask.SetActive(false);

        Engine.EndLoad();
        return scene;
    }

    /// <summary>
    /// One board cell: its line box with four lines, the label, glow and clear effects and the
    /// touch zone. Kept inactive, out of the scene, as a prefab is.
    /// </summary>
    static GameObject BlockPrefab()
    {
        GameObject root = Make("block", null, typeof(BlockControl), typeof(SpriteRenderer));
        root.SetActive(false);
        BlockControl block = root.GetComponent<BlockControl>();
        // The block refers to itself through _blockControl.
        block._blockControl = block;
        block._spriteRenderer = root.GetComponent<SpriteRenderer>();
        block.speed = 20;

        block.lineBox = Make("line box", root.transform, typeof(Animator));
        block.lineBoxAnimator = block.lineBox.GetComponent<Animator>();
        block.linePos = new RectTransform[4];
        block.lineMask = new GameObject[4];
        block.lineImage = new Image[4];
        // Each of the four lines gets its own RectTransform, Image and a child mask, and each slot
        // of dirBlockControl an empty neighbour array.
        for (int i = 0; i < 4; i++)
        {
            GameObject line = Make("line", block.lineBox.transform, typeof(RectTransform), typeof(Image));
            block.linePos[i] = (RectTransform)line.transform;
            block.lineImage[i] = line.GetComponent<Image>();
            block.lineMask[i] = Make("mask", line.transform);
            block.dirBlockControl[i] = new BlockControl.DirBlockControl { arrayBlockControl = new BlockControl[0] };
        }
        block.blockLineCountLabel = Add<Text>("label", block.lineBox.transform);
        block.blockImage = Add<Image>("block", block.lineBox.transform);
        block.blockAnimator = Add<Animator>("block", block.lineBox.transform);

        // Glow lasts 0.5 seconds and the clear effect 1 second; both start hidden.
        EffectManager glow = Add<EffectManager>("glow", root.transform);
        glow._leftTime = 0.5f;
        glow.gameObject.SetActive(false);
        block.blockGlow = new GameObject[] { glow.gameObject };
        EffectManager clear = Add<EffectManager>("clear effect", root.transform);
        clear._leftTime = 1f;
        clear.gameObject.SetActive(false);
        block.clearBlockEffect = clear.gameObject;
        // The clear effect's sprite is a second SpriteRenderer, on the effect object, not the
        // root's.
        block.clearBlockEffectSprite = clear.gameObject.AddComponent<SpriteRenderer>();

        GameObject zone = Make("touch zone", root.transform, typeof(RectTransform), typeof(EventTrigger));
        block.touchZoneRect = (RectTransform)zone.transform;
        EventTrigger trigger = zone.GetComponent<EventTrigger>();
        // pointerDown runs BlockClick and then BlockSelect; Player's press command sends it, enter
        // sends pointerEnter and release pointerUp.
        trigger.pointerDown.AddListener(block.BlockClick);
        trigger.pointerDown.AddListener(block.BlockSelect);
        trigger.pointerEnter.AddListener(block.PointerIn);
        trigger.pointerUp.AddListener(block.BlockRelease);
        return root;
    }
}
