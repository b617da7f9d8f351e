// The host's part: plays the Unity player (builds the scene, runs the loop) and the headset's
// inputs (touch, air-tap, focus, hands, QR codes), and the editor's inspector (set, get, call,
// show). After each command it runs at least 0.5 s of the player clock and prints what changed.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using LitJson;
using Microsoft.MixedReality.Toolkit.UI;
using Microsoft.MixedReality.Toolkit.Utilities.Solvers;
using QRTracking;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using VallezaFramework;

public class Player
{
    /// <summary>
    /// Instance members of any visibility, so set, get and call reach private fields and methods
    /// the way the inspector does; static members are never found.
    /// </summary>
    private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
    private readonly TextWriter output;
    private readonly SceneBuilder scene;
    /// <summary>
    /// Snapshot taken at the previous report; Report compares the new snapshot against it and then
    /// replaces it.
    /// </summary>
    private Dictionary<string, string> last = new Dictionary<string, string>();
    /// <summary>
    /// Stays false until the first report ends, so that report lists no entities, while later
    /// reports list a newly appearing shown entity.
    /// </summary>
    private bool started;

    public Player(TextWriter output, string storagePath, string cloudPlatformUrl)
    {
        this.output = output;
        PlayerLoop.Reset();
        Application.persistentDataPath = storagePath;
        // Log lines and audio changes go to the same writer as the reports, prefixed so they can
        // be told apart in the transcript.
        Debug.Sink = line => output.WriteLine("log: " + line);
        AudioSource.Changed = (source, change) => output.WriteLine("audio: " + source.name + " " + change);
        // The scene has to be built before the following lookup, which finds the tool-tip
        // component that SceneBuilder creates and sends it InitToolTipObj.
        scene = new SceneBuilder(cloudPlatformUrl);
        // The editor's authoring step that the saved scene would hold.
        UnityEngine.Object.FindObjectOfType<DeviceToolTipSceneComponent>().gameObject.SendMessage("InitToolTipObj");
    }

    /// <summary>Plays the first frames: the framework starts.</summary>
    public void Start()
    {
        // Half a second of frames lets the framework start; the first report then prints every
        // shown view and Env's transform but no entity list.
        RunFor(0.5);
        Report();
    }

    public bool Quitting => Application.isQuitting;

    /// <summary>Runs one command line; false once the app has ended.</summary>
    public bool Execute(string line)
    {
        // A null separator splits on any whitespace, so a blank or all-space line runs no frames
        // and prints no report.
        string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return true;
        try
        {
            // The raw line is passed along because set takes its value from it, keeping inner
            // spaces.
            Run(words, line);
        }
        catch (Exception e)
        {
            // Any failure, including a missing word that indexes past the array, becomes one error
            // line; reflection wraps exceptions from invoked methods in TargetInvocationException,
            // so the inner message is the one shown.
            output.WriteLine("error: " + (e is TargetInvocationException t ? t.InnerException : e).Message);
        }
        // Frames still run after an error; after quit no frames run, but the final changes are
        // still reported before false tells the caller to stop.
        if (!Application.isQuitting) RunFor(0.5);
        Report();
        if (Application.isQuitting) output.WriteLine("the app has ended");
        return !Application.isQuitting;
    }

