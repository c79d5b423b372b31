// The host's part: reads typed commands (what the user did), one a line, and runs one frame of the player loop after each.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Commands name scene objects by a PATH (see Resolve) or by a script's type name (see FindScript).
/// A command that names something missing throws CommandError, which Run prints as one "error:"
/// line. Any other exception goes to Player.Report instead.
/// </summary>
public static class CommandReader
{
    /// <summary>Runs every command of the input; output goes to the console, as the scripts' own logs do.</summary>
    public static void Run(TextReader input)
    {
        string line;
        // Reads until end of input; each line is handled on its own, so a failing command does not
        // stop the ones after it.
        while ((line = input.ReadLine()) != null)
        {
            line = line.Trim();
            // Blank lines and lines starting with # are skipped entirely, so they cause no frame.
            if (line == "" || line.StartsWith("#")) continue;
            Console.WriteLine("> " + line);
            try { Execute(line); }
            catch (CommandError e) { Console.WriteLine("error: " + e.Message); }
            catch (Exception e) { Player.Report(e); }
            // Exactly one frame follows every executed command, even a failed or unknown one,
            // besides any frames the command runs itself (key, wait).
            Player.Frame();
        }
    }

    static void Execute(string line)
    {
        // The split is limited to three words, so the third keeps the rest of the line with its
        // spaces: "type X.txtNombre Juan Perez" gives words[2] = "Juan Perez". A command missing
        // its required path or value throws IndexOutOfRangeException, which Run passes to
        // Player.Report.
        var words = line.Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
        // Everything after the first space, used only by key, where several key names may follow.
        string rest = words.Length > 1 ? line.Substring(line.IndexOf(' ') + 1).Trim() : "";
        switch (words[0])
        {
            // click Script.Method [argument]; the argument is optional and may contain spaces.
            case "click": Click(words[1], words.Length > 2 ? words[2] : null); break;
            case "menu": Menu(words[1]); break;
            case "type": Type(words[1], words.Length > 2 ? words[2] : ""); break;
            // The value is the option's index, not its text.
            case "pick": Use<Dropdown>(words[1], d => d.value = int.Parse(words[2])); break;
            // Any word other than exactly "on" turns the toggle off.
            case "toggle": Use<Toggle>(words[1], t => t.isOn = words[2] == "on"); break;
            // The button is selected first, then its onClick listeners are invoked directly,
            // without any pointer event.
            case "press": Use<Button>(words[1], b => { b.Select(); b.onClick.Invoke(); }); break;
            case "key":
                // Each name is parsed case-insensitively as a KeyCode ("key tab" gives
                // KeyCode.Tab). The keys are held for one frame, then Hold with no keys releases
                // them before Run's own frame.
                Input.Hold(rest.Split(' ').Select(k => (KeyCode)Enum.Parse(typeof(KeyCode), k, true)).ToArray());
                Player.Frame();
                Input.Hold();
                break;
            case "wait": Wait(); break;
            // Without a path, the listing starts at the MainScreen root.
            case "show": Show(words.Length > 1 ? Resolve(words[1]) : GameObject.Find("MainScreen"), 0); break;
            default: Console.WriteLine("error: unknown command " + words[0]); break;
        }
    }

    /// <summary>A scene button: calls that public method of the script, with its argument.</summary>
    static void Click(string target, string argument)
    {
        // The target must be "Script.Method". A name with no dot throws IndexOutOfRangeException,
        // and an unknown script throws CommandError from FindScript.
        var script = FindScript(target.Split('.')[0]);
        var method = script.GetType().GetMethod(target.Split('.')[1]) ?? throw new CommandError("no method " + target);
        var parameters = method.GetParameters();
        // Every parameter receives the same argument string converted to its type, so "click S.M
        // 3" passes 3 to an int parameter. For a method with no parameters the argument is
        // ignored.
        var arguments = parameters.Select(p => Convert.ChangeType(argument, p.ParameterType)).ToArray();
        // Reflection wraps the script's own exception in TargetInvocationException; it is
        // unwrapped so Player.Report sees the original.
        try { method.Invoke(script, arguments); }
        catch (System.Reflection.TargetInvocationException e) { Player.Report(e.InnerException); }
    }

