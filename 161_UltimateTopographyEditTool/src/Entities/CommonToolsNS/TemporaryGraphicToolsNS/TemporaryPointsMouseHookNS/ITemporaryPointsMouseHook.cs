/*
 * Register binds the hook to a native handle, and Activate and Deactivate switch it on and off.
 * Its events carry nullable System.Drawing points, and the rectangle move and press events carry
 * two of them.
 */
using System;
using System.Drawing;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.TemporaryGraphicToolsNS.TemporaryPointsMouseHookNS
{
    internal interface ITemporaryPointsMouseHook
    {
        void Register(nint uiapp);

        void Unregister();

        void Activate();

        void Deactivate();

        event Action<Point?> Move;

        event Action<Point?, Point?> MoveRectangle;

        event Action MouseLongPressedInOnePosition;

        event Action<Point?> Pushed;

        event Action<Point?, Point?> PushedRectangle;
    }
}
