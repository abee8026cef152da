/*
 * Declares simulated input: a push and a drop, starting and stopping a repeating clicker, and a
 * wheel click that needs a UIDocument.
 */
using Autodesk.Revit.UI;

namespace UltimateTopographyEditTool.Entities.StartModeNS.PointsSelectorNS.ClickSimulatorNS
{
    interface IClickSimulator
    {
        void SimulatePush();
        void SimulateDrop();
        void StartMultiClicker();
        void StopMultiClicker();
        void SimulateMouseWheelClick(UIDocument uiDoc);
    }
}
