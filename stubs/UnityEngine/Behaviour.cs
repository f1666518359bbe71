// Stand-in for the UnityEngine engine: Behaviour, MonoBehaviour, the script messages called by reflection,
// coroutines and their yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Behaviour : Component
    {
        [SerializeField] bool m_Enabled = true;
        [NonSerialized] internal bool awoken, isOn, started;

        public bool enabled
        {
            get { return m_Enabled; }
            set { if (m_Enabled == value) return; m_Enabled = value; Sync(); }
        }

        /// <summary>Runs Awake once the object is active, then OnEnable/OnDisable as the on state changes.</summary>
        internal void Sync()
        {
            if (destroyed || go == null || !go.inScene) return;
            bool act = go.activeInHierarchy;
            if (act && !awoken)
            {
                awoken = true;
                Messages.Call(this, "Awake");
                if (destroyed) return;
                act = go.activeInHierarchy;
            }
            bool on = act && m_Enabled;
            if (on == isOn) return;
            isOn = on;
            Messages.Call(this, on ? "OnEnable" : "OnDisable");
            if (!act && this is MonoBehaviour m) EngineHost.StopCoroutines(m, null);
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) { return StartNamed(routine, null); }
        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
        public Coroutine StartCoroutine(string methodName, object value)
        {
            var m = Messages.Find(GetType(), methodName, value == null ? 0 : 1) ?? Messages.Find(GetType(), methodName, -1);
            if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
            object[] args = m.GetParameters().Length == 0 ? null : new[] { value };
            return StartNamed((IEnumerator)m.Invoke(this, args), methodName);
        }
        Coroutine StartNamed(IEnumerator routine, string name)
        {
            if (routine == null) return null;
            if (go == null || !go.activeInHierarchy || destroyed)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + go?.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = this, name = name, root = routine };
            EngineHost.coroutines.Add(co);
            co.Advance();
            return co;
        }
        public void StopCoroutine(string methodName) { EngineHost.StopCoroutines(this, c => c.name == methodName); }
        public void StopAllCoroutines() { EngineHost.StopCoroutines(this, null); }
    }

    /// <summary>Finds and calls script messages (any access level, most-derived declaration) by name.</summary>
    internal static class Messages
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<(Type, string, int), MethodInfo> cache = new Dictionary<(Type, string, int), MethodInfo>();

        /// <summary>argCount -1: any count up to one.</summary>
        internal static MethodInfo Find(Type type, string name, int argCount)
        {
            var key = (type, name, argCount);
            if (cache.TryGetValue(key, out var found)) return found;
            for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                found = t.GetMethods(Flags).FirstOrDefault(m => m.Name == name && !m.IsGenericMethodDefinition &&
                    (argCount < 0 ? m.GetParameters().Length <= 1 : m.GetParameters().Length == argCount));
                if (found != null) break;
            }
            cache[key] = found;
            return found;
        }

        /// <summary>Calls a message with no argument on a script; exceptions are logged as the engine does.</summary>
        internal static void Call(Component c, string name)
        {
            if (!(c is MonoBehaviour)) return;
            var m = Find(c.GetType(), name, 0);
            if (m != null) Invoke(m, c, null);
        }

        internal static void Call(Component c, string name, object arg)
        {
            if (!(c is MonoBehaviour)) return;
            var m = Find(c.GetType(), name, 1);
            if (m != null) Invoke(m, c, new[] { arg });
        }

        /// <summary>SendMessage: every script of the object with a method of that name; true if one had it.</summary>
        internal static bool Send(GameObject g, string name, object arg)
        {
            bool any = false;
            foreach (var c in g.comps.OfType<MonoBehaviour>().ToArray())
            {
                if (c.destroyed) continue;
                var m = (arg != null ? Find(c.GetType(), name, 1) : null) ?? Find(c.GetType(), name, 0) ?? Find(c.GetType(), name, 1);
                if (m == null) continue;
                any = true;
                Invoke(m, c, m.GetParameters().Length == 0 ? null : new[] { arg });
            }
            return any;
        }

        internal static object Invoke(MethodInfo m, object target, object[] args)
        {
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
        }
    }

    public sealed class WaitForSeconds
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame { }

    /// <summary>A yield that waits while keepWaiting is true (checked once per frame).</summary>
    public abstract class CustomYieldInstruction
    {
        public abstract bool keepWaiting { get; }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float until;
        public WaitForSecondsRealtime(float time) { until = Time.realtimeSinceStartup + time; }
        public override bool keepWaiting { get { return Time.realtimeSinceStartup < until; } }
    }

    /// <summary>A running coroutine: its iterator and what it waits for.</summary>
    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal string name;
        internal IEnumerator root;
        internal bool done;
        internal object wait;
        internal double waitUntil;
        internal int waitFrame;

        /// <summary>Ready to go on in the frame's coroutine pass (not the pass for WaitForEndOfFrame).</summary>
        internal bool Ready()
        {
            if (done || wait is WaitForEndOfFrame || waitFrame >= Time.frameCount) return false;
            if (wait is WaitForSeconds) return Time.timeD + 1e-5 >= waitUntil;
            if (wait is CustomYieldInstruction cy) return !cy.keepWaiting;
            // Any other yielded value, including a Coroutine or an IEnumerator, is ready on the
            // next frame here, unlike Unity, which waits for a yielded Coroutine or nested
            // iterator to finish.
            return true;
        }

        /// <summary>Runs the iterator on until its next yield.</summary>
        internal void Advance()
        {
            if (Object.IsNull(owner) || !owner.gameObject.activeInHierarchy) { done = true; return; }
            bool moved;
            try { moved = root.MoveNext(); }
            catch (Exception e) { Debug.LogException(e); done = true; return; }
            if (done || !moved) { done = true; return; }
            wait = root.Current;
            waitFrame = Time.frameCount;
            if (wait is WaitForSeconds ws) waitUntil = Time.timeD + ws.seconds;
        }
    }
}
