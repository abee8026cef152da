using System;
using System.Runtime.InteropServices;
using System.Threading;
using Autodesk.Revit.UI;

namespace UltimateTopographyEditTool.Entities.StartModeNS.PointsSelectorNS.ClickSimulatorNS
{
    /// <summary>
    /// Presses and releases mouse buttons where the pointer is. The multi-clicker presses the left
    /// button again and again while it runs, so that a pick the loop starts anew takes the button
    /// the user still holds.
    /// </summary>
    internal class ClickSimulator : IClickSimulator
    {
        private const uint MOUSEEVENTF_LEFTDOWN = 0x0002;
        private const uint MOUSEEVENTF_LEFTUP = 0x0004;
        private const uint MOUSEEVENTF_MIDDLEDOWN = 0x0020;
        private const uint MOUSEEVENTF_MIDDLEUP = 0x0040;
        private const int Interval = 100;

        private Timer _multiClicker;

        public void SimulatePush() => mouse_event(MOUSEEVENTF_LEFTDOWN, 0, 0, 0, UIntPtr.Zero);

        public void SimulateDrop() => mouse_event(MOUSEEVENTF_LEFTUP, 0, 0, 0, UIntPtr.Zero);

        public void StartMultiClicker()
        {
            if (_multiClicker == null)
                _multiClicker = new Timer(_ => SimulatePush(), null, Interval, Interval);
        }

        public void StopMultiClicker()
        {
            _multiClicker?.Dispose();
            _multiClicker = null;
        }

        /// <summary>
        /// A middle-button click in the document's active view (none without an open view).
        /// </summary>
        public void SimulateMouseWheelClick(UIDocument uiDoc)
        {
            if (uiDoc?.ActiveView == null)
                return;
            mouse_event(MOUSEEVENTF_MIDDLEDOWN, 0, 0, 0, UIntPtr.Zero);
            mouse_event(MOUSEEVENTF_MIDDLEUP, 0, 0, 0, UIntPtr.Zero);
        }

        [DllImport("user32.dll")]
        private static extern void mouse_event(uint dwFlags, uint dx, uint dy, uint dwData, UIntPtr dwExtraInfo);
    }
}
