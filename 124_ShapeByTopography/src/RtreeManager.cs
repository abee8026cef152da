/*
 * Builds RTree spatial indexes over Revit geometry (curves, points, slab shape vertices,
 * triangles, lines), either from full 3D coordinates or from GeometryHelpers.ProjectToXY results
 * for plan lookups. Every index builder funnels through GetRectangleFromPoints, which turns a
 * point set into an axis-aligned box padded by a tolerance. Alongside it sit tolerance-based point
 * deduplication, equality comparers for points and line segments, a failures preprocessor that
 * clears warnings and resolves a fixed list of failures during a transaction, and a command that
 * runs ShapeFloor against fixed element ids.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.Attributes;

using RTree;
using Rectangle = RTree.Rectangle;

namespace ShapeByTopography
{

    public class RtreeManager
    {
        /// <summary>
        /// The box half-size used to look up a point projected onto the terrain.
        /// </summary>
        public static double toleranceProjection = 0.001;

        public RtreeManager() { }

        /// <summary>
        /// Gives the same box as GetRectangle(XYZ, double): a cube of half-size tolerance around
        /// center.
        /// </summary>
        public Rectangle CreateRectFromCenter(XYZ center, double tolerance)
        {
            return GetRectangle(center, tolerance);
        }

        /// <summary>
        /// Each curve is keyed by the padded box of its tessellated points, so an Intersects query
        /// returns curves whose padded box overlaps the query box.
        /// </summary>
        public RTree<Curve> CreateRTreeFromCurves(
           IList<Curve> curves,
           
           double tolerance)
        {
            var tree = new RTree<Curve>();
            foreach (var curve in curves)
            {
                var box = GetRectangle(curve, tolerance);
                tree.Add(box, curve);
               
            }
           
            return tree;
        }
        /// <summary>
        /// Vertices are keyed by their 3D Position; the tree returns the SlabShapeVertex itself so
        /// callers can edit it.
        /// </summary>
        public RTree<SlabShapeVertex> CreateRTreeFromSlabVertices(
            IList<SlabShapeVertex> points,
            double tolerance)
        {
            var tree = new RTree<SlabShapeVertex>();
            foreach (var point in points)
            {

                var box = GetRectangleFromPoints(new List<XYZ> { point.Position }, tolerance);
                tree.Add(box, point);
               
            }
            return tree;
        }

        public Rectangle GetRectangle(Curve curve, double tolerance)
        {
            // The box is taken over the tessellated points, not the exact curve.
            var points = curve.Tessellate().ToList();
            return GetRectangleFromPoints(points, tolerance);
            
        }

        /// <summary>
        /// Example: one point (1,2,3) with tolerance 0.5 gives X 0.5..1.5, Y 1.5..2.5, Z 2.5..3.5.
        /// </summary>
        public Rectangle GetRectangleFromPoints(
            IList<XYZ> points,
            double tolerance)
        {
            // LINQ Min and Max throw InvalidOperationException on an empty list, so callers must
            // pass at least one point.
            var minX = points.Min(a => a.X)  - tolerance;
            var maxX = points.Max(a => a.X)  + tolerance;
            var minY = points.Min(a => a.Y)  - tolerance;
            var maxY = points.Max(a => a.Y) + tolerance;
            var minZ = points.Min(a => a.Z) - tolerance;
            var maxZ = points.Max(a => a.Z) + tolerance;
            // Coordinates are cast to float for the Rectangle constructor, which takes minX, minY,
            // maxX, maxY, then minZ, maxZ.
            return
             new Rectangle((float)minX, (float)minY, (float)maxX, (float)maxY,
             (float)minZ, (float)maxZ);
        }

        public RTree<XYZ> CreateRTreeFromPoints(
          IList<XYZ> points, double tolerance)
        {
            var tree = new RTree<XYZ>();
            foreach (var point in points)
            {
                var box = GetRectangle(point, tolerance);
                tree.Add(box, point);
            }
            return tree;
        }

        public Rectangle GetRectangle(XYZ point, double tolerance)
        {
            var points = new List<XYZ>();
            points.Add(point);
            return GetRectangleFromPoints(points, tolerance);
        }
        /// <summary>
        /// Each triangle is boxed over both endpoints of every curve in lstiCurve after
        /// ProjectToXY, so queries match by plan position.
        /// </summary>
        public RTree<clTriangle> CreateFlatRTreeFromTriangles(
            List<clTriangle> triangles, double tolerance)
        {
            var tree = new RTree<clTriangle>();
            foreach (var triangle in triangles)
            {
                var points2d =
                  triangle.lstiCurve.SelectMany(a => new List<XYZ>() { a.GetEndPoint(0), a.GetEndPoint(1) })
                      .Select(a => GeometryHelpers.ProjectToXY(a)).ToList();
                var box = GetRectangleFromPoints(points2d, tolerance);
                tree.Add(box, triangle);
            }
            return tree;
        }

        /// <summary>
        /// Lines are boxed over their two projected endpoints while the tree stores the original
        /// Line.
        /// </summary>
        public RTree<Line> GetFlatTreeFromLines(
           IList<Line> topoLines, double tolerance)
        {
            var tree = new RTree<Line>();
            foreach (var line in topoLines)
            {
                var box = GetRectangleFromPoints(
                    new List<XYZ>() { GeometryHelpers.ProjectToXY(line.GetEndPoint(0)),
                    GeometryHelpers.ProjectToXY(line.GetEndPoint(1)) }, tolerance);
                tree.Add(box, line);
            }
            return tree;
        }
        /// <summary>
        /// The box comes from the projected point, but the original xyz is stored, so results keep
        /// their elevation.
        /// </summary>
        public RTree<XYZ> CreateFlatRTreeFromPoints(
          List<XYZ> points, double tolerance)
        {
            var tree = new RTree<XYZ>();
            foreach (var xyz in points)
            {
                var box = GetRectangle(GeometryHelpers.ProjectToXY(xyz), tolerance);
                tree.Add(box, xyz);
            }
            return tree;
        }
       public RTree<SlabShapeVertex> CreateFlatRTreeFromSlabVertices(
            List<SlabShapeVertex> points,
            double tolerance)
        {
            var tree = new RTree<SlabShapeVertex>();
            foreach (var point in points)
            {

                var box = GetRectangleFromPoints(new List<XYZ> { GeometryHelpers.ProjectToXY(point.Position) }, tolerance);
                tree.Add(box, point);

            }
            return tree;
        }
    }

    /// <summary>
    /// InitialiseAndDistinct replaces _isFlat and _tree on each call.
    /// </summary>
    public class RtreeXYZComparer
    {
        bool _isFlat = false;
        RTree<XYZ> _tree;
        public RtreeXYZComparer() { }
        /// <summary>
        /// Greedy deduplication in input order: a point is kept only if no already kept point lies
        /// within tolerance, so the first of a cluster wins. Example with tolerance 0.01: (0,0,0),
        /// (0.005,0,0), (0.02,0,0) keeps the first and third.
        /// </summary>
        public IList<XYZ> InitialiseAndDistinct(IList<XYZ> points, double tolerance, bool isFlat)
        {
            _isFlat = isFlat;
            IList<XYZ> ret = new List<XYZ>();
            _tree = new RTree<XYZ>();
            Rectangle box;
            var rt = new RtreeManager();
            for (int i = 0; i <= points.Count - 1; i++)
            {
                var xyz = points[i];
                
                box = rt.GetRectangleFromPoints(new List<XYZ> { FlattenIfNeeded(xyz, isFlat) }, tolerance);
                // Both boxes have half-size tolerance, so any kept point closer than tolerance has
                // an overlapping box; the tree narrows the candidates and IsNearEnough makes the
                // exact check.
                var seek = _tree.Intersects(box);
                if (!seek.Any(a =>  IsNearEnough(a,xyz,isFlat,tolerance)))
                {
                    _tree.Add(box, xyz);
                    ret.Add(xyz);
                }
            }
            return ret;
        }
        /// <summary>
        /// The test is strict, so points exactly tolerance apart count as distinct; in flat mode
        /// only X and Y matter.
        /// </summary>
        bool IsNearEnough(XYZ p1 , XYZ p2, bool isFlat, double tolerance)
        {
            var x1 = FlattenIfNeeded(p1, isFlat);
            var x2 = FlattenIfNeeded(p2, isFlat);
            return x1.DistanceTo(x2) < tolerance;
        }
        XYZ FlattenIfNeeded (XYZ xyz, bool isFlat)
        {
            XYZ ret;
            if (!isFlat)
                ret = xyz;
            else
                ret = new XYZ(xyz.X, xyz.Y, 0.0);
            return ret;
        }
    }

    /// <summary>
    /// Two segments are equal when Start and xyEnd match in either order, so reversed segments
    /// count as the same.
    /// </summary>
    public class SLComparer : IEqualityComparer<LineSegment>
    {
        public SLComparer() { }
        public bool Equals(LineSegment sl1, LineSegment sl2)
        {
            bool ret;
            if (GeometryHelpers.AreEqualIn3D(sl1.Start, sl2.Start, 5) & GeometryHelpers.AreEqualIn3D(sl1.xyEnd, sl2.xyEnd, 5))
            {
                ret = true;
            }
            else if (GeometryHelpers.AreEqualIn3D(sl1.Start, sl2.xyEnd, 5) & GeometryHelpers.AreEqualIn3D(sl1.xyEnd, sl2.Start, 5))
            {
                ret = true;
            }
            else
            {
                ret = false;
            }
            return ret;
        }

        /// <summary>
        /// Every segment hashes to 0, so hash-based operations such as Distinct or HashSet fall
        /// back to Equals for every pair.
        /// </summary>
        public int GetHashCode(LineSegment product)
        {
            return 0;
        }
    }

 [Transaction(TransactionMode.Manual)]
    public class ShapeByTopoSingleTest : IExternalCommand
    {
        /// <summary>
        /// Shapes one fixed floor to the top faces of one fixed Toposolid in the active view and
        /// reports success whenever no exception is thrown.
        /// </summary>
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            UIApplication uiapp = commandData.Application;
            Document doc = uiapp.ActiveUIDocument.Document;
            long slabindoc = 1665204;
            var sli = new List<ElementId>() { new ElementId(slabindoc) };
            // The cast throws InvalidCastException if that element is not a Toposolid.
            Toposolid toposolid = (Toposolid)doc.GetElement(new ElementId(1663928L));
            IEnumerable<Face> topoFaces =
                HostObjectUtils.GetTopFaces(toposolid).Select(r => toposolid.GetGeometryObjectFromReference(r)).OfType<Autodesk.Revit.DB.Face>();
            // Each top face is triangulated into a Mesh because ShapeFloor takes meshes.
            List<Mesh> topoMeshes = topoFaces.Select(a => a.Triangulate()).ToList();

            new clShapeByTopography().ShapeFloor(
              commandData.Application, true, sli, topoMeshes,
              0.0, doc.ActiveView.Id, true,
              true, false, true, null, null, 0.0, 0.0, null, new List<ElementId>(), new List<Reference>(), false, AlignFaceItem.AlignFaceType.FinishFaceTop);
            return Result.Succeeded;
        }
    }

    #region FailureProcess

    /// <summary>
    /// Attached to a transaction by SetToTrans; Revit then calls PreprocessFailures before
    /// committing, and IsSlabShapeEditorFailed reports afterwards whether a slab shape edit error
    /// was seen.
    /// </summary>
    public class WarningSwallower : IFailuresPreprocessor
    {
        private IList<FailureDefinitionId> fixedFailures;
        private bool failed;

        public WarningSwallower()
        {
            fixedFailures = new List<FailureDefinitionId>()
            {
                BuiltInFailures.DimensionFailures.SpotDimensionReferencesNoLongerHorizontal,
                BuiltInFailures.DimensionFailures.SpotElevationMissesReference,
                new FailureDefinitionId(new Guid(StringDecoder.fb(-1035159115)))
            };
        }

        /// <summary>
        /// Must run before the transaction commits; it also resets failed, so one instance can be
        /// reused across transactions.
        /// </summary>
        public void SetToTrans(Transaction transaction)
        {
            var failureOptions = transaction.GetFailureHandlingOptions().SetFailuresPreprocessor(this);
            failureOptions.SetClearAfterRollback(true);
            transaction.SetFailureHandlingOptions(failureOptions);
            failed = false;
        }
        public FailureProcessingResult PreprocessFailures(FailuresAccessor failuresAccessor)
        {
            IList<FailureMessageAccessor> failureMessageAccessors = failuresAccessor.GetFailureMessages();

            // When warnings are present, all of them are deleted and the method returns at once,
            // so the known-failure resolution and the failed check below are skipped in that pass.
            if (failureMessageAccessors.Where(a => a.GetSeverity().Equals(FailureSeverity.Warning)).ToList().AnyAndNotNull())
            {
                failuresAccessor.DeleteAllWarnings();
                return FailureProcessingResult.ProceedWithCommit;
            }

            // Only failures whose definition id is in fixedFailures are resolved; the slab shape
            // edit error only sets failed, which stays true until SetToTrans resets it.
            IList<FailureMessageAccessor> failureMessages = failuresAccessor.GetFailureMessages()
                .Where(a => fixedFailures.Any(b => a.GetFailureDefinitionId().Equals(b))).ToList();
            //Fix known warning
            if (!failed) failed = failuresAccessor.GetFailureMessages().Any(a => a.GetFailureDefinitionId().Equals(BuiltInFailures.SlabShapeFailures.SlabShapeEditFailedError));
            // With nothing known to resolve, Continue lets Revit handle the remaining failures its
            // default way.
            if (!failureMessages.Any())
                return FailureProcessingResult.Continue;
            else
            {
                failuresAccessor.ResolveFailures(failureMessages);
                return FailureProcessingResult.ProceedWithCommit;
            }
        }

        public bool IsSlabShapeEditorFailed()
        {
            return failed;
        }
    }

    #endregion

    /// <summary>
    /// Points are equal when AreEqualIn3D accepts them with the argument 2.
    /// </summary>
    public class XYZComparer : IEqualityComparer<XYZ>
    {
        public XYZComparer() { }
        public bool Equals(XYZ p1, XYZ p2)
        {
            bool ret;
            if (GeometryHelpers.AreEqualIn3D(p1, p2, 2))
            {
                ret = true;
            }
            else
            {
                ret = false;
            }
            return ret;
        }

        /// <summary>
        /// Every point hashes to 0, so hash-based collections compare each pair through Equals.
        /// </summary>
        public int GetHashCode(XYZ obj)
        {
            return 0;
        }
    }
}
