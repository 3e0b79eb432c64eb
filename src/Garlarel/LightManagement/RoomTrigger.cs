/*
 * Builds a trigger volume for one room and reports through PlayerInRoom when something enters or
 * leaves it. Create sizes a BoxCollider from the room's world AABB, moved by the negated
 * SceneLoader.SceneOffset. The physics callbacks all feed OnEvent, which forwards only changes of
 * state.
 */
using Garlarel.SceneManagement.DTOs;
using Garlarel.Utils;
using UnityEngine;

namespace Garlarel.LightManagement
{
    [RequireComponent(typeof(Collider))]
    public class RoomTrigger : MonoBehaviour
    {
        [field: SerializeField] public PlayerInRoom    PlayerInRoom { get; private set; }
        [field: SerializeField] public Bounds          Bounds       { get; private set; }
        [field: SerializeField] public bool            lastValue    { get; private set; }
        /// <summary>
        /// Every trigger made by Create is put on this layer, so only layers that the physics
        /// collision matrix lets touch it raise its events.
        /// </summary>
        private const                  int             layer        = 21;
        public static RoomTrigger Create(Transform parent, CeramicRoom room)
        {
            var aabb = room.world_aabb.ToUnityBounds().Move(-SceneLoader.SceneOffset);
            var name = "RoomTrigger: " + room.name;

            var g = new GameObject(name);
            var bc = g.AddComponent<BoxCollider>();
            var trigger = g.AddComponent<RoomTrigger>();

            g.transform.SetParent (parent);
            g.layer                = layer;
            // The transform sits at the box center, so the collider's own center stays at zero and
            // its size equals the AABB size.
            g.transform.position   = aabb.center;
            
            bc.size      = aabb.size;
            bc.center    = Vector3.zero;
            bc.isTrigger = true;

            trigger.Bounds = aabb;
            
            return trigger;
        }

        /// <summary>
        /// AddComponent runs Awake at once, so a trigger made by Create has a PlayerInRoom before
        /// Create returns; a value already set in the inspector is kept.
        /// </summary>
        private void Awake() => PlayerInRoom ??= new PlayerInRoom();

        private void OnTriggerEnter(Collider other) => OnEvent(true);
        private void OnTriggerExit (Collider other) => OnEvent(false);
        private void OnTriggerStay (Collider other) => OnEvent(true);

        public void OnEvent(bool value)
        {
            // Stay reports true on every physics step, so only changes pass: lastValue starts
            // false, the first entry invokes with true, and an exit invokes with false.
            if (lastValue != value)
                PlayerInRoom?.Invoke(lastValue = value);
        }
    }
}
