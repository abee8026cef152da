/*
 * Declares keyboard input helpers: an Init that takes a UIApplication, sending a string, and
 * pressing or releasing Ctrl and Alt.
 */
using Autodesk.Revit.UI;
using System.Windows;

namespace InsertCivilData.Entities.PressKeyNS
{
    internal interface IPressKey
    {
        void Init(UIApplication uiapp);
        void SendString(string text);
        void PressCtrl();
        void ReleaseCtrl();
        void PressAlt();
        void ReleaseAlt();
    }
}
