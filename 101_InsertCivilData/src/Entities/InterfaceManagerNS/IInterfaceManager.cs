/*
 * Adjusts how Revit views display: shows the mass category or all categories, extends a plan's
 * view range up to an elevation, hides topography triangulation, and makes all worksets visible.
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
        void MakeVisibleAllWorksets(View view);
    }
}
