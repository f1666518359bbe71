// Stand-in for the UnityEngine engine: colliders as world-space boxes, trigger messages each fixed step,
// Physics.Raycast against collider bounds, layers.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public abstract class Collider : Component
    {
        [SerializeField] bool m_Enabled = true;
        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public bool isTrigger;
        /// <summary>World axis-aligned bounds.</summary>
        public abstract Bounds bounds { get; }
        internal bool Live { get { return m_Enabled && !destroyed && go.inScene && go.activeInHierarchy; } }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        /// <summary>Bounds of the box's eight corners carried to world space.</summary>
        public override Bounds bounds
        {
            get
            {
                var tr = transform;
                var b = new Bounds(tr.TransformPoint(center), Vector3.zero);
                for (int i = 0; i < 8; i++)
                {
                    var c = center + Vector3.Scale(size * 0.5f, new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1));
                    b.Encapsulate(tr.TransformPoint(c));
                }
                return b;
            }
        }
    }

    /// <summary>
    /// An empty Rigidbody in this stub: nothing moves by physics, and CheckTriggers pairs colliders
    /// whether or not either has one, unlike Unity, which sends trigger messages only when one of
    /// the pair has a Rigidbody.
    /// </summary>
    public class Rigidbody : Component { }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
    }

    public struct LayerMask
    {
        static readonly string[] names = { null, null, null, null, null, "UI", null, null, "environment" };
        /// <summary>
        /// Only "UI" (5) and "environment" (8) resolve; every other name, "Default" included, gives
        /// -1 in this stub, unlike Unity, which gives 0 for "Default".
        /// </summary>
        public static int NameToLayer(string layerName) { return Array.IndexOf(names, layerName); }
    }

    public static class Physics
    {
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        /// <summary>Nearest live collider whose world bounds the ray enters within maxDistance, on a layer in the
        /// mask. Rays starting inside a box do not hit it.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit();
            var dir = direction.normalized;
            float best = float.MaxValue;
            foreach (var c in EngineHost.colliders)
            {
                if (!c.Live || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
                // A rotated box is hit wherever its world axis-aligned bounds are, unlike Unity,
                // which tests the oriented box itself.
                if (Enter(c.bounds, origin, dir, out float t) && t <= maxDistance && t < best)
                {
                    best = t;
                    hitInfo = new RaycastHit { collider = c };
                }
            }
            return hitInfo.collider != null;
        }

        static bool Enter(Bounds b, Vector3 o, Vector3 d, out float tmin)
        {
            tmin = float.MinValue;
            float tmax = float.MaxValue;
            Vector3 lo = b.min, hi = b.max;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-9f)
                {
                    if (o[i] < lo[i] || o[i] > hi[i]) return false;
                    continue;
                }
                float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
                tmin = Math.Max(tmin, Math.Min(t1, t2));
                tmax = Math.Min(tmax, Math.Max(t1, t2));
            }
            return tmin >= 0 && tmin <= tmax;
        }

        /// <summary>Pairs of live colliders (one a trigger) whose bounds overlap: OnTriggerEnter once,
        /// OnTriggerStay while they stay, OnTriggerExit when they part or one goes away.</summary>
        internal static void CheckTriggers()
        {
            var live = EngineHost.colliders.Where(c => c.Live).ToArray();
            var bounds = live.ToDictionary(c => c, c => c.bounds);
            var now = new HashSet<(Collider, Collider)>();
            foreach (var a in live.Where(c => c.isTrigger))
                foreach (var b in live)
                {
                    if (ReferenceEquals(a, b) || ReferenceEquals(a.gameObject, b.gameObject) || (b.isTrigger && b.id < a.id)) continue;
                    if (!bounds[a].Intersects(bounds[b])) continue;
                    var key = a.id < b.id ? (a, b) : (b, a);
                    if (now.Add(key)) Notify(key, touching.Contains(key) ? "OnTriggerStay" : "OnTriggerEnter");
                }
            foreach (var key in touching.Where(k => !now.Contains(k)).ToArray()) Notify(key, "OnTriggerExit");
            touching = now;
        }

        static void Notify((Collider a, Collider b) pair, string message)
        {
            Tell(pair.a, pair.b, message);
            Tell(pair.b, pair.a, message);
        }
        static void Tell(Collider self, Collider other, string message)
        {
            if (self.destroyed || !self.gameObject.activeInHierarchy) return;
            foreach (var m in self.gameObject.comps.OfType<MonoBehaviour>().ToArray())
                if (!m.destroyed) Messages.Call(m, message, other);
        }

        internal static void Clear() { touching.Clear(); }
    }
}