    private void Run(string[] w, string line)
    {
        switch (w[0])
        {
            case "press":
                // Press and release happen with no frame in between; Execute's half second then
                // runs after the release.
                var button = Find(w[1]).GetComponent<PressableButtonHoloLens2>();
                button.TouchPress();
                button.TouchRelease();
                break;
            case "hold":
                var held = Find(w[1]).GetComponent<PressableButtonHoloLens2>();
                held.TouchPress();
                // Frames run while the button stays pressed, so hold Btn 2 keeps it down for two
                // seconds of player time before the release.
                RunFor(Number(w[2]));
                held.TouchRelease();
                break;
            case "tap":
                Find(w[1]).GetComponent<Interactable>().AirTap();
                break;
            case "focus":
            case "unfocus":
                Find(w[1]).GetComponent<Interactable>().SetFocus(w[0] == "focus");
                break;
            case "hand":
                // Every palm-up constraint in the scene receives the event; up fires
                // first-hand-detected, and any other word fires last-hand-lost.
                foreach (var hand in DataFrameComponent.Hierarchy_GetAllObjectsInScene<HandConstraintPalmUp>())
                    (w[1] == "up" ? hand.OnFirstHandDetected : hand.OnLastHandLost).Invoke();
                break;
            case "qr":
                var manager = QRCodesManager.Instance;
                // Arguments are the content, x, y, z and a yaw in degrees, so the pose can only
                // turn about the vertical axis.
                if (!manager.See(w[1], new Vector3(Number(w[2]), Number(w[3]), Number(w[4])), Quaternion.Euler(0, Number(w[5]), 0)))
                    output.WriteLine("the code is not seen: QR tracking is off");
                break;
            case "wait":
                RunFor(Number(w[1]));
                break;
            case "set":
                Component target = ComponentNamed(w[1]);
                Type type = MemberType(target, w[2]);
                // The value is everything after the member name: find the component name, then the
                // first member name after it, and trim the rest; set Foo label  hello world gives
                // the text hello world with its inner space kept.
                string text = line.Substring(line.IndexOf(w[2], line.IndexOf(w[1], StringComparison.Ordinal) + w[1].Length, StringComparison.Ordinal) + w[2].Length).Trim();
                SetMember(target, w[2], Convert(text, type));
                break;
            case "get":
                output.WriteLine(w[1] + "." + w[2] + " = " + Format(GetMember(ComponentNamed(w[1]), w[2])));
                break;
            case "call":
                // Each argument after the method name is one word, so call arguments cannot
                // contain spaces.
                Call(ComponentNamed(w[1]), w[2], w.Skip(3).ToArray());
                break;
            case "show":
                Show(Find(w[1]).transform, "");
                break;
            case "quit":
                Application.Quit();
                break;
            default:
                output.WriteLine("unknown command: " + w[0]);
                break;
        }
    }

    public void RunFor(double seconds)
    {
        // Steps whole frames until the elapsed milliseconds reach the request, so a partial frame
        // rounds up: with 20 ms frames, 0.5 s is 25 steps and 0.01 s is one; zero seconds steps
        // nothing, and quitting stops the loop early.
        for (int ms = 0; ms < seconds * 1000 && !Application.isQuitting; ms += PlayerLoop.FrameMilliseconds) PlayerLoop.Step();
    }

    /// <summary>
    /// Invariant culture makes 0.5 parse the same under any locale; bad text throws, and Execute
    /// reports it.
    /// </summary>
    private static float Number(string text) => float.Parse(text, CultureInfo.InvariantCulture);

    /// <summary>The active object of that name or path; else a hidden one in the scene; else a prefab.</summary>
    public GameObject Find(string name)
    {
        // Active objects are tried first; then a name such as Panel/Child/Leaf is split once into
        // Panel and Child/Leaf, and the first scene object named Panel holding that child path
        // wins; last comes a GameObject asset registered under the whole name.
        GameObject found = GameObject.Find(name);
        if (found != null) return found;
        string[] parts = name.Split('/', 2);
        foreach (var go in PlayerLoop.SceneObjects())
            if (go.name == parts[0] && (parts.Length == 1 || go.transform.Find(parts[1]) != null))
                return parts.Length == 1 ? go : go.transform.Find(parts[1]).gameObject;
        if (scene.Assets.TryGetValue(name, out var asset) && asset is GameObject prefab) return prefab;
        throw new ArgumentException("no object named " + name);
    }

    /// <summary>
    /// Matches the short type name only and takes the first hit, so when several objects carry the
    /// same type, only that first one is reachable by set, get and call.
    /// </summary>
    private static Component ComponentNamed(string typeName) =>
        PlayerLoop.SceneComponents(true).FirstOrDefault(c => c.GetType().Name == typeName)
        ?? throw new ArgumentException("no component " + typeName + " in the scene");

    /// <summary>
    /// Takes the first instance member of that name; the three helpers below read and write it as a
    /// field when it is one, and otherwise as a property.
    /// </summary>
    private static MemberInfo Member(object target, string name) =>
        target.GetType().GetMember(name, Members).FirstOrDefault() ?? throw new ArgumentException("no member " + name);

    private static Type MemberType(object target, string name) =>
        Member(target, name) is FieldInfo f ? f.FieldType : ((PropertyInfo)Member(target, name)).PropertyType;

    private static object GetMember(object target, string name) =>
        Member(target, name) is FieldInfo f ? f.GetValue(target) : ((PropertyInfo)Member(target, name)).GetValue(target);

