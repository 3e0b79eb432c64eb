/*
 * Keeps one RoomTrigger per CeramicRoom under this object, allows enumerating them, and combines
 * several triggers' presence events into one callback.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Garlarel.UI;
using Garlarel.SceneManagement.DTOs;
using UnityEngine;

namespace Garlarel.LightManagement
{
    public class RoomManager : MonoBehaviour, IEnumerable<RoomTrigger>
    {

        /// <summary>
        /// Each access searches the scene and creates a new RoomManager GameObject when none
        /// exists.
        /// </summary>
        public static RoomManager Instance
        {
            get { return FindObjectOfType<RoomManager>() ??
                    new GameObject("RoomManager").AddComponent<RoomManager>();
            }
        }
        
        /// <summary>
        /// CeramicRoom defines no equality, so rooms are keyed by reference: the same instance gets
        /// one trigger, while a separate copy gets its own.
        /// </summary>
        public void CreateRoom(CeramicRoom room)
        {
            if (_triggers.TryGetValue(room, out var _))
                return;

            var trigger = RoomTrigger.Create(transform, room);
            _triggers.Add(room, trigger);
        }

        /// <summary>
        /// Whenever any trigger in the list fires, action receives whether at least one of them has
        /// lastValue set, rather than the firing trigger's own value.
        /// </summary>
        public void AddListenerIfAny(List<RoomTrigger> triggers, System.Action<bool> action)
        {
            if(triggers == null)
                return;
            if(action == null)
                return;
            
            foreach (var trigger in triggers)
            {
                trigger.PlayerInRoom.AddListener((value) =>
                    action(triggers.Any(x => x.lastValue)));
            }   
        }

        public IEnumerator<RoomTrigger> GetEnumerator() => _triggers.Values.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => _triggers.Values.GetEnumerator();

        private Dictionary<CeramicRoom, RoomTrigger> _triggers = new Dictionary<CeramicRoom, RoomTrigger>();
    }
    
}
