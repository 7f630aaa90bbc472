// The host's part of Unity's player: it loads a scene, runs frames of a fixed step and passes on the
// player's input, typed one command a line; each command is answered by one status line.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;
using TMPro;
using BehaviorDesigner.Runtime.Tactical;

public static class Program
{
    public static int Main(string[] args)
    {
        // Invariant culture for this thread and threads made later, so float.Parse in Numbers
        // reads "1.5" with a dot and the F2 fields of Status print with a dot whatever the
        // machine's locale.
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        // Only the three scene names are accepted; anything else prints the usage and exits with
        // code 2 before a scene is built.
        if (args.Length < 1 || (args[0] != "hunt" && args[0] != "hunt-passive" && args[0] != "rabbit"))
        {
            Console.Error.WriteLine("usage: Host hunt|hunt-passive|rabbit [playerprefs.json]");
            return 2;
        }
        // The PlayerPrefs file has to be set before the Host is made, because the manager's Awake
        // reads the save key while the scene is activated inside the constructor.
        PlayerPrefs.filePath = args.Length > 1 ? args[1] : "playerprefs.json";
        var host = new Host(args[0]);
        // This first status line answers no command; it shows the scene after its first frame.
        Console.WriteLine(host.Status());
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            // Blank lines get no answer and run no frame; every other line gets exactly one line
            // back, a status or an error.
            if (line.Trim() != "") Console.WriteLine(host.Run(line));
        }
        // Reached only when standard input ends; the process then returns 0.
        Engine.Quit();
        return 0;
    }
}

/// <summary>
/// Holds one loaded scene, turns each text command into the UI or hero call that a touch or button
/// would make, and reports the scene as one status line.
/// </summary>
public class Host
{
    /// <summary>
    /// Seconds per stepped frame, so 50 frames make one second of game time.
    /// </summary>
    public const float FrameTime = 0.02f;
    public readonly idleHeroGameManager manager;
    /// <summary>
    /// True for both hunt and hunt-passive; it picks the hero that Press falls back to and the
    /// section that Status prints.
    /// </summary>
    readonly bool hunt;

    UIController ui => manager.uiController;

    /// <summary>Loads the scene (hunt, hunt-passive or rabbit), lets the caller change inspector values, and runs its first frame.</summary>
    public Host(string scene, Action<idleHeroGameManager> inspector = null)
    {
        // StartsWith lets "hunt-passive" count as a hunt; the exact name then chooses the passive
        // monster type.
        hunt = scene.StartsWith("hunt");
        manager = hunt ? Scenes.Hunt(scene == "hunt-passive") : Scenes.Rabbit();
        inspector?.Invoke(manager);
        Engine.Step(FrameTime);
    }

    public void Wait(float seconds)
    {
        // Steps Math.Round(seconds / 0.02) frames: wait 1 runs 50 frames and wait 0.5 runs 25,
        // while zero or a negative time runs none.
        for (int i = 0; i < Math.Round(seconds / FrameTime); i++) Engine.Step(FrameTime);
    }

