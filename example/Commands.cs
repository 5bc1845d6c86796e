using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

// Typed commands played as a player's input. NAME is an active object's name ("(Clone)" ignored,
// the newest wins), NAME:LABEL the newest one with a child, sibling or parent's sibling Text
// reading LABEL, NAME#N the N-th one in creation order. One frame runs after each command but wait.
public static class Commands
{
    public static void Run(string line, TextWriter output)
    {
        string[] w = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        if (w.Length == 0) return;
        string error;
        try { error = Do(w, output); }
        catch (Exception e) { Debug.LogException(e); error = "error: " + e.Message; }
        if (error != null) output.WriteLine(error);
        if (w[0] != "wait" && (error == null || error.StartsWith("error"))) Engine.Frame();
    }

    static string Do(string[] w, TextWriter output)
    {
        string arg = w[w.Length - 1], name = string.Join(" ", w.Skip(1).Take(w.Length - 2)), all = string.Join(" ", w.Skip(1));
        float v;
        bool num = float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out v);
        GameObject go;
        switch (w[0])
        {
            case "wait":
                if (!num) return "usage: wait SECONDS";
                Engine.Run(v);
                return null;
            case "show":
                foreach (GameObject g in Engine.Objects)
                    foreach (Text t in g.GetComponents<Text>())
                        if (t.isActiveAndEnabled) output.WriteLine(g.name + ": " + t.text.Replace("\n", " "));
                return null;
            case "click":
                return Send(all, null, ExecuteEvents.pointerClickHandler);
            case "pointer":
                string target = string.Join(" ", w.Skip(2));
                switch (w.Length > 2 ? w[1] : "")
                {
                    case "down": return Send(target, null, ExecuteEvents.pointerDownHandler);
                    case "up": return Send(target, null, ExecuteEvents.pointerUpHandler);
                    case "exit": return Send(target, null, ExecuteEvents.pointerExitHandler);
                    case "click": return Send(target, null, ExecuteEvents.pointerClickHandler);
                }
                return "usage: pointer down|up|exit|click NAME";
            case "toggle":
                Toggle toggle = (go = Find(name)) ? go.GetComponent<Toggle>() : null;
                if (!toggle || (arg != "on" && arg != "off")) return "no toggle " + name + " (toggle NAME on|off)";
                toggle.isOn = arg == "on";
                return null;
            case "slide":
                Slider slider = (go = Find(name)) ? go.GetComponent<Slider>() : null;
                if (!slider || !num) return "no slider " + name + " (slide NAME VALUE)";
                slider.value = v;
                return null;
            case "drag":
                if (!num) return "usage: drag NAME DX";
                PointerEventData drag = new PointerEventData(EventSystem.current) { delta = new Vector2(v, 0) };
                return Send(name, drag, ExecuteEvents.beginDragHandler) ?? Send(name, drag, ExecuteEvents.dragHandler)
                    ?? Send(name, drag, ExecuteEvents.endDragHandler);
            case "axis":
                if (!num || w.Length < 3) return "usage: axis NAME VALUE";
                Input.SetAxis(name, v);
                return null;
            case "button":
                if (w.Length < 3 || (arg != "on" && arg != "off")) return "usage: button NAME on|off";
                Input.SetButton(name, arg == "on");
                return null;
            case "mouse":
                float x, y;
                if (w.Length != 3 || !float.TryParse(w[1], NumberStyles.Float, CultureInfo.InvariantCulture, out x) || !num) return "usage: mouse X Y";
                y = v;
                Input.mousePosition = new Vector3(x, y, 0);
                Input.SetMouseButton(0, true);
                Engine.Frame();
                Input.SetMouseButton(0, false);
                return null;
        }
        return "unknown command: " + w[0];
    }

    static string Send<T>(string name, PointerEventData data, ExecuteEvents.EventFunction<T> f) where T : IEventSystemHandler
    {
        GameObject go = Find(name);
        if (!go) return "no active object " + name;
        ExecuteEvents.Execute(go, data ?? new PointerEventData(EventSystem.current), f);
        return null;
    }

    static GameObject Find(string name)
    {
        string label = null;
        int nth = 0, colon = name.IndexOf(':'), hash = name.LastIndexOf('#');
        if (colon > 0) { label = name.Substring(colon + 1); name = name.Substring(0, colon); }
        else if (hash > 0 && int.TryParse(name.Substring(hash + 1), out nth)) name = name.Substring(0, hash);
        GameObject found = null;
        foreach (GameObject go in Engine.Objects)
        {
            if (!go.activeInHierarchy || go.name.Replace("(Clone)", "") != name || (label != null && !Labelled(go, label))) continue;
            found = go;
            if (--nth == 0) return go;
        }
        return nth > 0 ? null : found;
    }

    static bool Labelled(GameObject go, string label)
    {
        foreach (Transform near in new[] { go.transform, go.transform.parent, go.transform.parent?.parent })
            if (near != null)
                foreach (Transform child in near)
                {
                    Text t = child.GetComponent<Text>();
                    if (t && t.text == label) return true;
                }
        return false;
    }
}
