/*
 * Runs the game from the console. Main switches output to UTF-8 so the labels print, starts setup,
 * advances one frame, and then passes each input line to Run until the engine asks to quit or
 * input ends. Run splits a line into a command and one argument, dispatches it, and steps one
 * frame after the commands that act on the game. Pointer, Type and Call resolve their targets and
 * report failures as text, while Show and Describe print the active hierarchy with the state of
 * its texts and controls.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The start: loads the start menu and runs the frames, reading one typed command a line for the
/// input and output that the engine and the screen would give.
/// </summary>
public static class Program
{
    public static void Main()
    {
        Console.OutputEncoding = Encoding.UTF8;
        GameSetup.Start();
        // One frame passes before the first command is read.
        Engine.Advance(Engine.FrameLength);
        string line;
        // ReadLine returns null at the end of input, which also ends the loop.
        while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
        {
            string result = Run(line);
            if (result.Length > 0)
            {
                Console.WriteLine(result);
            }
        }
    }

    /// <summary>Runs one command and the frame after it; returns what it prints.</summary>
    public static string Run(string line)
    {
        // A line gives at most two parts: the command word, and the rest of the line as one
        // argument.
        string[] parts = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        if (parts.Length == 0)
        {
            // A blank line prints nothing and steps no frame.
            return string.Empty;
        }
        // The argument is trimmed again so that extra spaces between the command and the argument
        // do not reach it.
        string arg = parts.Length > 1 ? parts[1].Trim() : string.Empty;
        string result = string.Empty;
        switch (parts[0])
        {
            case "click": result = Pointer(arg, Engine.Click); break;
            case "down": result = Pointer(arg, Engine.PointerDown); break;
            case "enter": result = Pointer(arg, Engine.PointerEnter); break;
            case "exit": result = Pointer(arg, Engine.PointerExit); break;
            case "up": Engine.PointerUp(); break;
            case "mouse": Input.Click(); break;
            // The key name is parsed ignoring case, so "key space" gives KeyCode.Space; a name
            // that is not a KeyCode throws ArgumentException.
            case "key": Input.PressKey(Enum.Parse<KeyCode>(arg, true)); break;
            case "type": result = Type(arg); break;
            case "call": result = Call(arg); break;
            // wait reads seconds with a dot as the decimal mark, e.g. "wait 0.5", advances the
            // engine by that time, and skips the frame step below; show, quit and unknown commands
            // also return before it.
            case "wait": Engine.Advance(float.Parse(arg, CultureInfo.InvariantCulture)); return string.Empty;
            case "show": return Show(arg);
            case "quit": Application.Quit(); return string.Empty;
            default: return "unknown command: " + parts[0];
        }
        // Every other command, even one that reported a failure, is followed by one frame.
        Engine.Step();
        return result;
    }

    static string Pointer(string path, Func<GameObject, bool> send)
    {
        GameObject go = Engine.Lookup(path);
        if (go == null)
        {
            return "no object at " + path;
        }
        // The cover check runs only for active objects; an inactive one goes straight to send.
        GameObject cover = go.activeInHierarchy ? Engine.CoveredBy(go) : null;
        if (cover != null)
        {
            return path + " is covered by " + Engine.PathOf(cover.transform);
        }
        // A false return from send means that no component on the object took the event.
        return send(go) ? string.Empty : "nothing at " + path + " takes it";
    }

    static string Type(string arg)
    {
        // The first word is the path, and the rest becomes the field's text, or an empty string if
        // there is no rest; for example, "type A/B hello world" sets "hello world". Only the first
        // InputField is used.
        string[] parts = arg.Split(' ', 2);
        GameObject go = Engine.Lookup(parts[0]);
        InputField field = go == null ? null : go.GetComponents<InputField>().FirstOrDefault();
        if (field == null)
        {
            return "no input field at " + parts[0];
        }
        field.text = parts.Length > 1 ? parts[1] : string.Empty;
        return string.Empty;
    }

    /// <summary>Calls a public method of the first live component of that type, as an inspector button does.</summary>
    static string Call(string arg)
    {
        string[] parts = arg.Split(' ', 2);
        string[] typeAndMethod = parts[0].Split('.');
        // The search includes inactive objects, compares only the short type name, and takes the
        // first match across the roots in order.
        MonoBehaviour target = Engine.Roots.SelectMany(r => r.GetComponentsInChildren<MonoBehaviour>(true))
            .FirstOrDefault(c => c.GetType().Name == typeAndMethod[0]);
        if (target == null)
        {
            return "no component " + typeAndMethod[0];
        }
        // The method is picked by name and by arity: one parameter when an argument was given,
        // none otherwise. Among overloads with that arity, the first one found wins.
        var method = target.GetType().GetMethods().FirstOrDefault(m => m.Name == typeAndMethod[1] && m.GetParameters().Length == (parts.Length > 1 ? 1 : 0));
        if (method == null)
        {
            return "no method " + parts[0];
        }
        // The argument text is converted to the parameter's type using the invariant culture, e.g.
        // "1.5" to a float.
        object[] args = parts.Length > 1 ? new object[] { Convert.ChangeType(parts[1], method.GetParameters()[0].ParameterType, CultureInfo.InvariantCulture) } : null;
        Engine.Guard(() => method.Invoke(target, args));
        return string.Empty;
    }

    /// <summary>The screen: the active objects under the path with their texts and button states.</summary>
    public static string Show(string path)
    {
        StringBuilder sb = new StringBuilder();
        if (path.Length == 0)
        {
            // With no path, every active root is printed at depth 0.
            foreach (GameObject root in Engine.Roots.Where(r => r.activeInHierarchy))
            {
                Describe(root.transform, root.name, 0, sb);
            }
            return sb.ToString().TrimEnd();
        }
        GameObject go = Engine.Lookup(path);
        // An inactive object is reported as not shown.
        if (go == null || !go.activeInHierarchy)
        {
            return "nothing shown at " + path;
        }
        Describe(go.transform, path, 0, sb);
        return sb.ToString().TrimEnd();
    }

    static void Describe(Transform t, string label, int depth, StringBuilder sb)
    {
        // An inactive object hides its whole subtree.
        if (!t.gameObject.activeInHierarchy)
        {
            return;
        }
        // Each level adds two spaces of indent.
        sb.Append(new string(' ', depth * 2)).Append(label);
        // Components add tags in their order. These are: non-empty text with newlines escaped;
        // buttons with a disabled mark and their local x and y; toggle state; input text; and
        // images, groups and audio only when fill or alpha is below 1 or the audio is playing.
        foreach (Component c in t.gameObject.GetComponents<Component>())
        {
            switch (c)
            {
                case Text text when text.text.Length > 0: sb.Append(" \"").Append(text.text.Replace("\n", "\\n")).Append('"'); break;
                case Button button:
                    sb.Append(button.IsInteractable() ? " [button" : " [button, disabled").Append(" at ")
                      .Append(((Vector2)t.localPosition).ToString()).Append(']');
                    break;
                case Toggle toggle: sb.Append(toggle.isOn ? " [toggle on]" : " [toggle off]"); break;
                case InputField input: sb.Append(" [input \"").Append(input.text).Append("\"]"); break;
                case Image image when image.fillAmount < 1: sb.Append(" [fill ").Append(image.fillAmount.ToString("0.00", CultureInfo.InvariantCulture)).Append(']'); break;
                case CanvasGroup group when group.alpha < 1: sb.Append(" [alpha ").Append(group.alpha.ToString("0.00", CultureInfo.InvariantCulture)).Append(']'); break;
                case AudioSource audio when audio.isPlaying:
                    sb.Append(" [playing ").Append(audio.clip.name)
                      .Append(audio.volume < 1 ? ", volume " + audio.volume.ToString("0.00", CultureInfo.InvariantCulture) : "").Append(']');
                    break;
            }
        }
        sb.AppendLine();
        foreach (Transform child in t)
        {
            // Each child is labelled with the name returned by Engine.PathName and printed one
            // level deeper.
            Describe(child, Engine.PathName(child), depth + 1, sb);
        }
    }
}
