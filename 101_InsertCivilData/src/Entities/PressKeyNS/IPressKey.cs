/*
 * Contract for sending text and for pressing or releasing Ctrl and Alt. Only Init receives the
 * UIApplication; the other members take none.
 */
using Autodesk.Revit.UI;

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
