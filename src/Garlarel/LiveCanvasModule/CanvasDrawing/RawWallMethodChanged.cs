using Garlarel.RoomBuilderModule;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Garlarel.LiveCanvasModule.CanvasDrawing
{
    public class RawWallMethodChanged : EventArgs
    {
        public RectTransform Rect;
        public WallChangeMethod Method;
        public RawWallMethodChanged(Toggle left, Toggle right, RectTransform rect)
        {
            Rect = rect;
            if (left.isOn && right.isOn)
            {
                Method = WallChangeMethod.ChangeBoth;
            }
            else if (left.isOn)
            {
                Method = WallChangeMethod.ChangeLeft;
            }
            else if (right.isOn)
            {
                Method = WallChangeMethod.ChangeRight;
            }
            else
            {
                Method = WallChangeMethod.Nothing;
            }
        }
    }
}
