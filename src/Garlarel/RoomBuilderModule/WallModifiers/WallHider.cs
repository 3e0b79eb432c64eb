/*
 * Hides a wall's renderer and children while the camera looks the same way as WallDirection, and
 * shows them again when it turns back. WorkMode holds the current state, WaitToHide or WaitToShow,
 * and each state swaps itself for the other when its condition is met.
 */
using System;
using UnityEngine;

namespace Garlarel.RoomBuilderModule.WallModifiers
{
    public class WallHider : MonoBehaviour
    {
        /// <summary>
        /// Static, so it affects every WallHider: visible walls stay visible, and hidden ones show
        /// on their next Update.
        /// </summary>
        public static bool       Disabled;
        public        MeshRenderer MR;
        public Vector3 WallDirection;
        private Action             WorkMode;

        private void Start() => 
            WorkMode = WaitToHide;

        private void Update()
        {
            WorkMode.Invoke();
            
            if (MR != null)
            {
                Debug.DrawLine(MR.transform.position, MR.transform.position + WallDirection * 100);
                Debug.DrawLine(Camera.main.transform.position, Camera.main.transform.position + Camera.main.transform.forward * 100, Color.red);
            }
        }

        private void WaitToShow()
        {
            // Only the sign of the dot product counts, so WallDirection need not be normalized.
            // With WallDirection (0,0,1), a camera forward of (0,0,-1) gives -1 and shows the
            // wall; exactly 0 also shows it.
            if (Vector3.Dot(Camera.main.transform.forward, WallDirection) <= 0 || Disabled)//Player look on the wall
            {
                WorkMode = WaitToHide; 
                TurnChilds(true);
                TurnMR(true);
            }
        }

        private void WaitToHide()
        {
            if (Disabled)
                return;
            // A camera forward of (0,0,1) against WallDirection (0,0,1) gives 1, which is above 0,
            // so the wall hides.
            if (Vector3.Dot(Camera.main.transform.forward, WallDirection) > 0)//Player look back to wall
            {
                WorkMode = WaitToShow;
                TurnChilds(false);
                TurnMR(false);
            }
        }

        private void TurnChilds(bool value) 
        {
            // Only direct children are toggled; deactivating a child also hides everything below
            // it.
            int childCount = transform.childCount;

            for (int i = 0; i < childCount; i++)
                transform.GetChild(i).gameObject.SetActive(value);
        }

        private void TurnMR(bool value)
        {
            if (MR != null)
                MR.enabled = value;
        }
    }
}
