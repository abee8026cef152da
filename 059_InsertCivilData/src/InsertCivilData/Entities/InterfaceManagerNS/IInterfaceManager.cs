/*
 * Declares view adjustments: turning on the mass category or all categories, setting a plan view's
 * range from a maximum elevation, and turning off topography triangulation.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace InsertCivilData.Entities.InterfaceManagerNS
{
    internal interface IInterfaceManager
    {
        void TurnOnMassCategory(UIDocument uiDocument);
        void TurnOnAllCategories(View view);
        void SetUnlimitedViewRangeOnHeight(ViewPlan viewPlan, double maxElevation);
        void TurnOffTopoTriangulation(View view);
    }
}
