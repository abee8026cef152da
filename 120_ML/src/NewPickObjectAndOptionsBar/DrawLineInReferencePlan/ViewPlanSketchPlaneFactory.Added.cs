using Autodesk.Revit.DB;

namespace ML.NewPickObjectAndOptionsBar.DrawLineInReferencePlan
{
    public partial class ViewPlanSketchPlaneFactory
    {
        /// <summary>
        /// The point moved up or down to the height, its plan position kept.
        /// </summary>
        private static XYZ ResetHeight(XYZ point, double height)
        {
            return new XYZ(point.X, point.Y, height);
        }
    }
}
