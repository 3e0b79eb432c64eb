/*
 * On start, if the SceneInfoHolder singleton exists and holds scene info, passes its scene JSON
 * and resources to the TCP command handler to load.
 */
using UnityEngine;
using Garlarel.Menu;
using Garlarel.Network;

namespace Garlarel.SceneLoading {
    public class LoadingTypeManager : MonoBehaviour {
        [SerializeField]
        private TCPCommandHandler _commandHandler = default;
        
        void Start () {
            if (SceneInfoHolder.Instance != null && SceneInfoHolder.Instance.InfoHolded)
            {
                _commandHandler.LoadScene(SceneInfoHolder.Instance.JScene, SceneInfoHolder.Instance.Resources);
                return;
            }
        }
    }
}
