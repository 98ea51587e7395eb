// The host's part, which the engine and a scene file would play: builds the scene, runs frames and
// plays input events, one a line. No logic of the program lives here.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;
using Data.Json;
using UserInterface.Events;
using UserInterface.Facility;
using UserInterface.Facility.Timeline;
using UserInterface.Generic;
using UserInterface.Tab;
using Object = UnityEngine.Object;

/// <summary>
/// Main takes the sign-in answer file as args[0] and an optional command script as args[1], and
/// feeds the script to the host one line at a time; with no script it runs a single "dump", which
/// prints the whole object tree.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        // The whole text of the first file becomes the sign-in answer that the floor plan
        // controller receives as a TextAsset.
        var host = new Host(File.ReadAllText(args[0]));
        foreach (string line in args.Length > 1 ? File.ReadLines(args[1]) : new[] { "dump" })
            host.Run(line);
    }
}

/// <summary>
/// The constructor builds and activates the scene, then Run interprets one command line at a time
/// against it and writes an echo and any results to output.
/// </summary>
public class Host
{
    /// <summary>
    /// Seconds per frame for every Engine.Frame call here except "hold", which steps in 0.1 s
    /// frames so the hold length can be given in seconds.
    /// </summary>
    const float Step = 0.02f;
    /// <summary>
    /// Public so a caller can send the echo, the dumps and the hold button's message somewhere
    /// other than the console.
    /// </summary>
    public TextWriter output = Console.Out;

