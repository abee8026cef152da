/*
 * Builds a fixed reference spline and scales lists of curves, always returning transformed copies.
 * The spline is a NURBS through four stored control points with equal weights, and its basis is
 * then scaled by 0.3048. ScaleCurves scales any curves uniformly about the origin.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace SoftscapeArea.VelveRa.Entities.SpecifySurfaceRegionPreviewCreatorNS
{
    public static class EtalonCurvesSculpturing
    {
        /// <summary>
        /// This list is public and mutable and is passed straight into the spline, so any change to
        /// it changes every spline built afterwards.
        /// </summary>
        public static List<XYZ> EtalonCtrlPoints = new List<XYZ>()
        {
            new XYZ(0.0, 0.0, 0.0),
            new XYZ(0.983759843, 0.0, 0.0),
            new XYZ(1.31167979, 0.0, 3.279199475),
            new XYZ(3.279199475, 0.0, 3.279199475),
        };

        /// <summary>
        /// Creates basic X=Y=1.0 ft, Z=1.0 ft spline.
        /// </summary>
        public static Curve CreateEtalonSpline()
        {
            List<XYZ> pts = EtalonCtrlPoints;

            List<double> weightsList = new List<double>();
            for (int i = 0; i < pts.Count; i++)
            {
                // Weights of 1.0 on every point make the NURBS non-rational, so the shape depends
                // only on the point positions.
                weightsList.Add(1.0);
            }

            Curve spline = NurbSpline.CreateCurve(pts, weightsList);

            // Feet to meters transformation required.
            Transform transformation = Transform.Identity;
            // ScaleBasis scales about the origin; for example, a coordinate of 10 becomes 3.048.
            transformation = transformation.ScaleBasis(0.3048);

            return spline.CreateTransformed(transformation);
        }

        /// <summary>
        /// Scale curves. Originals won't change.
        /// </summary>
        public static List<Curve> ScaleCurves(List<Curve> curves, double scale)
        {
            Transform transformation = Transform.Identity;
            // A scale of 2 doubles each point's distance from the origin, so curves away from the
            // origin also move.
            transformation = transformation.ScaleBasis(scale);

            List<Curve> scaledCurves = new List<Curve>();
            foreach (Curve curv in curves)
            {
                Curve newCurv = curv.CreateTransformed(transformation);
                scaledCurves.Add(newCurv);
            }

            return scaledCurves;
        }
    }
}
