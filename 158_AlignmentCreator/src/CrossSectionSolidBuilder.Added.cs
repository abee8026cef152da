using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using AlignmentCreator.Extensions;
using AlignmentCreator.Geometry;

internal sealed partial class CrossSectionSolidBuilder
{
    private sealed partial class FaceCollector
    {
        /// <summary>
        /// Adds the outer outline (tessellated, distinct points) of each face of a solid or of a
        /// face; other geometry (the loft edge curves) adds nothing.
        /// </summary>
        public void CollectFaces(GeometryObject geometryObject)
        {
            IEnumerable<Face> faces = geometryObject is Solid solid ? solid.Faces.Cast<Face>()
                : geometryObject is Face single ? new[] { single } : Enumerable.Empty<Face>();
            foreach (Face face in faces)
            {
                CurveLoop outline = face.GetEdgesAsCurveLoops().FirstOrDefault();
                if (outline == null) continue;
                List<XYZ> points = outline.SelectMany(curve => curve.Tessellate()).DistinctByDistance(GeometrySettings.ShortCurveTolerance);
                if (points.Count >= 3) Faces.Add(points);
            }
        }
    }

    private sealed partial class LoftContext
    {
        /// <summary>
        /// The profile at the path fraction: each guide line (start loop to end loop, along the
        /// unrolled axis) is cut at that station, and the cut points, lateral offset and height of
        /// the profile, are set on the path point across the path's direction in plan.
        /// </summary>
        public void AddStationProfile(double parameter)
        {
            double length = Path.GetExactLength();
            double station = parameter * length;
            List<XYZ> profilePoints = new List<XYZ>();
            foreach (Line line in Lines)
            {
                if (Math.Abs(line.Direction.Y) < 1E-09) continue;
                XYZ point = line.Origin + line.Direction * ((station - line.Origin.Y) / line.Direction.Y);
                profilePoints.Add(point);
            }

            // The path curve holding the station, and the station's point and direction on it.
            List<Curve> curves = Path.ToList();
            double start = 0.0;
            Curve curve = curves.Last();
            foreach (Curve candidate in curves)
            {
                if (station <= start + candidate.Length) { curve = candidate; break; }
                start += candidate.Length;
            }
            double fraction = curve.Length > 0 ? Math.Max(0.0, Math.Min(1.0, (station - start) / curve.Length)) : 0.0;
            XYZ pathPoint = curve.Evaluate(fraction, true);
            XYZ direction = curve.GetEndPoint(1).Subtract(curve.GetEndPoint(0)).Flat(0.0);
            if (direction.GetLength() < 1E-09) return;
            XYZ across = direction.Normalize().CrossProduct(XYZ.BasisZ);
            List<XYZ> placed = profilePoints.Select(p => pathPoint + across * p.X + XYZ.BasisZ * p.Z).DistinctByDistance(GeometrySettings.ShortCurveTolerance);
            if (placed.Count < 2) return;
            List<Curve> segments = Enumerable.Range(0, placed.Count - 1).Select(i => (Curve)Line.CreateBound(placed[i], placed[i + 1])).ToList();
            Profiles.Add(new AlignmentCreator.Common.Modes.CrossSectionsMode.Data.StationProfile(station, CurveLoop.Create(segments)));
        }
    }
}
