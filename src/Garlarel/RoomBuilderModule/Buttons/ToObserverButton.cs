/*
 * On pointer down, not on release, switches the shared CameraModeHandler to observer mode.
 */
using Garlarel.UI;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Garlarel.RoomBuilderModule.Buttons
{
    public class ToObserverButton : MonoBehaviour, IPointerDownHandler
    {
        public void OnPointerDown(PointerEventData eventData)
        {
            CameraModeHandler.Instance.ToObserverMode();
        }
    }
}
