// Stand-in for the UnityEngine engine: the object model (Object, GameObject, Component, Transform, RectTransform)
// and the script attributes.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>Base of every engine object; a destroyed object compares equal to null, as in the engine.</summary>
    public class Object
    {
        static int nextId;
        [NonSerialized] internal int id = ++nextId;
        [NonSerialized] internal bool destroyed;
        string objName = "";

        /// <summary>
        /// A destroyed object still returns its name here, unlike Unity, which throws a
        /// MissingReferenceException when a destroyed object's name is read.
        /// </summary>
        public virtual string name { get { return objName; } set { objName = value; } }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }
        public override bool Equals(object other) { return ReferenceEquals(this, other) || (other == null && destroyed); }
        public override int GetHashCode() { return id; }

        internal static bool IsNull(Object o) { return (object)o == null || o.destroyed; }
        public static implicit operator bool(Object o) { return !IsNull(o); }
        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }

        /// <summary>Shallow copy for assets (materials, clips...); types with inner state override it.</summary>
        internal virtual Object CloneAsset()
        {
            var o = (Object)MemberwiseClone();
            o.id = ++nextId;
            return o;
        }

        public static Object Instantiate(Object original) { return Cloner.Instantiate(original, null); }
        public static Object Instantiate(Object original, Transform parent) { return Cloner.Instantiate(original, parent); }

        /// <summary>Destroys at the end of the frame.</summary>
        public static void Destroy(Object obj) { if (!IsNull(obj)) EngineHost.ScheduleDestroy(obj); }
        public static void DestroyObject(Object obj) { Destroy(obj); }
        public static void DestroyImmediate(Object obj) { if (!IsNull(obj)) EngineHost.DestroyNow(obj); }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null) go.transform.root.gameObject.keep = true;
        }

        public static T FindObjectOfType<T>() where T : Object { return (T)EngineHost.FindObjects(typeof(T)).FirstOrDefault(); }
        public static T[] FindObjectsOfType<T>() where T : Object { return EngineHost.FindObjects(typeof(T)).Cast<T>().ToArray(); }
    }

    public sealed class GameObject : Object
    {
        [NonSerialized] internal Transform tf;
        [NonSerialized] internal List<Component> comps = new List<Component>();
        [NonSerialized] internal bool selfActive = true, inScene, keep;
        public int layer;
        public string tag = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, true) { }
        internal GameObject(string name, bool scene)
        {
            this.name = name;
            tf = new Transform();
            Attach(tf);
            if (scene) { inScene = true; EngineHost.Track(this); }
        }

        void Attach(Component c) { c.go = this; comps.Add(c); }

        public GameObject gameObject { get { return this; } }
        public Transform transform { get { return tf; } }
        public bool activeSelf { get { return selfActive; } }
        public bool activeInHierarchy { get { return selfActive && (tf.par == null || tf.par.gameObject.activeInHierarchy); } }
        /// <summary>Legacy: sets like SetActive.</summary>
        public bool active { set { SetActive(value); } }

        public void SetActive(bool value)
        {
            if (selfActive == value) return;
            selfActive = value;
            if (inScene) EngineHost.Refresh(this);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            if (type == typeof(RectTransform)) return tf as RectTransform ?? ReplaceTransform();
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var req in rc.types)
                    if (GetComponent(req) == null) AddComponent(req);
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            if (inScene) { EngineHost.Track(c); (c as Behaviour)?.Sync(); }
            return c;
        }

        /// <summary>Turns the Transform into a RectTransform, keeping place, parent and children.</summary>
        RectTransform ReplaceTransform()
        {
            var rt = new RectTransform { lp = tf.lp, lr = tf.lr, ls = tf.ls, par = tf.par, kids = tf.kids };
            if (tf.par != null) tf.par.kids[tf.par.kids.IndexOf(tf)] = rt;
            foreach (var k in rt.kids) k.par = rt;
            rt.go = this;
            comps[comps.IndexOf(tf)] = rt;
            tf = rt;
            return rt;
        }

        public T GetComponent<T>() { foreach (var c in comps) if (c is T t && !c.destroyed) return t; return default(T); }
        public Component GetComponent(Type type) { foreach (var c in comps) if (type.IsInstanceOfType(c) && !c.destroyed) return c; return null; }
        public T[] GetComponents<T>() { return comps.Where(c => !c.destroyed).OfType<T>().ToArray(); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(this, includeInactive, list);
            return list.ToArray();
        }
        static void Collect<T>(GameObject g, bool inactive, List<T> list)
        {
            if (!inactive && !g.activeInHierarchy) return;
            list.AddRange(g.GetComponents<T>());
            foreach (var k in g.tf.kids.ToArray()) Collect(k.gameObject, inactive, list);
        }
        public T GetComponentInParent<T>()
        {
            for (var t = tf; t != null; t = t.par)
                if (t.gameObject.activeInHierarchy)
                {
                    var c = t.gameObject.GetComponent<T>();
                    if (c != null) return c;
                }
            return default(T);
        }

        public void SendMessage(string methodName, object value = null)
        {
            if (!Messages.Send(this, methodName, value))
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        /// <summary>Active scene object by name, or by path with '/' (matched against the end of its path).</summary>
        public static GameObject Find(string name)
        {
            bool rooted = name.StartsWith("/");
            string[] parts = name.Trim('/').Split('/');
            foreach (var g in EngineHost.objects)
            {
                if (g.destroyed || !g.activeInHierarchy) continue;
                var t = g.tf;
                int i = parts.Length - 1;
                while (i >= 0 && t != null && t.gameObject.name == parts[i]) { t = t.par; i--; }
                if (i < 0 && (!rooted || t == null)) return g;
            }
            return null;
        }

        internal string Path { get { return tf.par == null ? name : tf.par.gameObject.Path + "/" + name; } }
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject go;
        public GameObject gameObject { get { return go; } }
        public Transform transform { get { return go?.tf; } }
        public override string name { get { return go?.name; } set { if (go != null) go.name = value; } }
        public string tag { get { return go.tag; } }

        public T GetComponent<T>() { return go.GetComponent<T>(); }
        public T[] GetComponents<T>() { return go.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return go.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return go.GetComponentInParent<T>(); }
    }

    /// <summary>Place in the hierarchy: local position, rotation and scale under a parent.</summary>
    public class Transform : Component
    {
        internal Vector3 lp;
        internal Quaternion lr = Quaternion.identity;
        internal Vector3 ls = Vector3.one;
        [NonSerialized] internal Transform par;
        [NonSerialized] internal List<Transform> kids = new List<Transform>();

        public Vector3 localPosition { get { return lp; } set { lp = value; } }
        public Quaternion localRotation { get { return lr; } set { lr = value; } }
        public Vector3 localScale { get { return ls; } set { ls = value; } }
        public Vector3 localEulerAngles { set { lr = Quaternion.Euler(value); } }
        public Vector3 position
        {
            get { return par == null ? lp : par.TransformPoint(lp); }
            set { lp = par == null ? value : par.InverseTransformPoint(value); }
        }
        public Quaternion rotation
        {
            get { return par == null ? lr : par.rotation * lr; }
            set { lr = par == null ? value : Quaternion.Inverse(par.rotation) * value; }
        }
        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        public Vector3 lossyScale { get { return par == null ? ls : Vector3.Scale(par.lossyScale, ls); } }
        public Vector3 forward { get { return rotation * Vector3.forward; } }
        public Matrix4x4 localToWorldMatrix
        {
            get
            {
                var m = Matrix4x4.TRS(lp, lr, ls);
                return par == null ? m : par.localToWorldMatrix * m;
            }
        }

        public Vector3 TransformPoint(Vector3 p)
        {
            var v = lp + lr * Vector3.Scale(ls, p);
            return par == null ? v : par.TransformPoint(v);
        }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            if (par != null) p = par.InverseTransformPoint(p);
            var v = Quaternion.Inverse(lr) * (p - lp);
            return new Vector3(Div(v.x, ls.x), Div(v.y, ls.y), Div(v.z, ls.z));
        }
        static float Div(float a, float b) { return b == 0 ? 0 : a / b; }

        public Transform parent { get { return par; } set { SetParent(value, true); } }
        public void SetParent(Transform p) { SetParent(p, true); }
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, par)) return;
            Vector3 wp = position, ws = lossyScale;
            Quaternion wr = rotation;
            par?.kids.Remove(this);
            par = p;
            p?.kids.Add(this);
            if (worldPositionStays)
            {
                position = wp;
                rotation = wr;
                var ps = p == null ? Vector3.one : p.lossyScale;
                ls = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
            }
            if (go.inScene) EngineHost.Refresh(go);
        }

        public Transform root { get { return par == null ? this : par.root; } }
        /// <summary>Child by name or by a path of names separated by '/'.</summary>
        public Transform Find(string n)
        {
            Transform t = this;
            foreach (var part in n.Split('/'))
            {
                t = t.kids.FirstOrDefault(k => k.gameObject.name == part);
                if (t == null) return null;
            }
            return t;
        }
    }

    /// <summary>UI transform: anchoredPosition is the local x,y; rect is sized by sizeDelta around the pivot.</summary>
    public sealed class RectTransform : Transform
    {
        public Vector2 sizeDelta;
        public Vector2 pivot = new Vector2(0.5f, 0.5f);

        /// <summary>
        /// Maps straight to the local x and y here, with no anchors; in Unity this holds only when
        /// the anchor reference point lies at the parent's pivot.
        /// </summary>
        public Vector2 anchoredPosition { get { return new Vector2(lp.x, lp.y); } set { lp = new Vector3(value.x, value.y, lp.z); } }
        public Vector3 anchoredPosition3D { set { lp = value; } }
        /// <summary>
        /// Size comes only from sizeDelta here; in Unity the rect equals this only when anchorMin
        /// equals anchorMax, since stretched anchors add part of the parent's size.
        /// </summary>
        public Rect rect { get { return new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y); } }
    }

    public sealed class HideInInspector : Attribute { }
    public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : Attribute
    {
        public readonly Type[] types;
        public RequireComponent(params Type[] types) { this.types = types; }
    }
}
