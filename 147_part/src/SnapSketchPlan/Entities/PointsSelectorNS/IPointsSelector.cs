using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace SnapSketchPlan.Entities.PointsSelectorNS
{
    /// <summary>
    /// Lets the user pick the point the sketch plane goes through; null when the pick is cancelled.
    /// </summary>
    internal interface IPointsSelector
    {
        XYZ GetPoint(UIApplication uiApp);
    }
}