    private static void SetMember(object target, string name, object value)
    {
        if (Member(target, name) is FieldInfo f) f.SetValue(target, value);
        else ((PropertyInfo)Member(target, name)).SetValue(target, value);
    }

    /// <summary>Text, numbers, booleans, enums, "x,y,z", object or asset names, comma-separated names for a list.</summary>
    private object Convert(string text, Type type)
    {
        // Checks run in this order, so strings pass unchanged and enums parse by member name
        // before the broader cases are tried.
        if (type == typeof(string)) return text;
        if (type.IsEnum) return Enum.Parse(type, text);
        if (type == typeof(Vector3))
        {
            // The x,y,z text is split on commas; fewer than three numbers throws, and extra ones
            // are ignored.
            float[] v = text.Split(',').Select(Number).ToArray();
            return new Vector3(v[0], v[1], v[2]);
        }
        // Primitives such as int, float and bool convert with invariant culture, so true or 1.5
        // read the same everywhere.
        if (type.IsPrimitive) return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        if (type == typeof(GameObject)) return Find(text);
        if (typeof(Component).IsAssignableFrom(type)) return Find(text).GetComponent(type);
        // Materials, clips and configurations are looked up only by the name SceneBuilder
        // registered them under.
        if (typeof(UnityEngine.Object).IsAssignableFrom(type)) return scene.Assets.TryGetValue(text, out var asset) ? asset : throw new ArgumentException("no asset " + text);
        if (typeof(IList).IsAssignableFrom(type) && type.IsGenericType)
        {
            var list = (IList)Activator.CreateInstance(type);
            // Each comma-separated item is trimmed and converted to the element type, so a
            // List<string> given a, b holds two strings, and a list of GameObjects resolves each
            // name through Find.
            foreach (var item in text.Split(',')) list.Add(Convert(item.Trim(), type.GetGenericArguments()[0]));
            return list;
        }
        throw new ArgumentException("cannot give a " + type.Name + " from text");
    }

    /// <summary>Calls the method as the inspector would; an awaited result is waited for on the player loop and printed.</summary>
    private void Call(Component target, string name, string[] args)
    {
        // The first method with that name and argument count is chosen; each word is converted to
        // its parameter's type.
        MethodInfo method = target.GetType().GetMethods(Members).FirstOrDefault(m => m.Name == name && m.GetParameters().Length == args.Length)
            ?? throw new ArgumentException("no method " + name + " with " + args.Length + " arguments");
        object[] values = method.GetParameters().Select((p, i) => Convert(args[i], p.ParameterType)).ToArray();
        object result = method.Invoke(target, values);
        if (result == null) return;
        // A result with an IsCompleted property is treated as awaitable: the loop steps one frame
        // at a time until it completes, 3000 frames pass or the app quits, and GetResult then
        // yields the value, or null for a plain task, which prints nothing.
        PropertyInfo completed = result.GetType().GetProperty("IsCompleted");
        if (completed != null)
        {
            for (int frames = 0; !(bool)completed.GetValue(result) && frames < 3000 && !Application.isQuitting; frames++) PlayerLoop.Step();
            object awaiter = result.GetType().GetMethod("GetAwaiter").Invoke(result, null);
            result = awaiter.GetType().GetMethod("GetResult").Invoke(awaiter, null);
            if (result == null) return;
        }
        // Strings and primitives print as they are; other results print as LitJson JSON.
        output.WriteLine(name + " returned " + (result is string || result.GetType().IsPrimitive ? result : JsonMapper.ToJson(result)));
    }

