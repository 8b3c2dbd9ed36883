// The start: it does the engine's part. It builds the scene, runs the engine stand-in's frame loop,
// takes typed commands (README) and prints what the screen shows. With the argument `facebook` it
// starts the Facebook example scene instead.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Facebook.Unity.Example;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Runs in one of two modes: Game sets only scene and Facebook sets only menus, and Buttons, Tap
/// and Show choose their branch by whether menus is null.
/// </summary>
public class Player
{
    public Scene scene;
    List<MenuBase> menus;
    /// <summary>
    /// The touch zone trigger from the last press command, kept so that release can send its
    /// pointerUp; a second press replaces it without sending one.
    /// </summary>
    EventTrigger pressed;

    public static void Main(string[] args)
    {
        // Any first argument other than facebook, or none at all, starts the game scene.
        Player player = args.Length > 0 && args[0] == "facebook" ? Facebook() : Game();
        string line;
        // The loop has no body: each line is run by Do inside the condition, and the loop stops at
        // end of input or when Do returns false.
        while ((line = Console.ReadLine()) != null && player.Do(line))
        {
        }
    }

    /// <summary>
    /// The game's scene, two seconds after launch.
    /// </summary>
    public static Player Game()
    {
        // Scene.Build starts with Engine.Reset, so the player works on a freshly built scene.
        var player = new Player { scene = Scene.Build() };
        Engine.Wait(2);
        player.Show();
        return player;
    }

    public static Player Facebook()
    {
        // Same order as Scene.Build: reset, mark loading, create the objects, end loading; then
        // one frame runs before the first printout.
        Engine.Reset();
        Engine.loading = true;
        // One object carries all three menus.
        GameObject menu = new GameObject("menus", typeof(AccessTokenMenu), typeof(AppEvents), typeof(AppLinks));
        Engine.EndLoad();
        Engine.Frame();
        var player = new Player { menus = new List<MenuBase>() };
        // The list order fixes the order in which Show prints the menus' statuses.
        player.menus.Add(menu.GetComponent<AccessTokenMenu>());
        player.menus.Add(menu.GetComponent<AppEvents>());
        player.menus.Add(menu.GetComponent<AppLinks>());
        player.Show();
        return player;
    }

