using System;
using System.Collections.Generic;
using System.Linq;
using AlignmentCreator.Geometry.Triangulation.Delaunay.Interfaces;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.PointClouds;
using g3;
using PointCloudAnalyzer.Geometry;
using Vector2d = AlignmentCreator.Others.MinimumBoundingBox.Vector2d;

namespace PointCloudAnalyzer; // the point cloud tool's own classes: other parts hold global classes of the same names

// The other half of PointCloudSectionBuilder: the sampling by spacing, and the bodies of the delegates that
// the builder hands to its queries.
internal sealed partial class PointCloudSectionBuilder
{
    /// <summary>
    /// One point for each plan cell of the spacing, the lowest one in it (the ground under what stands on it).
    /// </summary>
    private List<XYZ> uw(float spacing, List<XYZ> points)
    {
        return points
            .GroupBy(point => ((long)Math.Floor(point.X / spacing), (long)Math.Floor(point.Y / spacing)))
            .Select(cell => cell.OrderBy(point => point.Z).First())
            .ToList();
    }

    private sealed partial class CollectContext
    {
        /// <summary>
        /// Whether the point lies inside the region's bottom outline, in plan.
        /// </summary>
        public bool wn(XYZ point) => PolygonFunctions.PolygonContains(point, BoundaryPoints);

        /// <summary>
        /// A piece of a region too full of points is collected as a region of its own.
        /// </summary>
        public void wn(Solid piece) => Owner.CollectSections(Instance, piece, Sections, SplitLargeSections);
    }

    private sealed partial class SectionQueryContext
    {
        /// <summary>
        /// A cell of a box too full of points is collected as a box of its own.
        /// </summary>
        public void vb(BoundingBoxXYZ cell) => Owner.CollectSectionsInBox(Instance, cell, Sections);

        /// <summary>
        /// A cloud point, from the cloud's coordinates into the model's.
        /// </summary>
        public XYZ vb(CloudPoint point) => Instance.GetTotalTransform().OfPoint(new XYZ(point.X, point.Y, point.Z));
    }

    private sealed partial class ThicknessContext
    {
        /// <summary>
        /// The cell's outline extruded up by the region's thickness.
        /// </summary>
        public Solid wp(CurveLoop loop) => GeometryCreationUtilities.CreateExtrusionGeometry(new List<CurveLoop> { loop }, XYZ.BasisZ, Thickness);
    }

    private sealed partial class BoxContext
    {
        /// <summary>
        /// A point in the box's own coordinates.
        /// </summary>
        public XYZ wr(XYZ point) => Box.Transform.Inverse.OfPoint(point);
    }

    private sealed partial class DelegateCache
    {
        /// <summary>Sections are triangulated from the smallest to the fullest.</summary>
        public int wc(PointCloudAnalyzer.Analysis.Entities.Section section) => section.Points.Count;

        public IPoint wc(XYZ point) => GeometryExtensions.ToDelaunayPoint(point);

        public XYZ wc(Vector3d vertex) => GeometryExtensions.ToXyz(vertex);

        public XYZ wc(Vector2d corner) => new XYZ(corner.X, corner.Y, 0);

        public bool wc(Solid solid) => solid != null;

        public bool wc(Face face) => face is PlanarFace;

        /// <summary>A face looking down: the bottom of the solid.</summary>
        public bool wc(PlanarFace face) => face.FaceNormal.IsAlmostEqualTo(XYZ.BasisZ.Negate());

        public IPoint wd(XYZ point) => GeometryExtensions.ToDelaunayPoint(point);

        public XYZ wd(Vector3d vertex) => GeometryExtensions.ToXyz(vertex);

        public bool wd(Solid solid) => solid.Volume > 0;

        public IPoint we(XYZ point) => GeometryExtensions.ToDelaunayPoint(point);

        public XYZ we(Vector3d vertex) => GeometryExtensions.ToXyz(vertex);

        public bool we(Solid solid) => solid != null;

        public bool wf(Solid solid) => solid.Volume > 0;

        public double wf(XYZ point) => point.X;

        public double wg(XYZ point) => point.Y;

        public double wh(XYZ point) => point.Z;

        public Vector2d bby(XYZ point) => new Vector2d(point.X, point.Y);

        public double bbz(XYZ point) => point.X;

        public double bca(XYZ point) => point.Y;

        public double bcb(XYZ point) => point.Z;

        public double bcd(PlanarFace face) => face.Area;
    }
}
