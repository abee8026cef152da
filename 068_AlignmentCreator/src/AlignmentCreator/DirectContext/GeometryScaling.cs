/*
 * Rescales a solid about its bounding-box centre by the ratio of a given corner distance to a
 * reference distance fixed at construction.
 */
using Autodesk.Revit.DB;
using System;

namespace AlignmentCreator.DirectContext
{
    public class GeometryScaling
    {
        private double _etalonCornersDistance = 1;

        public GeometryScaling(double etalonCornersDistance)
        {
            _etalonCornersDistance = etalonCornersDistance;
        }

        public Solid ScaleByView(Document doc, double cornersDistance, Solid solid)
        {
            if (solid == null) { return null; }

            var bb = solid.GetBoundingBox();
            var center = (bb.Transform.OfPoint(bb.Min) + bb.Transform.OfPoint(bb.Max));
            center = center.Multiply(0.5);
            // For example, a reference of 10 and a cornersDistance of 25 give a scale of 2.5; a
            // ratio that rounds to 1.000 at three decimals returns the solid unchanged.
            var scale = cornersDistance / _etalonCornersDistance;
            bool needScale = Math.Round(scale, 3).Equals(1);
            if (needScale) { return solid; }

            // If either transform throws, the exception is swallowed and the method returns
            // whatever solid holds at that point.
            try
            {
                var scaleTransform = Transform.Identity;
                // Scaling the basis scales about the origin, so the solid is then translated to
                // put its new bounding-box centre back on the old one.
                scaleTransform = scaleTransform.ScaleBasis(scale);
                solid = SolidUtils.CreateTransformed(solid, scaleTransform);
                bb = solid.GetBoundingBox();
                var scaledCenter = (bb.Transform.OfPoint(bb.Min) + bb.Transform.OfPoint(bb.Max)) / 2;
                solid = SolidUtils.CreateTransformed(solid, Transform.CreateTranslation(center - scaledCenter));
            }
            catch (Exception)
            {
            }
            return solid;
        }


    }
}
