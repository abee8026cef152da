/*
 * Moves a picked point onto the view's working plane: 3D and unmatched views keep it as is, plans
 * take the cut plane elevation as Z, and sections zero the crop box Z coordinate. Adjust stores
 * the view's document, which GetCutElevation needs, so that helper works only after Adjust.
 */
using Autodesk.Revit.DB;

namespace UltimateTopographyEditTool.Entities.StartModeNS.PointsSelectorNS.PointsAdjusterNS
{
    internal class PointsAdjuster : IPointsAdjuster
    {
        private Document _doc;

        public XYZ Adjust(XYZ point, View view)
        {
            _doc = view.Document;
            switch (view)
            {
                case View3D:
                    return point;
                case ViewPlan viewPlan:
                    return AdjustOriginToCutPlane(point, viewPlan);
                case ViewSection viewSection:
                    return AdjustOrogonToViewSection(point, viewSection);
                default:
                    return point;
            }
        }

        private XYZ AdjustOrogonToViewSection(XYZ origin, ViewSection viewSection)
        {
            var transform = viewSection.CropBox.Transform.Inverse;

            var newOrigin = transform.OfPoint(origin);
            // In crop box coordinates, dropping Z puts the point on the crop box's XY plane before
            // it is mapped back to model coordinates.
            var adjustedPoint = new XYZ(newOrigin.X, newOrigin.Y, 0);
            return transform.Inverse.OfPoint(adjustedPoint);
        }

        private XYZ AdjustOriginToCutPlane(XYZ origin, ViewPlan viewPlan)
        {
            var cutElevation= GetCutElevation(viewPlan);
            return new XYZ(origin.X, origin.Y, cutElevation);
        }

        private double GetCutElevation(ViewPlan viewPlan)
        {
            var planeViewRange = viewPlan.GetViewRange();
            // A cut plane level id that does not resolve to a Level gives elevation 0.
            if (!(_doc.GetElement(planeViewRange.GetLevelId(PlanViewPlane.CutPlane)) is Level level))
                return 0;

            // For example, a level at 10 with a cut offset of 4 gives Z = 14.
            var elevation = level.ProjectElevation;
            var offset = planeViewRange.GetOffset(PlanViewPlane.CutPlane);

            return elevation + offset;
        }
    }
}