    private void Show(Transform t, string indent)
    {
        string transform = "position " + t.localPosition + " rotation " + t.localEulerAngles + " scale " + t.localScale;
        output.WriteLine(indent + t.name + (t.gameObject.activeSelf ? "" : " [hidden]") + "  " + transform);
        foreach (var c in t.GetComponents<Component>().Where(c => !(c is Transform)))
        {
            var values = new List<string>();
            // Walks from the component's own type up to, but not into, the Unity base classes,
            // collecting only the public members declared at each level, so inherited Unity
            // members such as enabled stay out of the listing.
            for (Type type = c.GetType(); type != typeof(MonoBehaviour) && type != typeof(Behaviour) && type != typeof(Component); type = type.BaseType)
            {
                foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
                    values.Add(f.Name + "=" + Format(f.GetValue(c)));
                foreach (var p in type.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
                    if (p.Name != "material" && p.GetIndexParameters().Length == 0)
                        values.Add(p.Name + "=" + Format(p.GetValue(c)));
            }
            output.WriteLine(indent + "  · " + c.GetType().Name + (values.Count > 0 ? ": " + string.Join(", ", values) : ""));
        }
        // Children include hidden ones; the parent filter keeps only direct children and excludes
        // t itself, and each level indents two more spaces.
        foreach (var child in t.GetComponentsInChildren<Transform>(true).Where(x => x.parent == t)) Show(child, indent + "  ");
    }

    /// <summary>
    /// Case order matters: Material precedes the general UnityEngine.Object case, whose boolean
    /// test prints a destroyed object as null; a material shows the blend, depth-write, queue and
    /// premultiply settings that SetMaterialRenderingMode writes.
    /// </summary>
    private static string Format(object value) => value switch
    {
        null => "null",
        string s => "\"" + s + "\"",
        Material m => m.name + " (color " + m.color + ", blend " + m.GetInt("_SrcBlend") + "/" + m.GetInt("_DstBlend") + ", zwrite " + m.GetInt("_ZWrite")
                      + ", queue " + m.renderQueue + (m.IsKeywordEnabled("_ALPHAPREMULTIPLY_ON") ? ", _ALPHAPREMULTIPLY_ON" : "") + ")",
        UnityEngine.Object o => o ? o.name : "null",
        InteractableEvent e => e.ReceiverType?.Name,
        IList list => "[" + string.Join(", ", list.Cast<object>().Select(Format)) + "]",
        float f => f.ToString(CultureInfo.InvariantCulture),
        _ => value.ToString()
    };

    /// <summary>Views, entities, texts and Env's transform, by key.</summary>
    private static Dictionary<string, string> Snapshot()
    {
        // Keys are view type names, entity names, full text paths and Env, each prefixed with its
        // kind so that Report can group them.
        var state = new Dictionary<string, string>();
        foreach (var view in ViewFrameComponent.Instance.Views) state["view " + view.GetType().Name] = view.gameObject.activeSelf ? "shown" : "hidden";
        // The filter skips entries that are null or destroyed.
        foreach (var entity in EntityFrameComponent.Instance.Entities.Where(e => e))
            state["entity " + entity.entityName] = entity.gameObject.activeSelf ? "shown" : "hidden";
        foreach (var c in PlayerLoop.SceneComponents(true))
            if (c is Text || c is TMP_Text) state["text " + PathOf(c.transform)] = c is Text ui ? ui.text : ((TMP_Text)c).text;
        EntityItem env = EntityFrameComponent.Instance.GetEntity("Env");
        // Env is recorded with its world position and rotation but its local scale, plus its
        // parent's name.
        if (env) state["Env"] = "position " + env.transform.position + ", rotation " + env.transform.eulerAngles + ", scale " + env.transform.localScale
                                + ", parent " + (env.transform.parent == null ? "none" : env.transform.parent.name);
        return state;
    }

    private static string PathOf(Transform t) => t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;

    /// <summary>Prints what changed since the last report.</summary>
    private void Report()
    {
        Dictionary<string, string> now = Snapshot();
        // A view missing from the last snapshot counts as hidden, so the first report prints each
        // shown view and later reports print every change.
        foreach (var pair in now.Where(p => p.Key.StartsWith("view ")))
            if (last.GetValueOrDefault(pair.Key, "hidden") != pair.Value) output.WriteLine(pair.Key + " " + pair.Value);
        foreach (var change in new[] { "shown", "hidden" })
        {
            // An entity is listed under its new state when that differs from the last one; once
            // started is set, a newly appearing entity counts as previously hidden, so it is
            // listed only if shown.
            var names = now.Where(p => p.Key.StartsWith("entity ") && p.Value == change && last.GetValueOrDefault(p.Key, started ? "hidden" : change) != change)
                .Select(p => p.Key.Substring(7)).ToList();
            if (names.Count > 0) output.WriteLine("entities " + change + ": " + string.Join(", ", names));
        }
        foreach (var pair in now.Where(p => p.Key.StartsWith("text ") || p.Key == "Env"))
            if (last.TryGetValue(pair.Key, out var old) ? old != pair.Value : pair.Key == "Env")
                output.WriteLine(pair.Key + ": " + (pair.Key == "Env" ? pair.Value : "\"" + old + "\" -> \"" + pair.Value + "\""));
        last = now;
        started = true;
    }
}