    /// <summary>Does one command, runs a frame (wait runs its seconds) and answers the status line.</summary>
    public string Run(string line)
    {
        // Splits once at the first space, so "press selectChar 2" gives the command "press" and
        // the argument "selectChar 2"; a bare command gets an empty argument.
        string[] w = line.Trim().Split(' ', 2);
        string arg = w.Length > 1 ? w[1].Trim() : "";
        // A command that fails answers with an error line and steps no frame, so a bad line never
        // moves the game on.
        try
        {
            string error = Do(w[0], arg);
            if (error != null) return "error: " + error;
        }
        catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is InvalidCastException)
        {
            // FormatException comes from float.Parse or Convert.ChangeType,
            // IndexOutOfRangeException from too few numbers (an empty argument gives an empty
            // array), InvalidCastException from a type Convert cannot reach; all three read as a
            // bad argument.
            return "error: bad argument for " + w[0];
        }
        catch (TargetInvocationException e)
        {
            // An exception thrown inside a pressed method arrives wrapped by MethodInfo.Invoke;
            // its inner message is what gets reported.
            return "error: " + e.InnerException.Message;
        }
        // wait has already stepped its own frames, so only the other commands step one frame here
        // before the status is read.
        if (w[0] != "wait") Engine.Step(FrameTime);
        return Status();
    }

    /// <summary>
    /// Space-separated floats with empty pieces dropped: "1  -2" gives [1, -2] and "" gives an
    /// empty array.
    /// </summary>
    static float[] Numbers(string arg) => arg.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(float.Parse).ToArray();

    /// <summary>
    /// Returns null on success or the error text; most cases first check that the control they
    /// drive is on show.
    /// </summary>
    string Do(string command, string arg)
    {
        switch (command)
        {
            case "wait":
                Wait(Numbers(arg)[0]);
                return null;
            case "tap":
                // A touch on the field: the joystick's pointer-down (shown in the rabbit hunt) calls showAimIcon.
                if (ui.mainMunGrp.activeSelf || ui.resultMenu.activeSelf) return "the menu covers the field";
                // In the spear hunt the joystick's Image is disabled (BuildUI enables it only for
                // the rabbit scene), so a tap there is only the mouse press.
                Input.PressMouse();
                if (ui.joystick.GetComponent<Image>().enabled) ui.showAimIcon();
                return null;
            case "joy":
                float[] axis = Numbers(arg);
                // Sets the joystick's axis directly; the first number is X and the second, as the
                // usage text names it, Z.
                ui.joystick.GetComponent<ETCJoystick>().axis = new Vector2(axis[0], axis[1]);
                return null;
            case "aim":
                float[] p = Numbers(arg);
                // The crosshair is placed in screen coordinates with z 0, the same space BuildUI
                // centres it in.
                ui.aimIcon.transform.position = new Vector3(p[0], p[1], 0);
                return null;
            case "hold":
            case "release":
                // The rabbit scene never sets currHero, so the throw commands are refused there.
                if (manager.currHero == null) return "no throw button in this scene";
                // hold and release are the two halves of one press on the throw button: hold
                // starts raising the power, and release stops it and then calls the hero's
                // shotSpear.
                if (command == "hold") ui.startRaisePower();
                else { ui.stopRaisePower(); manager.currHero.shotSpear(); }
                return null;
            case "swipe":
                // A drag across the character picker moves its content by DX.
                Transform picker = ui.mainMunGrp.transform.Find("characterMenu");
                // The picker exists in both scenes, but the spear hunt builds it hidden, so swipe
                // only works on the rabbit hunt's menu.
                if (!picker.gameObject.activeInHierarchy) return "the character picker is not on show";
                RectTransform content = picker.GetComponent<ScrollRectCenter>().content;
                // Only the content's x moves: content at x 100 swiped by -50 ends at x 50, its y
                // unchanged.
                content.anchoredPosition = new Vector2(content.anchoredPosition.x + Numbers(arg)[0], content.anchoredPosition.y);
                return null;
            case "press":
                return Press(arg);
            case "type":
                Transform field = ui.mainMunGrp.transform.Find("NameInputField");
                // BuildUI builds the name field hidden, so a press that shows it has to come
                // first.
                if (!field.gameObject.activeInHierarchy) return "the name field is not on show (press changeName)";
                field.GetComponent<InputField>().text = arg;
                return null;
            case "toggle":
                // Maps the word to one of the three settings toggles; any other word gives null
                // and the usage error.
                GameObject option = arg == "music" ? ui.musicOptionBtn : arg == "sound" ? ui.soundOptionBtn : arg == "vibrate" ? ui.vibrateOptionBtn : null;
                if (option == null) return "toggle music|sound|vibrate";
                if (!option.activeInHierarchy) return "the settings menu is closed (press openSettingMenu)";
                // Flips the toggle's current value, as one tap on it would.
                option.GetComponent<Toggle>().isOn = !option.GetComponent<Toggle>().isOn;
                return null;
            default:
                return "unknown command " + command + " (wait S, tap, joy X Z, aim X Y, hold, release, swipe DX, press METHOD [ARG], type TEXT, toggle music|sound|vibrate)";
        }
    }

    /// <summary>A button: the UIController method of that name, else the hero's.</summary>
    string Press(string arg)
    {
        // The method name and at most one argument, the rest of the line kept whole: "press foo 3
        // 4" passes "3 4" as a single value.
        string[] p = arg.Split(' ', 2);
        object target = ui;
        // GetMethod(string) searches public methods only, so a non-public UIController method
        // cannot be pressed.
        MethodInfo method = typeof(UIController).GetMethod(p[0]);
        if (method == null)
        {
            // Falls back to the spear hero in a hunt or the player's rabbit hero otherwise; either
            // can be null, and then no method is found.
            target = hunt ? manager.currHero : manager.currRabbitHero;
            method = target?.GetType().GetMethod(p[0]);
        }
        if (method == null) return "no button calls " + p[0];
        ParameterInfo[] parameters = method.GetParameters();
        // A method without parameters gets no arguments; otherwise the argument text, empty if
        // absent, is converted to the first parameter's type, so "press x 3" passes 3 to an int
        // parameter and a missing number fails conversion.
        object[] values = parameters.Length == 0 ? null
            : new[] { Convert.ChangeType(p.Length > 1 ? p[1] : "", parameters[0].ParameterType, CultureInfo.InvariantCulture) };
        method.Invoke(target, values);
        return null;
    }

    /// <summary>
    /// Common totals first, then a section for the scene in play, then every text on show, with the
    /// sections split by " | ".
    /// </summary>
    public string Status()
    {
        var d = manager.gameStutasData.gameData;
        var s = new StringBuilder($"t={Time.time:F2} level={d.gameLevel} score={d.currGameScore} money={d.gameMoney} diamonds={d.gameDiamond} fury={manager.currentFuryValue:F0}");
        s.Append(manager.bgmController.isPlaying ? " music=playing" : " music=paused");
        if (hunt)
        {
            var hero = manager.currHero;
            Vector3 pos = hero.transform.position;
            Image meter = ui.powerIcon.GetComponent<Image>();
            // Positions give x and z only, the ground plane; lives are rounded to whole numbers.
            s.Append($" | hero=({pos.x:F2},{pos.z:F2}) life={hero.attrib.currLife:F0}/{hero.attrib.MaxLife:F0} spears={hero.attrib.currSpearNum}/{hero.attrib.MaxSpearNum}");
            s.Append($" power={meter.fillAmount:F2} {Name(meter.color)} crosshair={Name(ui.aimIcon.GetComponent<Image>().color)}");
            // The spear shown is the last entry of spearList whose object is still active; with
            // none active the field is left out.
            Transform spear = manager.spearList.LastOrDefault(t => t.gameObject.activeInHierarchy);
            if (spear != null) s.Append($" spear=({spear.position.x:F1},{spear.position.y:F1},{spear.position.z:F1})");
            foreach (var m in manager.currMonsterList)
                s.Append($" | {m.name}={m.attrib.currLife:F0}/{m.attrib.MaxLife:F0} at ({m.transform.position.x:F2},{m.transform.position.z:F2})");
            // An inactive animal reads "gone" before IsAlive is asked; the others read alive or
            // dead.
            foreach (var a in Scenes.huntAnimals) s.Append($" {a.name}={(!a.gameObject.activeSelf ? "gone" : a.IsAlive() ? "alive" : "dead")}");
            // Each hunter shows "attack" or "victory" when layer 0 is in that state, else "ready".
            s.Append(" hunters=" + string.Join(",", UnityEngine.Object.FindObjectsOfType<idleHuntHeroController>()
                .Select(h => new[] { "attack", "victory" }.FirstOrDefault(h.heroAnimatior.GetCurrentAnimatorStateInfo(0).IsName) ?? "ready")));
        }
        else if (manager.currRabbitHero != null)
        {
            // This section needs the player hero that resetGameData makes; without one only the
            // common fields and the texts are printed.
            var player = manager.currRabbitHero;
            Vector3 pos = player.transform.position;
            Transform radar = player.transform.Find("body/radar");
            // The radar shows its sprite's name while its object is active, else "none".
            s.Append($" | player=({pos.x:F2},{pos.z:F2}) skin={player.currSkinID} radar={(radar.gameObject.activeSelf ? radar.GetComponent<SpriteRenderer>().sprite.name : "none")}");
            s.Append($" walk={manager.joystick.GetComponent<ETCJoystick>().tmSpeed:F1} run={player.GetComponent<NavMeshAgent>().speed:F1}");
            // Kneeling wins when both flags are set; with neither set nothing is added.
            s.Append(player.isFoundRabbitHole ? " kneeling" : player.isChasingRabbit ? " chasing" : "");
            s.Append($" rabbits={manager.currRabbitList.Count} clock={manager.currGameTime} catches:");
            // Catches follow currHeroList order, each labelled by the text in its heroID's name
            // slot.
            foreach (var h in manager.currHeroList.Select(g => g.GetComponent<idleRabbitHuntHeroController>()))
                s.Append($" {ui.heroNames[h.heroID].GetComponent<Text>().text}={h.catchRabbitNum}");
        }
        // UI texts come from Texts over the canvas, followed by every TextMeshPro in the world as
        // name=text.
        s.Append(" | on show:");
        foreach (var t in Texts(ui.transform)) s.Append(' ').Append(t);
        foreach (var t in UnityEngine.Object.FindObjectsOfType<TextMeshPro>()) s.Append($" {t.name}={t.text}");
        return s.ToString();
    }

    /// <summary>
    /// Blue above 0.5 reads white; otherwise green above 0.5 reads yellow when red is also above
    /// 0.5, else green; anything else reads red. Unity's yellow (1, 0.92, 0.016) reads yellow, and
    /// pure blue also reads white.
    /// </summary>
    static string Name(Color c) => c.b > 0.5f ? "white" : c.g > 0.5f ? (c.r > 0.5f ? "yellow" : "green") : "red";

    /// <summary>
    /// Walks the canvas depth first in child order and skips an inactive object with its whole
    /// subtree. Text wins over TextMeshProUGUI and empty texts are skipped; a label still showing
    /// its own name prints just that, anything else prints parent/name=text, such as
    /// coinTxtGrp/moneyNum=120.
    /// </summary>
    static System.Collections.Generic.IEnumerable<string> Texts(Transform t)
    {
        if (!t.gameObject.activeInHierarchy) yield break;
        string text = t.GetComponent<Text>()?.text ?? t.GetComponent<TextMeshProUGUI>()?.text;
        if (!string.IsNullOrEmpty(text)) yield return text == t.name ? text : $"{t.parent.name}/{t.name}={text}";
        for (int i = 0; i < t.childCount; i++)
            foreach (var c in Texts(t.GetChild(i))) yield return c;
    }
}
