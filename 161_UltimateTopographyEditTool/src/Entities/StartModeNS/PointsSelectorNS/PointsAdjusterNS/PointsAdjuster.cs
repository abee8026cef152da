/*
 * Moves a picked point onto the working plane of the view it was picked in. Plan views keep X and
 * Y and set Z to the cut-plane elevation. Section views flatten the point onto the crop box's
 * local XY plane. 3D views and any other view types return the point unchanged. Adjust stores the
 * view's document, which GetCutElevation then uses to resolve the cut-plane level.
 */
using Autodesk.Revit.DB;

namespace UltimateTopographyEditTool.Entities.StartModeNS.PointsSelectorNS.PointsAdjusterNS
{
    /// <summary>
    /// Points adjuster.
    /// </summary>
    internal class PointsAdjuster : IPointsAdjuster
    {
        /// <summary>
        /// The document.
        /// </summary>
        private Document _doc;


        /// <inheritdoc/>
        public XYZ Adjust(XYZ point, View view)
        {
            // Stored on every call so that GetCutElevation looks up the level in the current
            // view's document.
            _doc = view.Document;

            // View types that match neither case below fall through and come back unchanged.
            if (!(view is View3D)) 
            {
                switch (view)
                {
                    case ViewPlan viewPlan:
                        return AdjustOriginToCutPlane(point, viewPlan);
                    case ViewSection viewSection:
                        return AdjustOrogonToViewSection(point, viewSection);
                }
            }

            return point;
        }


        /// <summary>
        /// Корректирует точку под плоскость.
        /// </summary>
        /// <param name="origin">Точка.</param>
        /// <param name="viewSection">Плоскость разреза.</param>
        /// <returns>Откорректированная точка.</returns>
        private XYZ AdjustOrogonToViewSection(XYZ origin, ViewSection viewSection)
        {
            // The crop box transform maps view-local coordinates to model space, so its inverse
            // brings the model point into the view's frame, where local Z is the depth along the
            // view direction.
            var inverseTransform = viewSection.CropBox.Transform.Inverse;
            var localOrigin = inverseTransform.OfPoint(origin);
            // Dropping local Z projects the point onto the plane through the crop box origin:
            // local (3, 4, 7) becomes (3, 4, 0).
            var zeroedZLocalOrigin = new XYZ(localOrigin.X, localOrigin.Y, 0);

            // Inverting the inverse gives back the crop box transform, returning the flattened
            // point to model coordinates.
            return inverseTransform.Inverse.OfPoint(zeroedZLocalOrigin);
        }


        /// <summary>
        /// Корректирует точку под плоскость плана.
        /// </summary>
        /// <param name="origin">Точка.</param>
        /// <param name="viewPlan">План.</param>
        /// <returns>Откорректированная точка.</returns>
        private XYZ AdjustOriginToCutPlane(XYZ origin, ViewPlan viewPlan)
        {
            var cutPlaneElevation = GetCutElevation(viewPlan);

            return new XYZ(origin.X, origin.Y, cutPlaneElevation);
        }


        /// <summary>
        /// Получает высоту плоскости плана.
        /// </summary>
        /// <param name="viewPlan">План.</param>
        /// <returns>Высота плоскости плана.</returns>
        private double GetCutElevation(ViewPlan viewPlan)
        {
            var viewRange = viewPlan.GetViewRange();
            var level = _doc.GetElement(viewRange.GetLevelId(PlanViewPlane.CutPlane)) as Level;

            // A missing or non-level element makes the elevation 0, so the point lands at Z 0.
            if (level is null)
                return 0;

            var levelProjectElevation = level.ProjectElevation;
            var offset = viewRange.GetOffset(PlanViewPlane.CutPlane);

            // A level at 10 with a cut offset of 4 gives Z 14, in Revit internal units.
            return levelProjectElevation + offset;
        }
    }
}
