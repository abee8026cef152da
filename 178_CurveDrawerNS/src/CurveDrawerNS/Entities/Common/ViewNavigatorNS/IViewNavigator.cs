/*
 * Saves view state from a UIDocument; Restore then brings it back without arguments.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace CurveDrawerNS.Entities.Common.ViewNavigatorNS
{
    public interface IViewNavigator
    {
        void Save(UIDocument uidoc);
        void Restore();
    }
}
