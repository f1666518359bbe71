// The start: builds the first scene (first argument; Login by default) and reads the player's hands from
// standard input, one command a line, printing the game's output as it goes. Each command runs at least one
// frame of 0.02 s. At the end of input the program ends.
//
//   swipe up|down|left|right   finger down at the screen centre (one frame), moved 200 px that way (one frame),
//                              then held there; a finger still held from before is lifted first (one frame)
//   release                    lift the finger
//   back                       the back key (Escape)
//   press <object> <Method> [arg ...]
//                              a button's click: calls the public method of that name on the game's scripts on the
//                              object or SetActive on the object itself (as a plain panel's button does); the
//                              object is a name or a path such as Canvas/FinishPanel, inactive ones too, and
//                              "(Clone)" may be left off. Where no object has that name, only what a missing panel
//                              would call: NetWorkManager, LANSGameMgr (the instance NetWorkManager.s_pLANSGameMgr
//                              holds), FmodAudioSystem SwitchMusic|SwitchSound and GameUser Save. A press never
//                              reaches a stand-in (stubs/) nor a method of the platform's answer form (int type,
//                              string msg), which the billing and ad callbacks take: what is bought is never given.
//                              One arg a parameter, converted to its type: a plain type, a GameObject by name, or a
//                              pointer event at the screen point x,y (the emoji button's OnPointerDown, OnDrag,
//                              OnPointerUp). What the method returns prints as "= ..."
//   wait <seconds>             runs the game for that much time
//   scene <name>               loads a scene: Login, MazeGame, MazeGameSingle, MazeGameOnline
//   quit                       ends the program
//
// With MAZE_REALTIME=1 (a race over the local network, whose network threads keep the wall clock) the frames
// keep running at the wall clock's pace while the next command is awaited, and `wait` lets that much time pass so.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using Debug = UnityEngine.Debug;

public static class Program
{
    static readonly Vector2 centre = new Vector2(Screen.width / 2, Screen.height / 2);
    static bool held;
    static Vector2 fingerAt;
    static readonly bool realTime = Environment.GetEnvironmentVariable("MAZE_REALTIME") == "1";
    static float waitUntil;   // real time: no command is read before this game time

    public static void Main(string[] args)
    {
        Scenes.RegisterAll();
        EngineHost.LoadScene(args.Length > 0 ? args[0] : "Login");
        EngineHost.Step();

        BlockingCollection<string> lines = new BlockingCollection<string>();
        if (realTime)
            new Thread(() => { string l; while ((l = Console.ReadLine()) != null) lines.Add(l); lines.CompleteAdding(); }) { IsBackground = true }.Start();
        string line;
        while ((line = realTime ? ReadPaced(lines) : Console.ReadLine()) != null)
        {
            string[] words = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
                continue;
            Console.WriteLine("> " + line.Trim());
            if (words[0] == "quit")
                break;
            Command(words);
        }
        Environment.Exit(0);   // the local network's threads would keep the program alive
    }

    // Runs frames at the wall clock's pace until a command is there and a running wait is over; null at the end.
    static string ReadPaced(BlockingCollection<string> lines)
    {
        Stopwatch clock = Stopwatch.StartNew();
        float start = Time.realtimeSinceStartup;
        while (true)
        {
            while (Time.realtimeSinceStartup - start < clock.Elapsed.TotalSeconds)
                EngineHost.Step();
            string line;
            if (Time.realtimeSinceStartup >= waitUntil && (lines.TryTake(out line) || lines.IsCompleted))
                return line;
            Thread.Sleep(5);
        }
    }

    /// <summary>Carries out one command and runs one frame (the tests drive the game through it too).</summary>
    public static void Command(params string[] words)
    {
        if (!Run(words))
            Console.WriteLine("unknown command: " + string.Join(" ", words));
        EngineHost.Step();
    }

