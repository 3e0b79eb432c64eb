// Stand-in for Unity's object model (UnityEngine.Object, GameObject, Component, Transform,
// Behaviour, MonoBehaviour): Unity is the host engine and is not rebuilt. Here a GameObject holds
// its components and a parent-child Transform hierarchy with local and world poses; AddComponent
// runs Awake and OnEnable at once, as Unity does, and the PlayerLoop (Loop.cs) calls Start, Update
// and LateUpdate. Only the members the project calls are here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        private static int _nextId = 1;
        private readonly int _id = _nextId++;
        internal bool Destroyed;
        public string name { get; set; } = "";
        public int GetInstanceID() => _id;

        // A destroyed object equals null, as in Unity.
        public static bool operator ==(Object a, Object b)
        {
            var an = a is null || a.Destroyed;
            var bn = b is null || b.Destroyed;
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => o != null;
        public override bool Equals(object o) => o is Object u ? this == u : o is null && Destroyed;
        public override int GetHashCode() => _id;
        public override string ToString() => name;

        public static void Destroy(Object obj) => PlayerLoop.DestroyAtEndOfFrame(obj);
        /// <summary>
        /// The delay argument is ignored in this stub, so the object goes at the end of the current
        /// frame, unlike Unity, which waits the given number of seconds.
        /// </summary>
        public static void Destroy(Object obj, float t) => PlayerLoop.DestroyAtEndOfFrame(obj);
        /// <summary>
        /// allowDestroyingAssets is ignored here, so prefab assets made by AsPrefab are destroyed
        /// like scene objects, whereas Unity refuses to destroy assets unless the flag is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets = false) => PlayerLoop.DestroyNow(obj);
        /// <summary>
        /// Any GameObject, root or child, is marked in this stub, whereas Unity applies
        /// DontDestroyOnLoad only to root objects and warns for others.
        /// </summary>
        public static void DontDestroyOnLoad(Object obj) { if (obj is GameObject g) g.KeepOnLoad = true; else if (obj is Component c) c.gameObject.KeepOnLoad = true; }

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object =>
            GameObject.All.Where(g => g.activeInHierarchy).SelectMany(g => g.Components).OfType<T>().Where(c => c != null).ToArray();

        public static T Instantiate<T>(T original) where T : Object
        {
            if (original is GameObject g) return g.Clone(null) as T;
            if (original is Component c)
            {
                var copy = c.gameObject.Clone(null);
                return copy.Components[c.gameObject.Components.IndexOf(c)] as T;
            }
            return (T)original.MemberwiseClone();
        }
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            var copy = Instantiate(original);
            (copy as GameObject ?? (copy as Component)?.gameObject)?.transform.SetParent(parent, false);
            return copy;
        }
    }

    public class GameObject : Object
    {
        internal static readonly List<GameObject> All = new List<GameObject>();
        internal readonly List<Component> Components = new List<Component>();
        internal bool KeepOnLoad;
        private bool _active = true;
        private bool _asset;

        /// <summary>
        /// Host side: makes this object a prefab asset, outside every scene, that Instantiate copies.
        /// </summary>
        public GameObject AsPrefab()
        {
            _asset = true;
            foreach (var d in Descendants()) { d._asset = true; All.Remove(d); }
            return this;
        }

        public Transform transform { get; private set; }
        public GameObject gameObject => this;
        public int layer { get; set; }
        /// <summary>
        /// Any string is accepted as a tag, and CompareTag simply compares strings, whereas Unity
        /// rejects tags not defined in the project's tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, new Type[0]) { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            All.Add(this);
            transform = typeof(RectTransform).IsAssignableFrom(components.FirstOrDefault() ?? typeof(object)) ? new RectTransform() : new Transform();
            Attach(transform);
            foreach (var t in components.Where(t => !typeof(Transform).IsAssignableFrom(t))) AddComponent(t);
        }

        public bool activeSelf => _active;
        public bool activeInHierarchy => _active && !_asset && !Destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public bool CompareTag(string t) => tag == t;

        public void SetActive(bool value)
        {
            if (_active == value) return;
            var before = activeInHierarchy;
            _active = value;
            if (!before && activeInHierarchy) PlayerLoop.Activated(this);
        }

        private void Attach(Component c)
        {
            c.gameObject = this;
            Components.Add(c);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (type == typeof(RectTransform) && !(transform is RectTransform))
            {
                var rt = new RectTransform();
                transform.CopyTo(rt);
                Components[Components.IndexOf(transform)] = rt;
                rt.gameObject = this;
                transform = rt;
                return rt;
            }
            foreach (var req in type.GetCustomAttributes<RequireComponent>(true))
                if (GetComponent(req.m_Type0) == null) AddComponent(req.m_Type0);
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            PlayerLoop.Added(c);
            return c;
        }

        public Component GetComponent(Type t) => Components.FirstOrDefault(c => t.IsInstanceOfType(c) && c != null);
        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public T[] GetComponents<T>() => Components.Where(c => c != null).OfType<T>().ToArray();
        public bool TryGetComponent<T>(out T component) { component = GetComponent<T>(); return component != null; }
        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) =>
            Descendants().Where(g => includeInactive || g.activeInHierarchy || g == this).SelectMany(g => g.GetComponents<T>()).ToArray();

        internal IEnumerable<GameObject> Descendants()
        {
            yield return this;
            foreach (var child in transform.Children.ToList())
                foreach (var d in child.gameObject.Descendants())
                    yield return d;
        }

        /// <summary>
        /// The name is matched exactly against the whole name, with no path lookup, unlike Unity,
        /// which walks the hierarchy when the name contains '/'.
        /// </summary>
        public static GameObject Find(string name) => All.FirstOrDefault(g => g.name == name && g.activeInHierarchy);

        /// <summary>Copies the hierarchy, then points fields that referred inside the original at the copies.</summary>
        internal GameObject Clone(Transform parent)
        {
            var map = new Dictionary<object, object>();
            var copy = CloneTree(map, parent);
            foreach (var c in map.Values.OfType<Component>())
                for (var t = c.GetType(); t != null && t != typeof(Object); t = t.BaseType)
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        var v = f.GetValue(c);
                        if (v != null && map.TryGetValue(v, out var mapped) && f.Name != "<gameObject>k__BackingField") f.SetValue(c, mapped);
                    }
            foreach (var c in map.Values.OfType<Component>().ToList()) PlayerLoop.Added(c);
            return copy;
        }

        private GameObject CloneTree(Dictionary<object, object> map, Transform parent)
        {
            var copy = new GameObject(name + (parent == null ? "(Clone)" : "")) { layer = layer, tag = tag, _active = _active };
            copy.Components.Clear();
            map[this] = copy;
            foreach (var c in Components)
            {
                var cc = c.CloneComponent();
                cc.gameObject = copy;
                copy.Components.Add(cc);
                map[c] = cc;
                if (c is Transform) copy.transform = (Transform)cc;
            }
            copy.transform.ResetHierarchy(parent);
            foreach (var child in transform.Children.ToList()) child.gameObject.CloneTree(map, copy.transform);
            return copy;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public new string name { get => gameObject.name; set => gameObject.name = value; }
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public Component GetComponent(Type t) => gameObject.GetComponent(t);
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
        public bool TryGetComponent<T>(out T component) => gameObject.TryGetComponent(out component);
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
        public bool CompareTag(string t) => gameObject.CompareTag(t);
        internal virtual Component CloneComponent() => (Component)MemberwiseClone();
    }

    public class Behaviour : Component
    {
        private bool _enabled = true;
        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                if (this is MonoBehaviour mb) PlayerLoop.EnabledChanged(mb, value);
            }
        }
        public bool isActiveAndEnabled => enabled && gameObject.activeInHierarchy;
    }

    public enum Space { World, Self }

    public class Transform : Component, IEnumerable
    {
        private Transform _parent;
        internal List<Transform> Children = new List<Transform>();
        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        internal void CopyTo(Transform t)
        {
            t._parent = _parent; t.Children = Children; t.localPosition = localPosition; t.localRotation = localRotation; t.localScale = localScale;
            foreach (var c in Children) c._parent = t;
            if (_parent != null) _parent.Children[_parent.Children.IndexOf(this)] = t;
        }

        internal void ResetHierarchy(Transform parent)
        {
            Children = new List<Transform>();
            _parent = parent;
            parent?.Children.Add(this);
        }

        internal override Component CloneComponent()
        {
            var t = (Transform)MemberwiseClone();
            t.Children = new List<Transform>();
            return t;
        }

        public Transform parent { get => _parent; set => SetParent(value, true); }
        public Transform root => _parent == null ? this : _parent.root;
        public int childCount => Children.Count;
        public Transform GetChild(int i) => Children[i];
        public IEnumerator GetEnumerator() => Children.ToList().GetEnumerator();
        /// <summary>
        /// Only direct children are searched, by exact name, whereas Unity also accepts a '/' path
        /// to reach deeper descendants.
        /// </summary>
        public Transform Find(string n) => Children.FirstOrDefault(c => c.gameObject.name == n);

        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            Vector3 pos = position; Quaternion rot = rotation; Vector3 scale = lossyScale;
            _parent?.Children.Remove(this);
            _parent = p;
            p?.Children.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                var ps = p == null ? Vector3.one : p.lossyScale;
                localScale = new Vector3(scale.x / ps.x, scale.y / ps.y, scale.z / ps.z);
            }
        }

        public Matrix4x4 localToWorldMatrix
        {
            get
            {
                var local = Matrix4x4.TRS(localPosition, localRotation, localScale);
                return _parent == null ? local : _parent.localToWorldMatrix * local;
            }
        }
        public Matrix4x4 worldToLocalMatrix => localToWorldMatrix.inverse;

        public Vector3 position
        {
            get => _parent == null ? localPosition : _parent.localToWorldMatrix.MultiplyPoint3x4(localPosition);
            set => localPosition = _parent == null ? value : _parent.worldToLocalMatrix.MultiplyPoint3x4(value);
        }

        public Quaternion rotation
        {
            get => _parent == null ? localRotation : _parent.rotation * localRotation;
            set => localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value;
        }

        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 localEulerAngles { get => localRotation.eulerAngles; set => localRotation = Quaternion.Euler(value); }
        public Vector3 lossyScale => localToWorldMatrix.lossyScale;
        public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }
        public Vector3 up => rotation * Vector3.up;
        public Vector3 right => rotation * Vector3.right;

        public Vector3 TransformPoint(Vector3 p) => localToWorldMatrix.MultiplyPoint3x4(p);
        public Vector3 InverseTransformPoint(Vector3 p) => worldToLocalMatrix.MultiplyPoint3x4(p);
        public Vector3 TransformDirection(Vector3 d) => rotation * d;
        public Vector3 InverseTransformDirection(Vector3 d) => Quaternion.Inverse(rotation) * d;
        public Vector3 TransformVector(Vector3 v) => localToWorldMatrix.MultiplyVector(v);

        public void Translate(Vector3 t) => Translate(t, Space.Self);
        public void Translate(Vector3 t, Space relativeTo) => position += relativeTo == Space.Self ? TransformDirection(t) : t;
        public void Rotate(Vector3 euler) => localRotation = localRotation * Quaternion.Euler(euler);
        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            var q = Quaternion.AngleAxis(angle, axis);
            position = point + q * (position - point);
            rotation = q * rotation;
        }
        public void LookAt(Vector3 target) => LookAt(target, Vector3.up);
        public void LookAt(Vector3 target, Vector3 worldUp)
        {
            var d = target - position;
            if (d.sqrMagnitude > 1E-12f) rotation = Quaternion.LookRotation(d, worldUp);
        }
        public void LookAt(Transform target) => LookAt(target.position);
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; }
        public Vector2 anchoredPosition { get; set; }
        public Rect rect => new Rect(-sizeDelta / 2, sizeDelta);
    }

    public class YieldInstruction { }
    public class Coroutine : YieldInstruction { internal IEnumerator Routine; internal bool Done; }
    public class WaitForSeconds : YieldInstruction { internal float Seconds; public WaitForSeconds(float seconds) { Seconds = seconds; } }
    public class WaitForEndOfFrame : YieldInstruction { }

    /// <summary>Stand-in: completes when its task does; the project awaits it through its own GetAwaiter extension.</summary>
    public class AsyncOperation : YieldInstruction
    {
        internal System.Threading.Tasks.Task Task = System.Threading.Tasks.Task.CompletedTask;
        public bool isDone => Task.IsCompleted;
        /// <summary>
        /// Progress is 0 or 1 in this stub, with no intermediate values, unlike Unity, which
        /// reports partial progress while the operation runs.
        /// </summary>
        public float progress => isDone ? 1 : 0;
        public event Action<AsyncOperation> completed
        {
            add { var self = this; Task.ContinueWith(_ => PlayerLoop.Post(() => value(self))); }
            // Removing a handler does nothing here, so once added it still runs, whereas Unity
            // unsubscribes it.
            remove { }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => PlayerLoop.StartCoroutine(this, routine);
        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.Done = true; }
        public void StopAllCoroutines() => PlayerLoop.StopCoroutines(this);
        /// <summary>
        /// The delay is ignored and the named method is handed to the PlayerLoop at once, unlike
        /// Unity, which calls it after the given time.
        /// </summary>
        public void Invoke(string methodName, float time) => PlayerLoop.CallMessage(this, methodName);
        public static void print(object message) => Debug.Log(message);
    }

    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HeaderAttribute : Attribute { public HeaderAttribute(string h) { } }
    [AttributeUsage(AttributeTargets.Field)]
    public class RangeAttribute : Attribute { public readonly float min, max; public RangeAttribute(float min, float max) { this.min = min; this.max = max; } }
    /// <summary>
    /// Only one required type is kept per attribute here, whereas Unity's RequireComponent also
    /// takes a second and third type.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute { public Type m_Type0; public RequireComponent(Type t) { m_Type0 = t; } }
}
