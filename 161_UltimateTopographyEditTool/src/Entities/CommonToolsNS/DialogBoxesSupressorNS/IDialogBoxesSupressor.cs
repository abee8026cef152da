/*
 * Has Init, which takes a UIApplication, plus the parameterless Activate and DisActivate calls.
 */
using Autodesk.Revit.UI;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.DialogBoxesSupressorNS
{
    internal interface IDialogBoxesSupressor
    {
        void Init ( UIApplication uiApp );
        void Activate ();
        void DisActivate ();
    }
}