    public Host(string signInAnswer)
    {
        Engine.Reset();
        var canvas = new GameObject("Canvas");
        // The canvas stays inactive while children are added and fields are set, and it is
        // switched on only after the last SetField, so the components come alive with their
        // references already filled.
        canvas.SetActive(false);

        GameObject floorPlan = Add("FloorPlan", canvas, 800, 600);
        var start = floorPlan.AddComponent<FloorPlanController>();
        Engine.SetField(start, "m_SignInAnswer", new TextAsset(signInAnswer));
        Engine.SetField(start, "m_EntityContainer", Add("Entities", floorPlan).transform);
        Engine.SetField(start, "m_LabelContainer", Add("Labels", floorPlan).transform);
        Engine.SetField(start, "m_ContactPointController", Add("ContactPoints", floorPlan).AddComponent<ContactPointController>());

        // The timeline strip is 800 by 60 and placed 340 below the canvas centre; its rows are
        // added as children of this object.
        GameObject timelineObject = Add("Timeline", canvas, 800, 60, 0, -340);
        var timeline = timelineObject.AddComponent<TimelineController>();
        // One prefab serves every timeline button and is also handed to the timeline as its day
        // prefab.
        GameObject buttonPrefab = Resources.Load<GameObject>("Timeline/TimelineButton");
        (GameObject, ToggleGroup, List<TimelineButton>) Row(string name, int count, Func<int, string> label, Action<int> select)
        {
            // Row builds count toggle buttons under one new row object, all in the row's
            // ToggleGroup, and returns the row, the group and the buttons for the timeline's
            // fields.
            GameObject row = Add(name, timelineObject);
            var group = row.AddComponent<ToggleGroup>();
            var buttons = new List<TimelineButton>();
            for (int i = 0; i < count; i++)
            {
                // A for loop shares one variable across all iterations, so each listener needs its
                // own copy; without it every button would call select with count.
                int index = i;
                GameObject button = Object.Instantiate(buttonPrefab, row.transform);
                button.name = label(i);
                button.GetComponent<TimelineButton>().Initialize(group, label(i));
                // Only a switch to on calls select, so the button a ToggleGroup turns off does not
                // also fire.
                button.GetComponent<Toggle>().onValueChanged.AddListener(on => { if (on) select(index); });
                buttons.Add(button.GetComponent<TimelineButton>());
            }
            return (row, group, buttons);
        }
        var years = Row("Years", 3, i => "Y" + i, i => timeline.onSelect_Year(i));
        // Months are labelled with the current culture's short month name, and the timeline gets 1
        // to 12; the first button, for example, reads "Jan" in English and calls
        // OnSelect_Month(1).
        var months = Row("Months", 12, i => new DateTime(2000, i + 1, 1).ToString("MMM"), i => timeline.OnSelect_Month(i + 1));
        // The day row starts empty, so label and select are never called; the timeline gets its
        // container, its group and the prefab and can fill the row itself.
        var days = Row("Days", 0, null, null);
        // Hour buttons read "00" to "23" and pass 0 to 23.
        var hours = Row("Hours", 24, i => i.ToString("00"), i => timeline.onSelect_Hour(i));
        Button reset = Add("Reset", timelineObject).AddComponent<Button>();
        reset.onClick.AddListener(timeline.OnClick_Reset);
        Engine.SetField(timeline, "m_TimelineCanvasGroup", timelineObject.AddComponent<CanvasGroup>());
        Engine.SetField(timeline, "m_ResetButton", reset);
        Engine.SetField(timeline, "m_YearButtons", years.Item3);
        Engine.SetField(timeline, "m_YearContainer", years.Item1.transform);
        Engine.SetField(timeline, "m_YearToggleGroup", years.Item2);
        Engine.SetField(timeline, "m_MonthContainer", months.Item1.transform);
        Engine.SetField(timeline, "m_DayContainer", days.Item1.transform);
        Engine.SetField(timeline, "m_DayToggleGroup", days.Item2);
        Engine.SetField(timeline, "m_DayPrefab", buttonPrefab);
        Engine.SetField(timeline, "m_HourButtons", hours.Item3);
        // Three colours, as many as there are year buttons.
        Engine.SetField(timeline, "m_YearButtonColors", new[] { new Color(0f, 0f, 0f), new Color(0f, 0f, 0.6f), new Color(0.4f, 0f, 0.6f) });
        Engine.SetField(start, "m_Timeline", timeline);

        GameObject list = Add("FacilityList", canvas, 160, 400, -480, 0);
        GameObject folder = Object.Instantiate(Resources.Load<GameObject>("Tab/ListBoxItem_Facility_Folder"), list.transform);
        Engine.SetField(start, "m_FacilityFolder", folder.GetComponent<ListBoxItem_Facility_Folder>());
        ListBoxItem loose = ListBoxItem.Create(Resources.Load<GameObject>("Tab/ListBoxItem_Facility"), "Unfiled");
        loose.name = "Unfiled";
        loose.userData = new UserFacility { nameA = "Unfiled" };
        loose.transform.SetParent(list.transform, false);
        // The loose item is placed in the list by hand and given the list as its parent list, in
        // the same way as the folder instantiated into it.
        loose.GetComponent<DraggableListBoxItem>().parentList = list.transform;

        GameObject link = Add("LinkButton", canvas, 100, 20, 480, 280);
        Engine.SetField(link.AddComponent<ButtonLink>(), "m_Url", "https://example.org/help");
        link.AddComponent<Button>().onClick.AddListener(link.GetComponent<ButtonLink>().OnClick_Button);
        GameObject linkText = Add("LinkText", canvas, 150, 20, 480, 250);
        TextMeshProUGUI text = linkText.AddComponent<TextMeshProUGUI>();
        text.fontSize = 20f;
        // The text carries two link tags; the TMPLink added next is the component that handles
        // them.
        text.text = "<link=\"https://example.org/guide\">Guide</link> and <link=\"https://example.org/forum\">Forum</link>";
        linkText.AddComponent<TMPLink>();
        GameObject hold = Add("HoldButton", canvas, 100, 20, 480, 220);
        var onHold = new UnityEvent();
        // Writing to output lets a script's "hold" show in the transcript whether the button's
        // hold event fired.
        onHold.AddListener(() => output.WriteLine("held HoldButton"));
        Engine.SetField(hold.AddComponent<ButtonHoldEvent>(), "m_OnHold", onHold);
        Add("OnlyOn", canvas, 20, 20, 480, 190).AddComponent<Toggle_DisableInteract>();

        canvas.SetActive(true);
        Engine.Frame(Step);
        Engine.Frame(Step);
    }