    /// <summary>
    /// Carries out one command; false once the player or the game quits.
    /// </summary>
    public bool Do(string line)
    {
        // Runs of spaces count as one, so words has no empty entries and rest rejoins the
        // arguments with single spaces: 'tap   rate  us' gives rest 'rate us'.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        string rest = string.Join(" ", words.Skip(1));
        // A blank or all-space line has no words and maps to the empty case, which returns without
        // running a frame.
        switch (words.Length == 0 ? "" : words[0])
        {
            case "":
                return true;
            // quit returns false straight away, with no final frame.
            case "quit":
                return false;
            case "wait":
                double seconds;
                // The invariant culture makes 'wait 0.5' parse with a dot whatever the machine's
                // locale; on success Do returns here and so skips the frame at its end.
                if (double.TryParse(rest, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
                {
                    Engine.Wait(seconds);
                    return !Engine.quit;
                }
                // A bad or missing number only prints this and breaks, so one frame still runs.
                Console.WriteLine("wait takes seconds, as in: wait 1");
                break;
            case "show":
                Show();
                break;
            case "buttons":
                Console.WriteLine("buttons: " + string.Join(", ", Buttons()));
                break;
            case "tap":
                Tap(rest);
                break;
            // Touch tells press from enter by the command word itself and reads column and row
            // from words[1] and words[2].
            case "press":
            case "enter":
                Touch(words[0], words);
                break;
            case "release":
                // With nothing pressed, release does nothing but the closing frame.
                if (pressed != null)
                {
                    pressed.pointerUp.Invoke();
                    pressed = null;
                }
                break;
            case "swipe":
                Swipe(rest);
                break;
            case "back":
                // The key is only added to Engine.keysDown; the Engine.Frame at the end of this
                // same command follows.
                Engine.keysDown.Add(KeyCode.Escape);
                break;
            default:
                Console.WriteLine("unknown command: " + line);
                break;
        }
        // Every command that reaches here, unknown ones included, advances exactly one frame.
        Engine.Frame();
        return !Engine.quit;
    }

    /// <summary>
    /// In menu mode the names come from Engine.guiDrawn; in game mode from every active object with
    /// a Button, with repeated names such as back kept once, in first-seen order.
    /// </summary>
    IEnumerable<string> Buttons()
    {
        if (menus != null)
        {
            return Engine.guiDrawn.ToList();
        }
        return Engine.objects.Where(go => go.activeInHierarchy && go.GetComponent<Button>() != null).Select(go => go.name).Distinct().ToList();
    }

    /// <summary>
    /// Only the game scene has a touch mask; in menu mode this always returns false.
    /// </summary>
    bool Masked()
    {
        if (scene != null && scene.uiManager.touchMask.activeSelf)
        {
            Console.WriteLine("touch mask shown: input ignored");
            return true;
        }
        return false;
    }

    void Tap(string name)
    {
        // The name check comes before the mask check, so an unknown name is reported as missing
        // even while the mask is shown.
        if (!Buttons().Contains(name))
        {
            Console.WriteLine("no button \"" + name + "\" on screen");
        }
        else if (menus != null)
        {
            // Menu buttons are not invoked here: the name goes to Engine.guiPress instead.
            Engine.guiPress = name;
        }
        else if (!Masked())
        {
            // Several active buttons can share a name, as the two rate buttons in the rate window
            // do; only the last of them in Engine.objects gets the click.
            Engine.objects.Last(go => go.activeInHierarchy && go.name == name && go.GetComponent<Button>() != null).GetComponent<Button>().onClick.Invoke();
        }
    }

    /// <summary>
    /// Returns the index of the first board whose blockBox is active, 0 for 5x5 up to 7 for 12x12,
    /// or -1 when no board is shown.
    /// </summary>
    int Board()
    {
        for (int i = 0; i < 8; i++)
        {
            if (scene.gameManager.modeValue[i].blockBox.gameObject.activeSelf)
            {
                return i;
            }
        }
        return -1;
    }

    void Touch(string kind, string[] words)
    {
        // Without a scene side stays 0, so every cell falls outside the range check below.
        int side = scene == null ? 0 : Board() + 5;
        int column, row;
        // Column and row are 1-based and counted from the top left; anything missing, non-numeric
        // or outside 1 to side is rejected.
        if (scene == null || words.Length < 3 || !int.TryParse(words[1], out column) || !int.TryParse(words[2], out row)
            || column < 1 || column > side || row < 1 || row > side)
        {
            Console.WriteLine("no cell " + string.Join(" ", words.Skip(1)) + " on screen");
            return;
        }
        // The pool is row-major, as Show draws it: on a 6x6 board, 'press 3 2' reads index (2 - 1)
        // * 6 + 3 - 1 = 8.
        RectTransform zone = scene.gameManager.modeValue[side - 5].blockControlPool[(row - 1) * side + column - 1].touchZoneRect;
        // A touch zone scaled to zero counts as untouchable.
        if (zone.localScale == Vector3.zero)
        {
            Console.WriteLine("cell " + column + " " + row + " takes no touch");
        }
        else if (!Masked())
        {
            EventTrigger trigger = zone.GetComponent<EventTrigger>();
            // press sends pointerDown, which in Scene's prefab runs BlockClick then BlockSelect,
            // and remembers the trigger for release; enter only sends pointerEnter, as a drag into
            // the cell would.
            if (kind == "press")
            {
                pressed = trigger;
                trigger.pointerDown.Invoke();
            }
            else
            {
                trigger.pointerEnter.Invoke();
            }
        }
    }

    void Swipe(string text)
    {
        int page;
        // Pages are numbered 1 to 5 and need the current mode's level box to be active; ScrollTo
        // takes the 0-based index.
        if (scene == null || !scene.uiManager.levelButtonBoxGauiObject[scene.gameManager.gameMode].activeInHierarchy || !int.TryParse(text, out page) || page < 1 || page > 5)
        {
            Console.WriteLine("no page " + text + " on screen");
        }
        else if (!Masked())
        {
            scene.uiManager._modeValue[scene.gameManager.gameMode].levelBoxScrollView.ScrollTo(page - 1);
            // The scroll sound is played here, right after ScrollTo.
            scene.gameManager.ScrollSoundPlay();
        }
    }

    public void Show()
    {
        // Menu mode prints each menu's Status and the whole log, with newlines inside an entry
        // turned into spaces; the log is never cleared here, so it grows with each call.
        if (menus != null)
        {
            foreach (MenuBase menu in menus)
            {
                Console.WriteLine(menu.GetType().Name + ": " + menu.Status);
            }
            foreach (string log in LogView.texts)
            {
                Console.WriteLine("log: " + log.Replace("\n", " "));
            }
            return;
        }
        GameManager gm = scene.gameManager;
        UIManager ui = scene.uiManager;
        int mode = Board();
        if (mode >= 0)
        {
            Console.WriteLine("board " + (mode + 5) + "x" + (mode + 5) + ":");
            List<BlockControl> pool = gm.modeValue[mode].blockControlPool;
            for (int row = 0; row < mode + 5; row++)
            {
                string cells = "";
                for (int column = 0; column < mode + 5; column++)
                {
                    BlockControl cell = pool[row * (mode + 5) + column];
                    // A numbered block shows its label text, any other nonzero block '#', a free
                    // cell with no line '.', a line whose parentBlockDir is even '-' and odd '|';
                    // PadLeft(3) gives ' 12' for label 12, so a three-character label touches the
                    // cell before it.
                    string mark = cell.block == 1 ? cell.blockLineCountLabel.text : cell.block != 0 ? "#" : !cell.lineOn ? "." : cell.parentBlockDir % 2 == 0 ? "-" : "|";
                    cells += mark.PadLeft(3);
                }
                Console.WriteLine(cells);
            }
        }
        // Only element 0 of levelLabel, modeNameLabel and moveCountLabel is read, the game
        // screen's; Scene puts the clear and perfect windows' labels at 1 and 2.
        Console.WriteLine("level " + gm.levelLabel[0].text + "  " + gm.modeLabel.text + "  " + gm.modeNameLabel[0].text + "  "
            + gm.moveCountLabel[0].text + "  " + gm.bestMoveLabel.text + "  hints " + gm.hintCountLabel.text);
        if (gm.tutorialAnimator.gameObject.activeInHierarchy)
        {
            Console.WriteLine("tutorial: step " + gm.tutorialAnimator.parameters["Level"]);
        }
        string progress = "progress:";
        // One entry per board size, index i for size i + 5.
        for (int i = 0; i < 8; i++)
        {
            progress += "  " + (i + 5) + "x" + (i + 5) + " clear " + ui.clearProgressText[i].text + " star " + ui.starProgressText[i].text;
        }
        Console.WriteLine(progress);
        if (ui.levelButtonBoxGauiObject[gm.gameMode].activeSelf)
        {
            UIManager.ModeValue box = ui._modeValue[gm.gameMode];
            // Lists the 1-based numbers of the pages that are active.
            var pages = Enumerable.Range(0, 5).Where(p => box.levelBoxObject[p].activeSelf).Select(p => (p + 1).ToString());
            // CurrentSelectedIndex is 0-based; a level counts as cleared when its button image
            // alpha is exactly 1.
            Console.WriteLine("level box: page " + (box.levelBoxScrollView.CurrentSelectedIndex + 1) + " (pages " + string.Join(" ", pages)
                + " shown), glow on " + (gm.backGlowRect.parent == null ? "none" : gm.backGlowRect.parent.name) + ", cleared " + box.levelButtonImage.Count(image => image.color.a == 1)
                + ", stars " + box.starImageObject.Count(star => star.activeSelf));
        }
        // Each setting is judged by its first on object alone.
        Console.WriteLine("options: sound " + (ui.soundOnObject[0].activeSelf ? "on" : "off") + ", vibration " + (ui.viveOnObject[0].activeSelf ? "on" : "off"));
        // Every active GAui object, by name, in Engine.objects order.
        var windows = Engine.objects.Where(go => go.GetComponent<GAui>() != null && go.activeInHierarchy).Select(go => go.name);
        Console.WriteLine("windows: " + string.Join(", ", windows) + "  openWindow " + ui.openWindow);
    }
}
