// The start (Unity's part): the user's input, one command a line, as the program reads it and the tests send it.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public static class Commands
{
    /// <summary>Seconds of frames that the last command ("wait S") asks for before the next one; the host resets it.</summary>
    public static float Wait;

    static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

    /// <summary>Runs one command; returns what it prints ("" for nothing):
    /// PATH METHOD [ARG] | set PATH VALUE | mouse X Y down|move|up | scroll D | wait SECONDS | screen | quit.</summary>
    public static string Run(string line)
    {
        var p = (line ?? "").Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        if (p.Length == 0) return "";
        switch (p[0])
        {
            case "set":
                return p.Length < 2 ? "usage: set PATH VALUE" : Set(p[1], p.Length > 2 ? p[2] : "");
            case "mouse":
            {
                var q = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (q.Length != 4 || !float.TryParse(q[1], NumberStyles.Float, Inv, out float x)
                    || !float.TryParse(q[2], NumberStyles.Float, Inv, out float y) || !new[] { "down", "move", "up" }.Contains(q[3]))
                    return "usage: mouse X Y down|move|up";
                UnityEngine.Input.SetMousePosition(new Vector3(x, y, 0f));
                if (q[3] != "move") UnityEngine.Input.SetMouseButton(0, q[3] == "down");
                return "";
            }
            case "scroll":
                if (p.Length != 2 || !float.TryParse(p[1], NumberStyles.Float, Inv, out float d)) return "usage: scroll D";
                UnityEngine.Input.SetScrollWheel(d);
                return "";
            case "wait":
                if (p.Length != 2 || !float.TryParse(p[1], NumberStyles.Float, Inv, out float s)) return "usage: wait SECONDS";
                Wait = s;
                return "";
            case "screen":
                return ScreenText();
            case "quit":
                Application.Quit();
                return "";
            default:
                return p.Length < 2 ? "unknown command: " + p[0] : Send(p[0], p[1], p.Length > 2 ? p[2] : null);
        }
    }

    /// <summary>Calls METHOD (public or private, with ARG converted to its parameter's type) on the first script that has it,
    /// on the object at PATH or else on its parents (a button's handler is on its view); "click" clicks a Button or Toggle.</summary>
    public static string Send(string path, string method, string arg)
    {
        var go = Scene.Find(path);
        if (!go) return "no object: " + path;
        if (!go.activeInHierarchy) return "not active: " + path;
        if (method == "click")
        {
            if (go.GetComponent<Button>() is Button b && b) { Call(b.onClick.Invoke); return ""; }
            if (go.GetComponent<Toggle>() is Toggle t && t) { Call(() => UserToggle(t, !t.isOn)); return ""; }
        }
        for (var tr = go.transform; tr != null; tr = tr.parent)
            foreach (var c in tr.GetComponents<MonoBehaviour>())
            {
                var m = FindMethod(c.GetType(), method, arg == null ? 0 : 1);
                if (m == null) continue;
                object[] args = Array.Empty<object>();
                if (arg != null)
                {
                    if (!TryConvert(arg, m.GetParameters()[0].ParameterType, out object v)) return "bad argument: " + arg;
                    args = new[] { v };
                }
                Call(() => m.Invoke(c, args));
                return "";
            }
        return "no method: " + method + " on " + path;
    }

    /// <summary>Changes the Toggle, Slider, InputField or Dropdown at PATH (or the first one below it) as a user would.</summary>
    public static string Set(string path, string value)
    {
        var go = Scene.Find(path);
        if (!go) return "no object: " + path;
        if (!go.activeInHierarchy) return "not active: " + path;
        Component control = Control(go, false) ?? Control(go, true);
        switch (control)
        {
            case Toggle t:
                bool on = value == "1" || value.Equals("true", StringComparison.OrdinalIgnoreCase) || value == "on";
                Call(() => UserToggle(t, on));
                return "";
            case Slider s:
                if (!float.TryParse(value, NumberStyles.Float, Inv, out float f)) return "bad value: " + value;
                Call(() => s.value = f);
                return "";
            case InputField i:
                Call(() => i.text = value);
                return "";
            case Dropdown d:
                if (!int.TryParse(value, NumberStyles.Integer, Inv, out int n)) return "bad value: " + value;
                Call(() => d.value = n);
                return "";
        }
        return "no control: " + path;
    }

    /// <summary>A user's click on a toggle: its value changes (firing onValueChanged), then its click handlers run.
    /// A toggle that is on in a group that allows no switch-off stays on.</summary>
    public static void UserToggle(Toggle t, bool on)
    {
        if (t.isOn == on) return;
        t.isOn = on;
        foreach (var c in t.GetComponents<ClickTrigger>()) c.Clicked(t.isOn);
    }

    /// <summary>"path: text" for every Text active in the hierarchy with some text, in hierarchy order (the stand-in's screen).</summary>
    public static string ScreenText()
    {
        var sb = new StringBuilder("--- screen ---\n");
        void Walk(GameObject g)
        {
            if (!g.activeSelf || Clipped(g)) return;
            foreach (var t in g.GetComponents<Text>())
                if (t.enabled && t.text.Length > 0)
                    sb.Append(Scene.PathOf(g.transform)).Append(": ").Append(t.text.Replace("\r", "").Replace("\n", "\\n")).Append('\n');
            for (int i = 0; i < g.transform.childCount; i++) Walk(g.transform.GetChild(i).gameObject);
        }
        foreach (var r in Scene.Roots) if (r) Walk(r);
        return sb.Append("--- end ---").ToString();
    }

    // A file list's viewport shows the rows inside its content, which FileItemMover sizes to 120 a file.
    static bool Clipped(GameObject g)
    {
        var item = g.GetComponent<ListItem>();
        var list = item ? g.GetComponentInParent<FileItemMover>() : null;
        return list && item.GetPosition() * 120 >= ((RectTransform)list.transform).sizeDelta.y;
    }

    static Component Control(GameObject go, bool below)
    {
        foreach (var type in new[] { typeof(Toggle), typeof(Slider), typeof(InputField), typeof(Dropdown) })
        {
            var c = below ? go.GetComponentInChildren(type) : go.GetComponent(type);
            if (c) return c;
        }
        return null;
    }

    // The scripts' own methods (not the engine's), the most derived first.
    static MethodInfo FindMethod(Type type, string name, int argCount)
    {
        for (var t = type; t != null && t.Assembly != typeof(MonoBehaviour).Assembly; t = t.BaseType)
        {
            var m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == argCount && !x.IsGenericMethodDefinition);
            if (m != null) return m;
        }
        return null;
    }

    static bool TryConvert(string s, Type type, out object value)
    {
        value = null;
        try
        {
            if (type == typeof(string)) value = s;
            else if (type == typeof(bool)) value = s == "1" || s.Equals("true", StringComparison.OrdinalIgnoreCase);
            else if (type.IsEnum) value = int.TryParse(s, out int n) ? Enum.ToObject(type, n) : Enum.Parse(type, s);
            else value = Convert.ChangeType(s, type, Inv);
            return true;
        }
        catch (Exception) { return false; }
    }

    // An exception in a handler is logged, as Unity does, and the frames go on.
    static void Call(Action a)
    {
        try { a(); }
        catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
        catch (Exception e) { Debug.LogException(e); }
    }
}