    // Carries out one command; the caller then runs one frame.
    static bool Run(string[] w)
    {
        switch (w[0])
        {
            case "swipe":
                Vector2 way = Way(w.Length > 1 ? w[1] : "");
                if (way == Vector2.zero)
                    return false;
                if (held)
                    Release();
                EngineHost.SetTouch(TouchPhase.Began, centre);
                EngineHost.Step();
                fingerAt = centre + way * 200;
                EngineHost.SetTouch(TouchPhase.Moved, fingerAt);
                held = true;
                return true;
            case "release":
                if (held)
                    EngineHost.SetTouch(TouchPhase.Ended, fingerAt);
                held = false;
                return true;
            case "back":
                EngineHost.PressKey(KeyCode.Escape);
                return true;
            case "press":
                if (w.Length < 3)
                    return false;
                Press(w[1], w[2], w.Skip(3).ToArray());
                return true;
            case "wait":
                float seconds;
                if (w.Length < 2 || !float.TryParse(w[1], NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
                    return false;
                if (realTime)
                    waitUntil = Time.realtimeSinceStartup + seconds;
                else
                    EngineHost.Run(seconds);
                return true;
            case "scene":
                if (w.Length < 2)
                    return false;
                held = false;
                EngineHost.ClearTouch();
                EngineHost.LoadScene(w[1]);
                return true;
        }
        return false;
    }

    static Vector2 Way(string name)
    {
        switch (name)
        {
            case "up": return Vector2.up;
            case "down": return Vector2.down;
            case "left": return Vector2.left;
            case "right": return Vector2.right;
        }
        return Vector2.zero;
    }

    static void Release()
    {
        EngineHost.SetTouch(TouchPhase.Ended, fingerAt);
        EngineHost.Step();
        held = false;
    }

    // The classes a press reaches without a scene object, with the methods it may call (null: all).
    static readonly Dictionary<string, string[]> classes = new Dictionary<string, string[]>
    {
        { "NetWorkManager", null }, { "LANSGameMgr", null },
        { "FmodAudioSystem", new[] { "SwitchMusic", "SwitchSound" } }, { "GameUser", new[] { "Save" } },
    };

    // The stand-ins' components in the game's assembly (the engine's are in its own).
    static readonly Type[] standIns = { typeof(VectorNativeInstance), typeof(MetaInstance), typeof(iTween), typeof(FMODUnity.StudioListener) };

    static void Press(string objectName, string method, string[] args)
    {
        GameObject target = FindObject(objectName);
        string[] allowed = null;
        if (target == null && !classes.TryGetValue(objectName, out allowed))
        {
            Console.WriteLine("no object " + objectName);
            return;
        }
        if (target == null && allowed != null && !allowed.Contains(method))
        {
            Console.WriteLine("not a button: " + objectName + " " + method);
            return;
        }
        Type type = target == null ? typeof(MazeGame).Assembly.GetType(objectName) : null;
        // A class without an object: the instance a static field of the game holds, else its static methods.
        object holder = type == null ? null : type.Assembly.GetTypes()
            .SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
            .Where(f => f.FieldType == type).Select(f => f.GetValue(null)).FirstOrDefault(v => v != null);
        IEnumerable<object> scripts = type == null ? target.GetComponents<MonoBehaviour>()
            .Where(c => c.GetType().Assembly == typeof(MazeGame).Assembly && !standIns.Contains(c.GetType())).Append<object>(target) : new[] { holder };
        int argCount = args.Length;
        foreach (object script in scripts)
        {
            MethodInfo m = (type ?? script.GetType()).GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public)
                .FirstOrDefault(x => x.Name == method && x.GetParameters().Length == argCount && (script != null || x.IsStatic)
                    && (!(script is GameObject) || x.Name == "SetActive")
                    && !x.GetParameters().Select(p => p.ParameterType).SequenceEqual(new[] { typeof(int), typeof(string) }));
            if (m == null)
                continue;
            object[] values = m.GetParameters().Select((p, i) => Convert(args[i], p.ParameterType)).ToArray();
            try
            {
                object answer = m.Invoke(script, values);
                if (m.ReturnType != typeof(void))
                    Console.WriteLine("= " + Show(answer));
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
            return;
        }
        Console.WriteLine("no method " + method + " with " + argCount + " argument(s) on " + objectName);
    }

    static object Convert(string arg, Type type)
    {
        if (type == typeof(GameObject)) return FindObject(arg);
        if (type == typeof(UnityEngine.EventSystems.BaseEventData))
        {
            string[] xy = arg.Split(',');
            Vector2 at = new Vector2(float.Parse(xy[0], CultureInfo.InvariantCulture), float.Parse(xy[1], CultureInfo.InvariantCulture));
            return new UnityEngine.EventSystems.PointerEventData(null) { position = at };
        }
        return System.Convert.ChangeType(arg, type, CultureInfo.InvariantCulture);
    }

    // A pressed method's answer as text: a dictionary as its key: value pairs, bytes as UTF-8 text.
    static string Show(object answer)
    {
        System.Collections.IDictionary pairs = answer as System.Collections.IDictionary;
        if (pairs == null)
            return answer + "";
        return string.Join(", ", pairs.Keys.Cast<object>().Select(k => k + ": " + (pairs[k] is byte[] b ? System.Text.Encoding.UTF8.GetString(b) : pairs[k])));
    }

    /// <summary>
    /// An object of the scene by name or by the end of its path ("(Clone)" may be left off), an active one
    /// before an inactive one.
    /// </summary>
    public static GameObject FindObject(string nameOrPath)
    {
        GameObject active = GameObject.Find(nameOrPath);
        if (active != null)
            return active;
        string[] parts = nameOrPath.Trim('/').Split('/');
        IEnumerable<Transform> roots = UnityEngine.Object.FindObjectsOfType<Transform>().Select(t => t.root).Distinct();
        foreach (Transform root in roots)
            foreach (Transform t in root.GetComponentsInChildren<Transform>(true))
            {
                Transform p = t;
                int i = parts.Length - 1;
                while (i >= 0 && p != null && (p.name == parts[i] || p.name == parts[i] + "(Clone)"))
                {
                    p = p.parent;
                    i--;
                }
                if (i < 0)
                    return t.gameObject;
            }
        return null;
    }
}