    static void Menu(string option)
    {
        // Looks for the option under each menu object of menuPanel (mnuFull, mnuAuditoria,
        // mnuColegio). Option names repeat across menus, so only the copy active in the hierarchy
        // counts, which is the menu currently shown.
        var button = Resolve("MainScreen/MainArea/menuPanel").transform.Children()
            .Select(menu => menu.Find(option)).FirstOrDefault(b => b != null && b.gameObject.activeInHierarchy);
        if (button == null) { Console.WriteLine("error: no menu option " + option + " on screen"); return; }
        // menuOptionClick is invoked with no arguments, so the EventSystem selection set here is
        // all this code gives it about which option was chosen.
        EventSystem.current.SetSelectedGameObject(button.gameObject);
        FindScript("menuControl").GetType().GetMethod("menuOptionClick").Invoke(FindScript("menuControl"), null);
    }

    static void Type(string path, string text)
    {
        var go = Resolve(path);
        // A UIDropDownSearch receives the text in its child "InputField", which
        // MainScreenBuilder.Add creates. Any other object must carry an InputField itself.
        var field = go.GetComponent<UIDropDownSearch>() != null ? go.transform.Find("InputField").GetComponent<InputField>() : go.GetComponent<InputField>();
        // Usable prints its own error. A read-only field prints "read only", and nothing is typed
        // in either case.
        if (!Usable(field, path) || field.readOnly) { if (field != null && field.readOnly) Console.WriteLine("error: read only: " + path); return; }
        // The text is set between activation and deactivation, as typing into a focused field
        // would be.
        field.Select();
        field.ActivateInputField();
        field.text = text;
        field.DeactivateInputField();
    }

    static void Use<T>(string path, Action<T> action) where T : Selectable
    {
        // Resolve throws CommandError for a missing path; a missing component of type T is
        // reported by Usable.
        var control = Resolve(path).GetComponent<T>();
        if (Usable(control, path)) action(control);
    }

    static bool Usable(Selectable control, string path)
    {
        // Checks run in order: missing, then inactive in the hierarchy, then disabled or not
        // interactable. Only the first failing reason is printed, and true means none applied.
        string problem = control == null ? "no such control" : !control.gameObject.activeInHierarchy ? "not on screen"
            : !control.enabled || !control.interactable ? "not interactable" : null;
        if (problem != null) Console.WriteLine("error: " + problem + ": " + path);
        return problem == null;
    }

    /// <summary>Frames until no request, coroutine or timed wait is pending.</summary>
    static void Wait()
    {
        // Waits up to 20 seconds of wall-clock time, sleeping 2 ms before each frame. With nothing
        // pending it returns at once without a frame. Giving up prints a line but throws nothing.
        var clock = Stopwatch.StartNew();
        while (Player.Pending)
        {
            if (clock.Elapsed.TotalSeconds > 20) { Console.WriteLine("wait: gave up, still pending"); return; }
            System.Threading.Thread.Sleep(2);
            Player.Frame();
        }
    }

    static Component FindScript(string name)
    {
        // Searches every root's whole subtree depth-first and every component on it, matching the
        // simple type name without namespace. The first match wins.
        return Player.Roots.SelectMany(Subtree).SelectMany(g => g.GetComponents<Component>())
            .FirstOrDefault(c => c.GetType().Name == name) ?? throw new CommandError("no script " + name);
    }

