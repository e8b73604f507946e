/*
 * Runs the built scene as a console program. Main picks the PlayerPrefs file, builds MainScene,
 * then passes each input line to Commands.Execute until input ends or the player quits. Commands
 * turns each word into player input: advancing time through Host, tapping objects found by name in
 * the scene, typing into the first visible field, setting joystick axes, or answering the rate
 * popup. It can also print the active canvases' texts and buttons and the car's state.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using CnControls;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Program
{
    // The saved data lives in the PlayerPrefs file named first on the command line.
    public static void Main(string[] args)
    {
        // When no argument is given, playerprefs.json in the working directory is used.
        Host.PlayerPrefsFile = args.Length > 0 ? args[0] : "playerprefs.json";
        MainScene.Build();
        string line;
        // The loop ends at end of input, when ReadLine returns null, or when Execute returns false
        // for quit.
        while ((line = Console.ReadLine()) != null)
            if (!Commands.Execute(line, Console.Out)) break;
    }
}

/// <summary>
/// Turns one typed line into what a player does on the device, and prints what the screen shows.
/// </summary>
public static class Commands
{
    /// <summary>
    /// One frame lasts 1/30 of a second, and a tap advances time by that much.
    /// </summary>
    const float Frame = 1f / 30f;
    const string Usage = "commands: run S | tap NAME | type TEXT | stick X Y | boost | key left|right | answer STATE | show | quit";

    // Runs one command; false once the player quits.
    public static bool Execute(string line, TextWriter output)
    {
        // A count of 2 keeps everything after the first word as one argument. For example, "type
        // Big Red" passes "Big Red".
        var parts = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        // A blank line does nothing and keeps the loop running.
        if (parts.Length == 0) return true;
        string arg = parts.Length > 1 ? parts[1].Trim() : "";
        try
        {
            switch (parts[0])
            {
                case "run": Host.Run(Number(arg)); break;
                case "tap": Tap(arg, output); break;
                case "type": TypeText(arg, output); break;
                case "stick":
                    // Fewer than two numbers throws IndexOutOfRangeException, which prints the
                    // usage text.
                    var xy = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                    CnInputManager.SetAxis("Horizontal", Number(xy[0]));
                    CnInputManager.SetAxis("Vertical", Number(xy[1]));
                    break;
                case "boost": CnInputManager.PressButton("Jump"); break;
                case "key":
                    if (arg != "left" && arg != "right") throw new FormatException();
                    Host.PressKey(arg == "left" ? KeyCode.LeftArrow : KeyCode.RightArrow);
                    break;
                // The state name is matched ignoring case, and an unknown name throws
                // ArgumentException, which prints the usage text.
                case "answer": NativeRateUS.Answer((MESSAGE_STATE)Enum.Parse(typeof(MESSAGE_STATE), arg, true)); break;
                case "show": Show(output); break;
                case "quit": return false;
                default: output.WriteLine(Usage); break;
            }
        }
        catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException)
        {
            output.WriteLine(Usage);
        }
        return true;
    }

    static float Number(string s)
    {
        // The invariant culture makes "0.5" parse the same under any system locale.
        return float.Parse(s, CultureInfo.InvariantCulture);
    }

    // Press and release: the object's press-down triggers, then its button's click; one frame passes.
    static void Tap(string name, TextWriter output)
    {
        // Only active objects can be tapped, because Find skips inactive subtrees.
        var target = MainScene.Find(name);
        if (target == null)
        {
            output.WriteLine("nothing active named " + name);
            return;
        }
        var pointer = new PointerEventData(EventSystem.current);
        var trigger = target.GetComponent<EventTrigger>();
        if (trigger != null) trigger.OnPointerDown(pointer);
        var button = target.GetComponent<Button>();
        // The click is still sent to a greyed button, but a Button does nothing on a click while
        // it is not interactable.
        if (button != null && !button.interactable) output.WriteLine(name + " is greyed out");
        if (button != null) button.OnPointerClick(pointer);
        // Time advances by one frame before the active canvases are listed.
        Host.Step(Frame);
        output.WriteLine("screen: " + string.Join(", ", ActiveCanvases().ConvertAll(c => c.name)));
    }

    static void TypeText(string text, TextWriter output)
    {
        // Canvases are checked in creation order, each depth first, and the first active
        // InputField found is used.
        var field = ActiveCanvases().Select(c => Field(c.transform)).FirstOrDefault(f => f != null);
        if (field == null) output.WriteLine("no text field on screen");
        else
        {
            // The text is set before onEndEdit is invoked, so listeners that read the field see
            // the new value.
            field.text = text;
            field.onEndEdit.Invoke(text);
        }
    }

    static InputField Field(Transform t)
    {
        foreach (Transform child in t)
        {
            if (!child.gameObject.activeInHierarchy) continue;
            // A child's own field takes priority over fields further down inside it.
            var field = child.GetComponent<InputField>() ?? Field(child);
            if (field != null) return field;
        }
        return null;
    }

    static void Show(TextWriter output)
    {
        // Before the game manager exists, the status shows as loading.
        output.WriteLine("status: " + (GameManager.Instance == null ? "loading" : GameManager.Instance.gameStatus.ToString()));
        foreach (var canvas in ActiveCanvases())
        {
            output.WriteLine(canvas.name);
            var buttons = new List<string>();
            Texts(canvas.transform, "", output, buttons);
            if (buttons.Count > 0) output.WriteLine("  buttons: " + string.Join(", ", buttons));
        }
        var player = GameManager.Instance == null ? null : GameManager.Instance.player;
        // If the player or its obj is missing, the output reads car: none.
        if (player == null || player.obj == null) output.WriteLine("car: none");
        else output.WriteLine(string.Format(CultureInfo.InvariantCulture, "car: {0} score {1} at ({2:F1}, {3:F1})",
            player.name, player.score, player.transform.position.x, player.transform.position.y));
    }

    // Each active text under t as "path: text", and the names of the active buttons.
    static void Texts(Transform t, string path, TextWriter output, List<string> buttons)
    {
        foreach (Transform child in t)
        {
            var go = child.gameObject;
            if (!go.activeInHierarchy) continue;
            string at = path + go.name;
            var text = go.GetComponent<Text>();
            var tmp = go.GetComponent<TextMeshProUGUI>();
            var field = go.GetComponent<InputField>();
            // An object prints at most one line. TextMeshPro wins over Text, and Text wins over
            // InputField.
            if (tmp != null) output.WriteLine("  " + at + ": " + tmp.text);
            else if (text != null) output.WriteLine("  " + at + ": " + text.text);
            else if (field != null) output.WriteLine("  " + at + ": " + field.text);
            var button = go.GetComponent<Button>();
            if (button != null) buttons.Add(button.interactable ? go.name : go.name + " (greyed)");
            // The path grows with a slash at each level, giving lines such as
            // SelectButton/Select/Text.
            Texts(child, at + "/", output, buttons);
        }
    }

    static List<GameObject> ActiveCanvases()
    {
        // The null check drops canvases whose objects have been destroyed.
        return MainScene.Canvases.FindAll(c => c != null && c.activeInHierarchy);
    }
}
