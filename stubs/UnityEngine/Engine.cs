// Stand-in for Unity's engine services (Time, Input, KeyCode, Debug, Application, LayerMask,
// SceneManagement.SceneManager, Physics with colliders and Rigidbody): Unity is the host engine
// and is not rebuilt. Input is set by the host example (keys, mouse buttons, mouse position,
// scroll, axes); Physics casts rays and overlaps against collider bounds.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        /// <summary>
        /// Settable, and fixed at 1/60 unless the host changes it, whereas Unity's deltaTime is
        /// read-only and measured each frame.
        /// </summary>
        public static float deltaTime { get; set; } = 1f / 60;
        public static float time { get; private set; }
        public static int frameCount { get; private set; }
        internal static void Advance() { time += deltaTime; frameCount++; }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, E = 101, Q = 113, Z = 122, Delete = 127,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
        LeftShift = 304, LeftControl = 306,
        Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4
    }

    public static class Input
    {
        private static readonly HashSet<KeyCode> Held = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> Down = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> Up = new HashSet<KeyCode>();
        private static readonly Dictionary<string, float> Axes = new Dictionary<string, float>();
        private static readonly Dictionary<string, bool> Buttons = new Dictionary<string, bool>();

        public static Vector3 mousePosition { get; set; }
        public static Vector2 mouseScrollDelta { get; set; }

        /// <summary>Host side: press or release a key (or mouse button) for the coming frame.</summary>
        public static void SetKey(KeyCode key, bool pressed)
        {
            if (pressed && Held.Add(key)) Down.Add(key);
            if (!pressed && Held.Remove(key)) Up.Add(key);
        }
        public static void SetAxis(string name, float value) => Axes[name] = value;
        public static void SetButton(string name, bool value) => Buttons[name] = value;

        public static bool GetKey(KeyCode key) => Held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => Down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => Up.Contains(key);
        public static bool GetMouseButton(int b) => GetKey(KeyCode.Mouse0 + b);
        public static bool GetMouseButtonDown(int b) => GetKeyDown(KeyCode.Mouse0 + b);
        /// <summary>
        /// An axis the host never set reads 0 here, while Unity throws for an axis that is not set
        /// up in its input settings.
        /// </summary>
        public static float GetAxis(string name) => Axes.TryGetValue(name, out var v) ? v : 0;
        /// <summary>
        /// An unset button reads false here, while Unity throws for a button that is not set up.
        /// </summary>
        public static bool GetButton(string name) => Buttons.TryGetValue(name, out var v) && v;

        internal static void EndFrame() { Down.Clear(); Up.Clear(); mouseScrollDelta = Vector2.zero; }
    }

    public static class Debug
    {
        /// <summary>Host side: where log lines go; null keeps the log quiet.</summary>
        public static Action<string> Sink = Console.Error.WriteLine;
        public static void Log(object message) => Sink?.Invoke(message?.ToString());
        public static void Log(object message, Object context) => Log(message);
        public static void LogWarning(object message) => Sink?.Invoke("Warning: " + message);
        public static void LogWarning(object message, Object context) => LogWarning(message);
        public static void LogError(object message) => Sink?.Invoke("Error: " + message);
        public static void LogError(object message, Object context) => LogError(message);
        public static void LogException(Exception e) => Sink?.Invoke("Exception: " + e);
        public static void LogException(Exception e, Object context) => LogException(e);
        /// <summary>
        /// Both DrawLine overloads do nothing here; in Unity they draw a line in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
    }

    public static class Application
    {
        public static bool isQuitting { get; private set; }
        /// <summary>
        /// Only sets a flag here; Unity's Quit shuts the player down.
        /// </summary>
        public static void Quit() => isQuitting = true;
    }

    public struct LayerMask
    {
        /// <summary>The project's layer names; the host may add its own.</summary>
        public static readonly string[] Names = new[] { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" }.Concat(Enumerable.Repeat("", 26)).ToArray();
        public static int NameToLayer(string name) => name == "" ? -1 : Array.IndexOf(Names, name);
        public static string LayerToName(int layer) => layer >= 0 && layer < 32 ? Names[layer] : "";
        public static int GetMask(params string[] names) => names.Select(NameToLayer).Where(i => i >= 0).Aggregate(0, (m, i) => m | (1 << i));
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public Vector3 normal;
        public float distance;
        public Collider collider;
        public Transform transform => collider?.transform;
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);

        internal static Bounds WorldBounds(Transform t, Bounds local)
        {
            var m = t.localToWorldMatrix;
            var b = new Bounds(m.MultiplyPoint3x4(local.center), Vector3.zero);
            for (int i = 0; i < 8; i++)
                b.Encapsulate(m.MultiplyPoint3x4(local.center + Vector3.Scale(local.extents,
                    new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1))));
            return b;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        public override Bounds bounds => WorldBounds(transform, new Bounds(center, size));
    }

    public class SphereCollider : Collider
    {
        public float radius { get; set; } = 0.5f;
        public override Bounds bounds => WorldBounds(transform, new Bounds(Vector3.zero, Vector3.one * radius * 2));
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh { get; set; }
        public bool convex { get; set; }
        public override Bounds bounds => sharedMesh == null ? base.bounds : WorldBounds(transform, sharedMesh.bounds);
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public bool isKinematic { get; set; }
        public Vector3 position { get => transform.position; set => transform.position = value; }
    }

    public static class Physics
    {
        private static IEnumerable<Collider> Active() =>
            GameObject.All.Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<Collider>()).Where(c => c.enabled);

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit) => Raycast(new Ray(origin, direction), out hit, float.PositiveInfinity, ~0);
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance) => Raycast(new Ray(origin, direction), out hit, maxDistance, ~0);
        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance = float.PositiveInfinity, int layerMask = ~0)
        {
            hit = default;
            var best = float.PositiveInfinity;
            foreach (var c in Active())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                // Tests only the collider's axis-aligned world bounds, not its true shape as Unity
                // does, so hits on rotated boxes, spheres and meshes are approximate.
                var b = c.bounds;
                // As in Unity, a ray that starts inside a collider does not hit it.
                if (b.Contains(ray.origin) || !b.IntersectRay(ray, out var d) || d > maxDistance || d >= best) continue;
                best = d;
                var p = ray.GetPoint(d);
                // The normal is always the reversed ray direction, not the surface normal Unity
                // reports.
                hit = new RaycastHit { point = p, distance = d, collider = c, normal = -ray.direction };
            }
            return hit.collider != null;
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius) =>
            Active().Where(c => (c.bounds.ClosestPoint(position) - position).magnitude <= radius).ToArray();

        internal static void Step(float dt, HashSet<(Collider, Collider)> touching)
        {
            foreach (var rb in GameObject.All.Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<Rigidbody>()).ToList())
                if (!rb.isKinematic && rb.velocity.sqrMagnitude > 0) rb.position += rb.velocity * dt;

            var colliders = Active().ToList();
            // Only the non-trigger side's Rigidbody counts here, so two triggers never report
            // touching each other. Unity fires trigger events when either collider has a
            // Rigidbody.
            var bodies = colliders.Where(c => !c.isTrigger && c.GetComponentInParent<Rigidbody>() != null).ToList();
            var now = new HashSet<(Collider, Collider)>();
            foreach (var trigger in colliders.Where(c => c.isTrigger))
                foreach (var body in bodies)
                    if (trigger.bounds.Intersects(body.bounds)) now.Add((trigger, body));
            foreach (var pair in now) Send(pair, touching.Contains(pair) ? "OnTriggerStay" : "OnTriggerEnter");
            foreach (var pair in touching.Where(p => !now.Contains(p)).ToList()) Send(pair, "OnTriggerExit");
            touching.Clear();
            touching.UnionWith(now);
        }

        private static void Send((Collider trigger, Collider body) pair, string message)
        {
            foreach (var mb in pair.trigger.GetComponents<MonoBehaviour>()) PlayerLoop.CallMessage(mb, message, pair.body);
            foreach (var mb in pair.body.GetComponents<MonoBehaviour>()) PlayerLoop.CallMessage(mb, message, pair.trigger);
        }
    }

    public static class ComponentParentExtension
    {
        public static T GetComponentInParent<T>(this Component c)
        {
            for (var t = c.transform; t != null; t = t.parent)
                if (t.GetComponent<T>() is T found && found != null) return found;
            return default;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>Host side: what each scene holds; scenes themselves are not rebuilt here.</summary>
        public static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
        public static string ActiveScene { get; private set; }
        public static GameObject[] GetRootGameObjects() => GameObject.All.Where(g => g.transform.parent == null).ToArray();

        /// <summary>As in Unity, the switch happens at the end of the frame.</summary>
        public static void LoadScene(string name) => PlayerLoop.PendingScene = name;

        internal static void Switch()
        {
            var name = PlayerLoop.PendingScene;
            PlayerLoop.PendingScene = null;
            foreach (var g in GameObject.All.Where(g => g.transform.parent == null && !g.KeepOnLoad).ToList()) PlayerLoop.DestroyNow(g);
            ActiveScene = name;
            Debug.Log($"Scene \"{name}\" loaded.");
            if (Scenes.TryGetValue(name, out var build)) build();
        }
    }
}
