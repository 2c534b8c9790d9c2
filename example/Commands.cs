// The host's part: stands in for the touch screen. Typed commands, one a line, are delivered as
// Unity's event system would deliver touches, inside a frame (Frame's touches); `show` prints what
// the screen shows. The example and the tests run the same commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Commands
{
    static readonly List<KeyCode> pressed = new List<KeyCode>();

    /// <summary>Runs one frame; touches (commands to Run) run where Unity's event system runs, after
    /// Start and before Update, so what a touch destroys goes at this frame's end. Keys pressed by
    /// `key` are released after the frame.</summary>
    public static void Frame(float deltaTime, Action touches = null)
    {
        PlayerLoop.Frame(deltaTime, touches);
        foreach (KeyCode key in pressed) Input.SetKey(key, false);
        pressed.Clear();
    }

    /// <summary>Runs `type`, `click`, `drag`, `key` or `show` on the scene; returns what `show`
    /// prints, otherwise null.</summary>
    public static string Run(Scene scene, string line)
    {
        string[] words = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
        switch (words.Length == 0 ? "" : words[0])
        {
            case "": return null;
            case "show": return Show(scene);
            case "type": Find(scene, words[1]).GetComponent<InputField>().text = words.Length > 2 ? words[2] : ""; return null;
            case "click": PointerInput.Click(Find(scene, words[1])); return null;
            case "drag": PointerInput.Drag(Find(scene, words[1]), Find(scene, words[2])); return null;
            case "key":
                KeyCode code = (KeyCode)Enum.Parse(typeof(KeyCode), words[1], true);
                Input.SetKey(code, true);
                pressed.Add(code);
                return null;
            default: throw new ArgumentException("unknown command: " + words[0]);
        }
    }

    /// <summary>The active object of that name, in hierarchy order (as `show` lists them): for
    /// "name#n" the n-th (from 1); else the first whose button can be pressed, as a player taps the
    /// one that is enabled, or the first.</summary>
    public static GameObject Find(Scene scene, string name)
    {
        int hash = name.LastIndexOf('#'), n = hash > 0 ? int.Parse(name.Substring(hash + 1)) : 0;
        string plain = hash > 0 ? name.Substring(0, hash) : name;
        GameObject found = null;
        foreach (GameObject go in Active(scene.root.transform))
        {
            if (go.name != plain) continue;
            if (n > 0) { if (--n == 0) return go; continue; }
            Button button = go.GetComponent<Button>();
            if (button == null || button.interactable) return go;
            if (found == null) found = go;
        }
        if (found == null) throw new ArgumentException("no active object named " + name);
        return found;
    }

    /// <summary>What the screen shows: "name: text" for every active Text or InputField that is not
    /// empty, "name: fill 0.42" for every active Image not filled whole, "[name]" for every active
    /// Button ("[name -]" when it is not interactable), "[name on]" or "[name off]" for every active
    /// Toggle, and "[name]" for every other object that takes touches (cards, fighters, sections,
    /// bag slots).</summary>
    public static string Show(Scene scene)
    {
        StringBuilder screen = new StringBuilder();
        foreach (GameObject go in Active(scene.root.transform))
        {
            Text text = go.GetComponent<Text>();
            InputField input = go.GetComponent<InputField>();
            string shown = text != null ? text.text : input != null ? input.text : null;
            if (!string.IsNullOrEmpty(shown)) screen.AppendLine(go.name + ": " + shown.Replace("\n", " "));
            Image image = go.GetComponent<Image>();
            if (image != null && image.fillAmount != 1f) screen.AppendLine(go.name + ": fill " + image.fillAmount.ToString("0.00", CultureInfo.InvariantCulture));
            Button button = go.GetComponent<Button>();
            Toggle toggle = go.GetComponent<Toggle>();
            if (button != null) screen.AppendLine("[" + go.name + (button.interactable ? "]" : " -]"));
            else if (toggle != null) screen.AppendLine("[" + go.name + (toggle.isOn ? " on]" : " off]"));
            else if (go.GetComponent<IEventSystemHandler>() != null) screen.AppendLine("[" + go.name + "]");
        }
        return screen.ToString();
    }

    static IEnumerable<GameObject> Active(Transform parent)
    {
        if (!parent.gameObject.activeInHierarchy) yield break;
        yield return parent.gameObject;
        for (int i = 0; i < parent.childCount; i++)
            foreach (GameObject go in Active(parent.GetChild(i))) yield return go;
    }
}
