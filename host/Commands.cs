/*
 * Turns one typed line into an action on the built scene, in place of a mouse and screen. Objects
 * are looked up by name through EngineHost.Find. Every command except wait is followed by one
 * frame, so its effects are processed before the next line. The show command prints the active
 * scene objects' texts, inputs, buttons and sprites, followed by the board. wait runs its own
 * frames and returns nothing, and an unknown word returns the help text.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>The typed commands that stand in for mouse and screen. One frame runs after each.</summary>
public static class Commands
{
    public const string Help = "commands: show | click NAME | type NAME TEXT | press NAME | drag FROM TO | wait SECONDS | quit";

    public static string Run(string line)
    {
        // The line splits into at most three parts so that type keeps the spaces in its text. For
        // example, "type email a b" gives type, email and "a b".
        var parts = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        if (parts.Length == 0) return "";
        string output;
        switch (parts[0])
        {
            case "show": output = Show(); break;
            case "click": output = Click(Arg(parts, 1)); break;
            case "type": output = Type(Arg(parts, 1), parts.Length > 2 ? parts[2] : ""); break;
            case "press": output = Press(Arg(parts, 1)); break;
            case "drag": output = Board.Drag(Arg(parts, 1), Arg(parts, 2)); break;
            case "wait":
                // Parsing uses the invariant culture, so "0.5" is read with a dot whatever the
                // machine's locale.
                Game.Wait(float.Parse(Arg(parts, 1), CultureInfo.InvariantCulture));
                return "";
            default: return Help;
        }
        Game.Frame();
        return output;
    }

    /// <summary>
    /// A missing argument throws, with the help text as the message.
    /// </summary>
    static string Arg(string[] parts, int i) => i < parts.Length ? parts[i] : throw new ArgumentException(Help);

    static string Click(string name)
    {
        var go = EngineHost.Find(name, o => o.GetComponent<Button>() != null);
        if (go == null) return "no active button " + name;
        var button = go.GetComponent<Button>();
        // A button that is not interactable is reported rather than invoked.
        if (!button.interactable) return name + " cannot be pressed";
        button.onClick.Invoke();
        return "";
    }

    static string Type(string name, string text)
    {
        var go = EngineHost.Find(name, o => o.GetComponent<TMP_InputField>() != null);
        if (go == null) return "no active input field " + name;
        // Append adds to the field's current text rather than replacing it.
        go.GetComponent<TMP_InputField>().Append(text);
        return "";
    }

    static string Press(string name)
    {
        var go = EngineHost.Find(name);
        if (go == null) return "no active object " + name;
        // Every pointer-down handler on the object receives a fresh, empty event.
        foreach (var handler in go.GetComponents<IPointerDownHandler>()) handler.OnPointerDown(new PointerEventData());
        return "";
    }

    public static string Show()
    {
        var sb = new StringBuilder("scene " + EngineHost.sceneIndex + "\n");
        // Prefabs are excluded. Inactive objects are kept here only so that duplicate names can be
        // counted.
        var scene = EngineHost.Objects.Where(go => go != null && !EngineHost.IsPrefab(go)).ToList();
        var shown = scene.Where(go => go.activeInHierarchy).ToList();
        foreach (var go in shown)
        {
            // A name shared by more than one scene object gets its parent's name in front. For
            // example, each shop product's "title" prints as "Product2001/title".
            string name = scene.Count(o => o.name == go.name) > 1 && go.transform.parent != null ? go.transform.parent.name + "/" + go.name : go.name;
            foreach (var c in go.GetComponents<Component>())
            {
                switch (c)
                {
                    case TMP_Text t: sb.Append($"  {name}: {t.text}\n"); break;
                    case Text t: sb.Append($"  {name}: {t.text}\n"); break;
                    case TMP_InputField f: sb.Append($"  input {name}: \"{f.text}\"\n"); break;
                    case Button b: sb.Append($"  button {name}{(b.interactable ? "" : " (cannot be pressed)")}\n"); break;
                    // Images without a sprite are skipped. A fill amount prints only when it is
                    // not 1, as in "fill 0.40".
                    case Image i when i.sprite != null:
                        sb.Append($"  {name}: [{i.sprite.name}]{(i.fillAmount != 1 ? " fill " + i.fillAmount.ToString("0.00", CultureInfo.InvariantCulture) : "")}\n");
                        break;
                }
            }
        }
        sb.Append(Board.Show());
        return sb.ToString();
    }
}