    /// <summary>
    /// SetParent with false keeps the new object's local values; a width and height of zero leave
    /// it sizeless, and zero x and y centre it on the parent.
    /// </summary>
    static GameObject Add(string name, GameObject parent, float width = 0f, float height = 0f, float x = 0f, float y = 0f)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        go.transform.sizeDelta = new Vector2(width, height);
        go.transform.anchoredPosition = new Vector2(x, y);
        return go;
    }

    /// <summary>Object names joined by '/'; #N is the Nth child.</summary>
    public GameObject Find(string path)
    {
        // The first name must match a root from Engine.Roots, and each later one matches a child
        // that is not destroyed. A "#N" step indexes children directly, destroyed ones included.
        // First throws when nothing matches. "Canvas/Timeline/Hours/#3", for example, gives the
        // fourth hour button, "03".
        string[] names = path.Split('/');
        Transform found = Engine.Roots().First(r => r.name == names[0]).transform;
        foreach (string name in names.Skip(1))
            found = name.StartsWith("#") ? found.GetChild(int.Parse(name.Substring(1)))
                : found.Cast<Transform>().First(c => c.name == name && !c.destroyed);
        return found.gameObject;
    }

    /// <summary>The first object from go upwards that handles T, as the event system finds it.</summary>
    static GameObject Handler<T>(GameObject go)
    {
        // Walking stops past the top parent and gives null, which Each then ignores.
        for (Transform t = go.transform; t != null; t = t.parent)
            if (t.gameObject.GetComponents<T>().Length > 0) return t.gameObject;
        return null;
    }

    static void Each<T>(GameObject go, Action<T> call)
    {
        // A null object calls nothing; otherwise every component of type T on it receives the
        // call.
        if (go != null) foreach (T handler in go.GetComponents<T>()) call(handler);
    }

    /// <summary>
    /// The invariant culture makes "1.5" parse the same on every machine, whatever its locale.
    /// </summary>
    static float F(string s) => float.Parse(s, System.Globalization.CultureInfo.InvariantCulture);

    public void Run(string line)
    {
        // Repeated spaces are ignored, and blank lines and lines starting with '#' return before
        // they are echoed or take a frame.
        string[] a = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (a.Length == 0 || a[0].StartsWith("#")) return;
        output.WriteLine("> " + line);
        // a[1] is an object path for every command except "frames", where it is a count; a command
        // given without a path gets a null object, so "dump" alone dumps every root.
        GameObject go = a[0] == "frames" || a.Length < 2 ? null : Find(a[1]);
        // The target's world position is the base for the pointer in click, drop and hold.
        Vector2 at = go == null ? Vector2.zero : (Vector2)go.transform.position;
        switch (a[0])
        {
            case "frames":
                for (int i = 0; i < int.Parse(a[1]); i++) Engine.Frame(Step);
                break;
            case "click":
                // The offset needs both numbers after the click count, so the count must also be
                // given. For example, "click Canvas/X 2 5 0" double-clicks five units to the right
                // of X.
                Input.mousePosition = at + (a.Length > 4 ? new Vector2(F(a[3]), F(a[4])) : Vector2.zero);
                var click = new PointerEventData { position = Input.mousePosition, clickCount = a.Length > 2 ? int.Parse(a[2]) : 1 };
                // The click goes to the nearest handler at or above the named object rather than
                // to whatever lies under the pointer, and every click handler on that object gets
                // the same event.
                Each<IPointerClickHandler>(Handler<IPointerClickHandler>(go), h => h.OnPointerClick(click));
                break;
            case "drag":
                // The arguments are dx, dy and an optional number of steps, 10 when it is left
                // out.
                Drag(go, new Vector2(F(a[2]), F(a[3])), a.Length > 4 ? int.Parse(a[4]) : 10, null);
                break;
            case "drop":
                GameObject target = Find(a[2]);
                // A drop moves from the source to the target in one step and calls the target's
                // drop handler before the source's end drag.
                Drag(go, (Vector2)target.transform.position - at, 1, target);
                break;
            case "hold":
                Input.mousePosition = at;
                GameObject held = Handler<IPointerDownHandler>(go);
                Each<IPointerDownHandler>(held, h => h.OnPointerDown(new PointerEventData { position = at }));
                // The hold length in seconds becomes 0.1 s frames, so "hold X 1.5" runs 15 frames,
                // and at frame 7 (15 / 2) the pointer moves by the offset when one is given.
                int frames = (int)Math.Round(F(a[2]) / 0.1f);
                for (int i = 0; i < frames; i++)
                {
                    if (i == frames / 2 && a.Length > 4) Input.mousePosition = at + new Vector2(F(a[3]), F(a[4]));
                    Engine.Frame(0.1f);
                }
                // Pointer up goes to the same object that got pointer down, at the pointer's
                // current position, which may have moved.
                Each<IPointerUpHandler>(held, h => h.OnPointerUp(new PointerEventData { position = Input.mousePosition }));
                break;
            case "call":
                // Methods only: no property setter, so a locked CanvasGroup stays locked.
                Component c = go.GetComponents<Component>().First(k => k.GetType().GetMethod(a[2])?.IsSpecialName == false);
                var m = c.GetType().GetMethod(a[2]);
                // At most one integer argument is passed, converted to the type of the method's
                // first parameter. For example, "call Canvas/Timeline OnSelect_Month 3" passes 3
                // as an int.
                m.Invoke(c, a.Length > 3 ? new[] { Convert.ChangeType(int.Parse(a[3]), m.GetParameters()[0].ParameterType) } : null);
                break;
            case "dump":
                // With a path, only that object's subtree is dumped.
                foreach (GameObject root in go != null ? new[] { go } : Engine.Roots()) Dump(root.transform, "");
                break;
        }
        // Every command that is not skipped ends with one more frame, so its effects are settled
        // before the next line runs.
        Engine.Frame(Step);
    }

    /// <summary>
    /// The drag starts at the object's own position. pointerDrag is the nearest drag handler
    /// upwards, and the begin, drag and end calls all go to that object. A drag of (100, 0) in 10
    /// steps, for example, moves 10 units per step, with one frame after each step.
    /// </summary>
    void Drag(GameObject go, Vector2 delta, int steps, GameObject dropTarget)
    {
        var ev = new PointerEventData { position = go.transform.position, pointerDrag = Handler<IDragHandler>(go) };
        Input.mousePosition = ev.position;
        Each<IBeginDragHandler>(ev.pointerDrag, h => h.OnBeginDrag(ev));
        for (int i = 0; i < steps; i++)
        {
            // Every step gets the same share of the delta, so the steps add up to delta apart from
            // float rounding.
            ev.delta = delta / steps;
            ev.position += ev.delta;
            Input.mousePosition = ev.position;
            Each<IDragHandler>(ev.pointerDrag, h => h.OnDrag(ev));
            Engine.Frame(Step);
        }
        if (dropTarget != null)
            Each<IDropHandler>(Handler<IDropHandler>(dropTarget), h => h.OnDrop(ev));
        Each<IEndDragHandler>(ev.pointerDrag, h => h.OnEndDrag(ev));
    }

    /// <summary>Names, texts, colours, positions, toggles and mesh sizes.</summary>
    void Dump(Transform t, string indent)
    {
        // Every dumped object must have a RectTransform, or the cast throws.
        var rect = (RectTransform)t;
        string line = indent + t.name + (t.gameObject.activeSelf ? "" : " (off)");
        // Offsets of 0.005 or less are left out, so float noise near zero prints nothing.
        if (rect.anchoredPosition.magnitude > 0.005f) line += " at " + rect.anchoredPosition;
        if (t.localEulerAngles.z != 0f) line += $" rot {t.localEulerAngles.z:0.#}";
        if (rect.sizeDelta.magnitude > 0f) line += " size " + rect.sizeDelta;
        foreach (Toggle toggle in t.gameObject.GetComponents<Toggle>())
            line += (toggle.isOn ? " [x]" : " [ ]") + (toggle.IsInteractable() ? "" : " locked");
        foreach (Button button in t.gameObject.GetComponents<Button>())
            line += button.IsInteractable() ? " button" : " button locked";
        foreach (Graphic g in t.gameObject.GetComponents<Graphic>())
        {
            if (!g.enabled) line += " hidden";
            // White is left out by comparing the colour's string form.
            if (g.color.ToString() != "#FFFFFFFF") line += " " + g.color;
            // Newlines become '|' so each object keeps to one output line.
            if (g is Text label && label.text != "") line += $" \"{label.text.Replace("\n", "|")}\"";
            if (g is TextMeshProUGUI tmp && tmp.text != "") line += $" \"{tmp.text.Replace("\n", "|")}\"";
            // The numbers are the vertex count and the triangle count, since every three indices
            // make one triangle.
            if (g is PolygonRenderer) line += $" mesh {g.mesh.vertices.Count}/{g.mesh.indices.Count / 3}";
        }
        output.WriteLine(line);
        // Children follow depth first, each level indented two more spaces.
        foreach (Transform child in t) Dump(child, indent + "  ");
    }
}
