/*
 * Declares a window contract in which Show takes the UIApplication and Close takes nothing.
 */
using Autodesk.Revit.UI;

namespace UltimateTopographyEditTool.Entities.MatchReferenceIndividualNS.MatchReferenceWindowNS
{
    interface IMatchReferenceWindow
    {
        void Show(UIApplication uiApplication);
        void Close();
    }
}
