/*
 * Init takes the UIApplication. The other members are Esc, EscFromKeyBoard, separate PushShift and
 * ReleaseShift calls, and SendString for text.
 */
using Autodesk.Revit.UI;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.PressKeyNS
{
    internal interface IPressKey
    {
        void Init(UIApplication uiapp);

        void Esc();

        void EscFromKeyBoard();

        void PushShift();

        void ReleaseShift();

        void SendString(string text);
    }
}
