/*
 * Init takes the UIControlledApplication, and two bool queries report whether API features are
 * available.
 */
using Autodesk.Revit.UI;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.VersionCheckerNS
{
    internal interface IVersionChecker
    {
        void Init(UIControlledApplication uiApp);

        bool IsDeleteThrowAPIAvailable();

        bool IsPluralAddingPointsAvailable();
    }
}
