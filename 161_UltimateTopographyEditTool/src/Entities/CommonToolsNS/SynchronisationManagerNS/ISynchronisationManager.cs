/*
 * Init takes the UIControlledApplication, which Revit hands over at startup, and
 * IsInSynchronisationMode reports the current mode as a bool.
 */
using Autodesk.Revit.UI;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.SynchronisationManagerNS
{
    public interface ISynchronisationManager
    {
        void Init(UIControlledApplication uiControlledApplication);

        bool IsInSynchronisationMode();
    }
}
