// Stand-in for the UnityEngine engine: Time, Input, Debug, Application, Screen, Network (own address),
// QualitySettings, Gizmos and SceneManager.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace UnityEngine
{
    /// <summary>Times driven by the host's frame loop (simulated, not the wall clock).</summary>
    public static class Time
    {
        internal static double timeD, fixedTimeD, unscaledD;
        internal static bool inFixed;
        static float dt, udt;

        public static float time { get { return (float)(inFixed ? fixedTimeD : timeD); } }
        public static float realtimeSinceStartup { get { return (float)unscaledD; } }
        public static float deltaTime { get { return inFixed ? fixedDeltaTime : dt; } }
        public static float unscaledDeltaTime { get { return udt; } }
        public static float fixedDeltaTime { get; } = 0.02f;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }

        internal static void Advance(float frame)
        {
            frameCount++;
            udt = frame;
            dt = frame * timeScale;
            timeD += dt;
            unscaledD += frame;
        }
        internal static void Clear()
        {
            timeD = fixedTimeD = unscaledD = 0; dt = udt = 0; frameCount = 0; timeScale = 1f; inFixed = false;
        }
    }

    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public enum KeyCode { Escape = 27 }

    /// <summary>One simulated touch, mirrored to mouse button 0, and pressed keys, as EngineHost sets them.</summary>
    public static class Input
    {
        internal static bool hasTouch;
        internal static Touch touch;
        internal static readonly HashSet<KeyCode> pendingKeys = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
        static Vector2 mouse;

        public static bool multiTouchEnabled { get; set; } = true;
        public static int touchCount { get { return hasTouch ? 1 : 0; } }
        public static Touch GetTouch(int index)
        {
            if (index != 0 || !hasTouch) throw new ArgumentException("Index out of bounds.");
            return touch;
        }
        public static Vector3 mousePosition { get { return mouse; } }
        public static bool GetMouseButton(int button) { return button == 0 && hasTouch && touch.phase < TouchPhase.Ended; }
        public static bool GetKeyDown(KeyCode key) { return keys.Contains(key); }

        internal static void Set(TouchPhase phase, Vector2 pos)
        {
            touch = new Touch { phase = phase, position = pos };
            hasTouch = true;
            mouse = pos;
        }
        internal static void BeginFrame()
        {
            keys.Clear();
            keys.UnionWith(pendingKeys);
            pendingKeys.Clear();
        }
        internal static void EndFrame()
        {
            keys.Clear();
            if (!hasTouch) return;
            if (touch.phase >= TouchPhase.Ended) hasTouch = false;
            else { var t = touch; t.phase = TouchPhase.Stationary; touch = t; }
        }
        internal static void Clear() { hasTouch = false; keys.Clear(); pendingKeys.Clear(); mouse = Vector2.zero; }
    }

    public static class Debug
    {
        public static void Log(object message) { EngineHost.Emit(Text(message)); }
        public static void LogWarning(object message) { EngineHost.Emit("[warning] " + Text(message)); }
        public static void LogError(object message) { EngineHost.Emit("[error] " + Text(message)); }
        public static void LogException(Exception exception) { EngineHost.Emit("[exception] " + exception); }
        static string Text(object m) { return m == null ? "Null" : m.ToString(); }
    }

    public enum RuntimePlatform { IPhonePlayer = 8, Android = 11 }
    public enum NetworkReachability { NotReachable = 0, ReachableViaLocalAreaNetwork = 2 }

    public static class Application
    {
        /// <summary>A phone, as the game is built for: a purchase goes to the platform bridge (which answers unpaid).</summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static bool isEditor { get { return false; } }
        public static bool isPlaying { get { return true; } }
        public static int targetFrameRate { get; set; } = -1;
        public static string persistentDataPath { get { return EngineHost.DataPath; } }
        /// <summary>Reachable over the local network when this host has an up interface other than loopback.</summary>
        public static NetworkReachability internetReachability
        {
            get { return Network.OwnAddress() != null ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable; }
        }
    }

    public static class Screen
    {
        public static int width { get; } = 1080;
        public static int height { get; } = 1920;
    }

    public struct NetworkPlayer
    {
        public string ipAddress { get; internal set; }
    }

    /// <summary>Legacy networking: only this host's own address.</summary>
    public static class Network
    {
        public static NetworkPlayer player { get { return new NetworkPlayer { ipAddress = EngineHost.IpAddress ?? OwnAddress() ?? "127.0.0.1" }; } }

        /// <summary>First IPv4 address of an up, non-loopback interface, or null.</summary>
        internal static string OwnAddress()
        {
            try
            {
                return NetworkInterface.GetAllNetworkInterfaces()
                    .Where(n => n.NetworkInterfaceType != NetworkInterfaceType.Loopback && n.OperationalStatus != OperationalStatus.Down)
                    .OrderBy(n => n.OperationalStatus == OperationalStatus.Up ? 0 : 1)
                    .SelectMany(n => n.GetIPProperties().UnicastAddresses)
                    .Select(a => a.Address)
                    .FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork && !System.Net.IPAddress.IsLoopback(a))?.ToString();
            }
            catch (NetworkInformationException) { return null; }
        }
    }

    public static class QualitySettings
    {
        /// <summary>The stand-in has one quality level.</summary>
        public static int GetQualityLevel() { return 0; }
    }

    /// <summary>Gizmos are drawn only in the editor; here they draw nothing.</summary>
    public static class Gizmos
    {
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    /// <summary>Scenes are built by the host's registered builders; a load takes effect at the end of the frame.</summary>
    public static class SceneManager
    {
        public static void LoadScene(string sceneName) { EngineHost.RequestScene(sceneName); }
        public static Scene GetActiveScene() { return new Scene { name = EngineHost.activeScene }; }
    }
}

namespace UnityEngine.Networking
{
    /// <summary>The scripts import this namespace; the stand-in keeps no type of its own in it.</summary>
    internal static class NamespaceMarker { }
}