    /// <summary>PATH: Script.field, then /child or /#N; or an absolute object path.</summary>
    public static GameObject Resolve(string path)
    {
        // Example: "IngresoOrden2.row/FilaSelected/Remove" reads public field row of
        // IngresoOrden2, then finds child FilaSelected and its child Remove. "#N" picks a child by
        // index instead, as in "Auditoria.pnlActual/#0".
        var parts = path.Split('/');
        GameObject current;
        // Only the first segment is tested for a dot. There, a field that does not exist or holds
        // null throws NullReferenceException rather than CommandError.
        if (parts[0].Contains('.'))
        {
            var script = FindScript(parts[0].Split('.')[0]);
            var value = script.GetType().GetField(parts[0].Split('.')[1]).GetValue(script);
            // A GameObject field is used as it is; a Component field gives its gameObject.
            current = value as GameObject ?? ((Component)value).gameObject;
        }
        else current = Player.Roots.FirstOrDefault(r => r.name == parts[0]);
        foreach (var part in parts.Skip(1))
        {
            // Once a name is not found the walk stops, and the whole path is reported in the
            // CommandError below.
            if (current == null) break;
            current = part.StartsWith("#") ? current.transform.GetChild(int.Parse(part.Substring(1))).gameObject : current.transform.Find(part)?.gameObject;
        }
        return current ?? throw new CommandError("no object at " + path);
    }

    static System.Collections.Generic.IEnumerable<GameObject> Subtree(GameObject go)
    {
        // Pre-order and lazy: the object first, then each child's subtree in child order.
        return new[] { go }.Concat(go.transform.Children().SelectMany(c => Subtree(c.gameObject)));
    }

    static System.Collections.Generic.IEnumerable<Transform> Children(this Transform t)
    {
        // Children are visited by index, from 0 to childCount - 1.
        return Enumerable.Range(0, t.childCount).Select(t.GetChild);
    }

    /// <summary>Prints the active objects, indented, with what each shows.</summary>
    static void Show(GameObject go, int depth)
    {
        // An inactive object is skipped together with its whole subtree. Each level is indented
        // two spaces.
        if (!go.activeInHierarchy) return;
        Console.WriteLine(new string(' ', 2 * depth) + go.name + Describe(go));
        foreach (var child in go.transform.Children()) Show(child.gameObject, depth + 1);
    }

    static string Describe(GameObject go)
    {
        var s = new StringBuilder();
        // Each component appends its own fragment in component order.
        foreach (var c in go.GetComponents<Component>())
        {
            switch (c)
            {
                // A Text's color is shown only when it is not black, and an Image's color (below)
                // only when not white.
                case Text t: s.Append(" \"" + t.text + "\"" + (t.color != Color.black ? " (" + t.color + ")" : "")); break;
                case InputField f: s.Append(" [" + f.text + "]" + (f.readOnly ? " (read only)" : "") + (f.isFocused ? " (focused)" : "")); break;
                // The selected option gets a leading *: with value 0, "{*SELECCIONE IVA | APLICA
                // IVA | NO APLICA IVA}".
                case Dropdown d: s.Append(" {" + string.Join(" | ", d.options.Select((o, i) => (i == d.value ? "*" : "") + o.text)) + "}"); break;
                case Toggle t: s.Append(t.isOn ? " [x]" : " [ ]"); break;
                case Button _: s.Append(" (button)"); break;
                case Image i:
                    if (i.color != Color.white) s.Append(" (" + i.color + ")");
                    if (i.sprite != null) s.Append(" image " + i.sprite.texture.width + "x" + i.sprite.texture.height);
                    break;
                case RawImage r: if (r.texture != null) s.Append(" texture " + r.texture.width + "x" + r.texture.height); break;
                case Animator a: s.Append(" animator: " + (a.state == "" ? "-" : a.state)); break;
            }
            // This applies to every Selectable, including those matched above, so a disabled
            // button reads "(button) (not interactable)".
            if (c is Selectable sel && (!sel.interactable || !sel.enabled)) s.Append(" (not interactable)");
        }
        return s.ToString();
    }

    /// <summary>A command that names what is not there.</summary>
    class CommandError : Exception
    {
        /// <summary>
        /// Caught by Run and printed as "error: " plus the message.
        /// </summary>
        public CommandError(string message) : base(message) { }
    }
}
