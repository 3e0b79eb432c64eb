/*
 * Extension methods: numbered enumeration, awaiting Unity's async operations, bounds of a renderer
 * with its children, and moving objects between layers and back.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using UnityEngine;

namespace Garlarel.Utils.Extensions
{
    public static class Extensions
    {
        /// <summary>
        /// Pairs each item with a zero-based index. The counter starts at 0 again each time the
        /// result is enumerated, since it lives inside the iterator.
        /// </summary>
        public static IEnumerable<(int, T)> Enumerate<T>(this IEnumerable<T> source)
        {
            var i = 0;
            foreach (var item in source)
                yield return (i++, item);
        }

        /// <summary>
        /// Makes an AsyncOperation awaitable. An operation that is already done completes at once;
        /// otherwise it completes on its completed event. The await gives no value because the
        /// awaiter comes from the non-generic Task.
        /// </summary>
        public static TaskAwaiter GetAwaiter(this AsyncOperation operation)
        {
            var source = new TaskCompletionSource<object>();
            if (operation.isDone)
                source.SetResult(null);
            else
                operation.completed += _ => source.TrySetResult(null);
            return ((Task)source.Task).GetAwaiter();
        }

        /// <summary>
        /// Starts from the renderer's own world bounds and grows them to hold every renderer
        /// GetComponentsInChildren finds. That list includes this renderer and, without
        /// includeInactive, only active children.
        /// </summary>
        public static Bounds GetBoundsIncludingChildren(this Renderer renderer)
        {
            var bounds = renderer.bounds;
            foreach (var child in renderer.GetComponentsInChildren<Renderer>())
                bounds.Encapsulate(child.bounds);
            return bounds;
        }

        /// <summary>
        /// Puts the object and everything below it on the layer and returns the layers they had.
        /// </summary>
        public static Dictionary<GameObject, int> SetLayerRecursively(this GameObject gameObject, int layer)
        {
            var old = new Dictionary<GameObject, int>();
            // Passing true also covers inactive objects. The result holds every object visited,
            // the root included, so SetLayersRecursively can restore them later.
            foreach (var t in gameObject.GetComponentsInChildren<Transform>(true))
            {
                old[t.gameObject] = t.gameObject.layer;
                t.gameObject.layer = layer;
            }
            return old;
        }

        /// <summary>
        /// An object missing from the dictionary keeps its current layer. With includeChildren
        /// false, only this object is restored.
        /// </summary>
        public static void SetLayersRecursively(this GameObject gameObject, Dictionary<GameObject, int> layers, bool includeChildren)
        {
            var targets = includeChildren ? gameObject.GetComponentsInChildren<Transform>(true) : new[] { gameObject.transform };
            foreach (var t in targets)
                if (layers.TryGetValue(t.gameObject, out var layer))
                    t.gameObject.layer = layer;
        }
    }
}
