/*
 * Declares hook registration from a UIApplication, paired with a parameterless Unregister.
 */
using Autodesk.Revit.UI;

namespace UltimateTopographyEditTool.Entities.StartModeNS.PathAnalyserNS.TabHookNS
{
    interface ITabHook
    {
        void Register(UIApplication uiApplication);
        void Unregister();
    }
}
