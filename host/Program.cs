using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

// Host example: starts at the logo scene, runs frames in real time and reads one command a line
// from standard input between frames (see README).
public static class Program
{
    static readonly BlockingCollection<string> commands = new BlockingCollection<string>();
    // The touches of the coming frames, one entry a frame (tap, drag, pinch).
    static readonly Queue<Touch[]> gesture = new Queue<Touch[]>();

    public static int Main(string[] args)
    {
        string server = "http://127.0.0.1:8284";
        ServerSettings settings = new ServerSettings();
        for (int i = 0; i + 1 < args.Length; i++)
        {
            if (args[i] == "--data") Application.persistentDataPath = args[++i];
            else if (args[i] == "--resources") Resources.Folder = args[++i];
            else if (args[i] == "--server") server = args[++i];
            else if (args[i] == "--server-version") settings.Version = args[++i];
            else if (args[i] == "--channel-minutes") settings.ChannelMinutes = int.Parse(args[++i]);
            else if (args[i] == "--social-id") Social.LocalUserId = args[++i];
        }
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        // Every request of the game goes to the game server stand-in, whatever address the game names.
        HttpClient.DefaultProxy = new WebProxy(server);
        settings.Tutorial = Array.IndexOf(args, "--tutorial") >= 0;
        if (Array.IndexOf(args, "--no-server") < 0) GameServer.Start(server, settings);
        UnityEngine.Debug.Verbose = Array.IndexOf(args, "--log") >= 0;
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null) commands.Add(line);
            commands.CompleteAdding();
        }) { IsBackground = true }.Start();

        Scenes.Install();
        Player.Start();
        Stopwatch clock = Stopwatch.StartNew();
        double wait_until = 0;
        while (!Application.QuitRequested)
        {
            double now = clock.Elapsed.TotalSeconds;
            if (gesture.Count > 0) Input.SetTouches(gesture.Dequeue());
            else if (now >= wait_until && commands.TryTake(out string command))
            {
                if (command.Trim() == "quit") break;
                wait_until = now + Run(command.Trim());
            }
            else if (now >= wait_until && commands.IsCompleted) break;
            Player.Frame();
            double ahead = Time.time - clock.Elapsed.TotalSeconds;
            if (ahead > 0) Thread.Sleep(TimeSpan.FromSeconds(ahead));
        }
        return 0;
    }

    // Runs one command; answers how many seconds to let pass before the next one.
    static double Run(string command)
    {
        string[] words = command.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return 0;
        try
        {
            switch (words[0])
            {
                case "wait": return double.Parse(words[1], CultureInfo.InvariantCulture);
                case "screen": Screen(); return 0;
                case "call": Call(words[1], words.Skip(2).ToArray()); return 0;
                case "type": Type(words[1], command.Substring(command.IndexOf(words[1]) + words[1].Length).Trim()); return 0;
                case "tap": Tap(command.Substring(4).Trim()); return 0;
                case "drag": Drag(words.Skip(1).Select(F).ToArray()); return 0;
                case "pinch": Pinch(words.Skip(1).Select(F).ToArray()); return 0;
                case "key": Input.PressKey(Enum.Parse<KeyCode>(words[1])); return 0;
                case "pause": Send("OnApplicationFocus", false); Send("OnApplicationPause", true); return 0;
                case "resume": Send("OnApplicationPause", false); Send("OnApplicationFocus", true); return 0;
                default: Console.WriteLine("unknown command: " + words[0]); return 0;
            }
        }
        catch (Exception e)
        {
            Console.WriteLine("error: " + (e is TargetInvocationException t ? t.InnerException : e));
            return 0;
        }
    }

    // A Vector3 argument written x,y,z.
    static object Point(string xyz)
    {
        float[] v = xyz.Split(',').Select(F).ToArray();
        return new Vector3(v[0], v[1], v[2]);
    }

    static float F(string word) { return float.Parse(word, CultureInfo.InvariantCulture); }

    // A finger down and up on the named object (the raycast hit): a widget's press, a toggle's flip, a
    // map's tap; the touch is at the object's screen position.
    static void Tap(string name)
    {
        GameObject target = Player.Roots().SelectMany(r => r.GetComponentsInChildren<Transform>()).Select(t => t.gameObject).FirstOrDefault(go => go.name == name);
        if (target == null) { Console.WriteLine("no object " + name); return; }
        Toggle toggle = target.GetComponent<Toggle>();
        if (toggle != null && toggle.interactable) toggle.isOn = !toggle.isOn;
        EventSystem.current.Tap(target);
        Vector2 p = RectTransformUtility.WorldToScreenPoint(null, target.transform.position);
        gesture.Enqueue(new[] { new Touch { position = p, phase = TouchPhase.Began } });
        gesture.Enqueue(new[] { new Touch { position = p, phase = TouchPhase.Ended } });
    }

    // drag X Y DX DY [frames]: one finger on nothing but the scene moves by (DX, DY) screen pixels.
    static void Drag(float[] a)
    {
        int frames = a.Length > 4 ? (int)a[4] : 10;
        Vector2 start = new Vector2(a[0], a[1]), step = new Vector2(a[2], a[3]) / frames;
        EventSystem.current.pointer_target = null;
        gesture.Enqueue(new[] { new Touch { position = start, phase = TouchPhase.Began } });
        for (int i = 1; i <= frames; i++)
            gesture.Enqueue(new[] { new Touch { position = start + step * i, deltaPosition = step, phase = TouchPhase.Moved } });
        gesture.Enqueue(new[] { new Touch { position = start + step * frames, phase = TouchPhase.Ended } });
    }

    // pinch X Y FROM TO [frames]: two fingers around (X, Y), side by side, spread from FROM to TO pixels apart.
    static void Pinch(float[] a)
    {
        int frames = a.Length > 4 ? (int)a[4] : 10;
        Vector2 center = new Vector2(a[0], a[1]);
        Touch[] Fingers(float spread, float step, TouchPhase phase)
        {
            Vector2 half = new Vector2(spread / 2, 0), delta = new Vector2(step / 2, 0);
            return new[] { new Touch { fingerId = 0, position = center - half, deltaPosition = -delta, phase = phase },
                new Touch { fingerId = 1, position = center + half, deltaPosition = delta, phase = phase } };
        }
        EventSystem.current.pointer_target = null;
        float per_frame = (a[3] - a[2]) / frames;
        gesture.Enqueue(Fingers(a[2], 0, TouchPhase.Began));
        for (int i = 1; i <= frames; i++) gesture.Enqueue(Fingers(a[2] + per_frame * i, per_frame, TouchPhase.Moved));
        gesture.Enqueue(Fingers(a[3], 0, TouchPhase.Ended));
    }

    // The active scene, then each active object tree: its views, its Text values and its new-marks shown.
    static void Screen()
    {
        Console.WriteLine("scene: " + SceneManager.GetActiveScene().name);
        foreach (GameObject root in Player.Roots())
        {
            string views = string.Join(", ", root.GetComponents<MonoBehaviour>().Select(m => m.GetType().Name));
            Console.WriteLine("[" + root.name + "] " + views);
            foreach (Text text in root.GetComponentsInChildren<Text>())
                if (text.text.Length > 0) Console.WriteLine("  " + text.name + ": " + text.text.Replace("\n", "\\n"));
            foreach (Transform mark in root.GetComponentsInChildren<Transform>())
                if (mark.name.StartsWith("objNew")) Console.WriteLine("  " + mark.name + " (shown)");
        }
    }

    // Typing into a view's entry field: the Text (or string) field View.field gets the text; a Slider its value.
    static void Type(string target, string text)
    {
        int dot = target.LastIndexOf('.');
        MonoBehaviour component = Find(target.Substring(0, dot));
        FieldInfo field = component?.GetType().GetField(target.Substring(dot + 1));
        if (field == null) { Console.WriteLine("no field " + target); return; }
        if (field.GetValue(component) is Text entry) entry.text = text;
        else if (field.GetValue(component) is Slider slider) slider.value = F(text);
        else field.SetValue(component, text);
    }

    // View: the last opened; View#N: the N-th (from 0) in the object tree's order, such as a list's row N.
    static MonoBehaviour Find(string view)
    {
        string[] parts = view.Split('#');
        IEnumerable<MonoBehaviour> open = Player.Roots().SelectMany(r => r.GetComponentsInChildren<MonoBehaviour>()).Where(m => m.GetType().Name == parts[0]);
        return parts.Length == 1 ? open.LastOrDefault() : open.ElementAtOrDefault(int.Parse(parts[1]));
    }

    // The app goes to the background or comes back: every live script, enabled or not, gets the message.
    static void Send(string message, bool value)
    {
        foreach (MonoBehaviour m in Player.Roots().SelectMany(r => r.GetComponentsInChildren<MonoBehaviour>()).ToArray())
            m.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(m, new object[] { value });
    }

    // What a wired button does: calls the public handler View.Method on the live component.
    static void Call(string target, string[] args)
    {
        int dot = target.LastIndexOf('.');
        string view = target.Substring(0, dot), method = target.Substring(dot + 1);
        MonoBehaviour component = Find(view);
        if (component == null) { Console.WriteLine("no open view " + view); return; }
        MethodInfo info = component.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public)
            .FirstOrDefault(m => m.Name == method && m.GetParameters().Length == args.Length);
        if (info == null) { Console.WriteLine("no method " + target + " with " + args.Length + " arguments"); return; }
        object[] values = info.GetParameters().Select((p, i) => p.ParameterType == typeof(Vector3) ? Point(args[i])
            : Convert.ChangeType(args[i], p.ParameterType, CultureInfo.InvariantCulture)).ToArray();
        info.Invoke(component, values);
    }
}
