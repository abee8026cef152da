/*
 * Works with a toposolid's surface: it finds creases touching given points, builds closed loops
 * from border points, adds points to the slab shape, triangulates top faces and rebuilds points
 * and creases after a sketch edit. Crease lookups go through an R-tree built from the crease list,
 * and each point is queried with a small rectangle. Point insertion runs through the slab shape
 * editor, inside a transaction that is opened here only when none is active. ModifySketch ties
 * these together: it snapshots points and creases, changes the sketch, then restores what was
 * lost.
 */
using Autodesk.Revit.DB;
using RTree;
using System;
using System.Collections.Generic;
using System.Linq;
using UltimateTopographyEditTool.Common.DTO.TopoElementNS.ElementElementsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CreaseManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FiltersFactory.SelectionFilters;
using UltimateTopographyEditTool.Entities.CommonToolsNS.JournalListenerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.PointsComparerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.RectangleCreatorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.SkecthStructureNS.SketchManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointsCollectorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.VisualisationManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.XYZComparerNS;
using Element = Autodesk.Revit.DB.Element;
using UltimateTopographyEditTool.Tools;
using EnvTopo.GeometryEntities;
using UltimateTopographyEditTool.Entities.CommonToolsNS.IsPointInsideDefinerNS;

#pragma warning disable CS8602, CS8600, CS8618, CA1416


namespace UltimateTopographyEditTool.Common.DTO.TopoElementNS.ToposolidElementsNS
{
    internal partial class ToposolidElement : ITopoElement
    {
        public IList<Autodesk.Revit.DB.Line> GetCreasesConnectedToPointsAsLines(
            IList<Autodesk.Revit.DB.XYZ> points, IList<EnvCrease> envCreases)
        {
            // The tree is built once per call and shared by every point query. Distinct drops a
            // crease found from several points, such as a crease whose two ends are both in the
            // list.
            var rTree = _rectangleCreator.GetTree(envCreases);
            var result = points.SelectMany(s => GetEnvCreasesConnectedToPoint(s, rTree)).Distinct()
                .Select(s => s.Line).ToList();
            return result;
        }

        private IList<EnvCrease> GetEnvCreasesConnectedToPoint(Autodesk.Revit.DB.XYZ point,
            RTree<EnvCrease> rTree)
        {
            var rectangle = _rectangleCreator.GetRectangle(point);
            var result = rTree.Intersects(rectangle).Where(x => x.ConnectedTo(point)).ToList();
            return result;
        }

        private CurveLoop ConnectPointsToLines(IList<Autodesk.Revit.DB.XYZ> borderPoints)
        {
            // Points that fall within the short-curve tolerance are merged first, because
            // Line.CreateBound throws when its two ends are too close together.
            var initialisedPoints = _rTreeXyzComparer.InitialiseAndDistinct(borderPoints, _shortCurveTolerance);
            var curves = new List<Autodesk.Revit.DB.Curve>();
            for (int i = 0; i < initialisedPoints.Count; i++)
            {
                var index = i == initialisedPoints.Count - 1 ? 0 : (i + 1);
                Autodesk.Revit.DB.Line line = Autodesk.Revit.DB.Line.CreateBound(initialisedPoints[i], initialisedPoints[index]);
                curves.Add(line);
            }
            return CurveLoop.Create(curves);
        }

        public IList<Autodesk.Revit.DB.XYZ> TryToAddPointsInsideMain(IList<Autodesk.Revit.DB.XYZ> xyzes)
        {
            // When no delegate is set, the input comes back unchanged, as if every point still
            // needed handling.
            return TryToAddPointsInsideMethod?.Invoke(xyzes) ?? xyzes;
        }

        protected IList<Autodesk.Revit.DB.XYZ> TryToAddPointsInsideByPoint(IList<Autodesk.Revit.DB.XYZ> xyzes)
        {
            if (!xyzes.Any()) return new List<Autodesk.Revit.DB.XYZ>();
            var xyzesToSend = new List<Autodesk.Revit.DB.XYZ>();
            using var transaction = new Transaction(Document);
            var wasInTransaction = false;
            SetFailurePreprocessorForTransaction(transaction);
            // A transaction is started only when the document is not already modifiable. Only in
            // that case is it committed at the end, so the caller's own transaction is left alone.
            if (!Document.IsModifiable)
            {
                transaction.Start("Wrapper");
                wasInTransaction = true;
            }
            using (var wrapper = _topoSolid.GetSlabShapeEditor())
            {
                Enable(wrapper);
                foreach (var xyz in xyzes)
                {
                    // Points for which DrawPoint returns null were not placed on the slab. They
                    // are collected and returned to the caller.
                    var slabShapeVertex = wrapper.DrawPoint(xyz);
                    if (slabShapeVertex is null)
                    {
                        xyzesToSend.Add(xyz);
                    }
                }
            }

            if (wasInTransaction) transaction.Commit();
            return xyzesToSend;
        }

        public IList<Autodesk.Revit.DB.Mesh> GetTopMeshes()
        {
            if (!IsElemValid()) return new List<Autodesk.Revit.DB.Mesh>();
            // Top face references are resolved to geometry objects, and anything that is not a
            // Face is dropped before triangulation.
            var faces = HostObjectUtils.GetTopFaces(_topoSolid).Select(_topoSolid.GetGeometryObjectFromReference);
            var result = faces.Where(x => (x as Autodesk.Revit.DB.Face) != null).Cast<Autodesk.Revit.DB.Face>()
                .Select<Autodesk.Revit.DB.Face, Autodesk.Revit.DB.Mesh>(TriangulateFace).ToList();

            return result;
        }

        private Autodesk.Revit.DB.Mesh TriangulateFace(Autodesk.Revit.DB.Face face)
        {
            if (face is not Autodesk.Revit.DB.PlanarFace planarFace) return face.Triangulate();
            // Only planar faces whose normal points straight up (+Z) take the custom path. Sloped
            // and curved faces use Revit's own triangulation.
            var condition = planarFace.FaceNormal.IsAlmostEqualTo(Autodesk.Revit.DB.XYZ.BasisZ);
            condition |= planarFace.FaceNormal.IsAlmostEqualTo(Autodesk.Revit.DB.XYZ.BasisZ.Normalize());
            if (!condition) return face.Triangulate();
            return TriangulatePlanarFace(planarFace);
        }

        private Autodesk.Revit.DB.Mesh TriangulatePlanarFace(Autodesk.Revit.DB.PlanarFace planarFace)
        {
            // The face's border curves bound the search for topo points that lie in this face.
            var curves = GetBorderCurves(new List<Autodesk.Revit.DB.Face>() { planarFace });
            var mesh = planarFace.Triangulate();
            var topoPointsAll = _topoPointsCollector.GetTopoPointsInsideArea(curves);
            var topoPointsOther = GetBorderTopoPoints(topoPointsAll, curves);
            // Points on a border curve are already mesh vertices, so only the strictly interior
            // points are added to the mesh.
            var topoPointInside = topoPointsAll.Except(topoPointsOther).ToList();
            if (!topoPointInside.Any()) return mesh;
            EnvMesh envMesh = new(mesh, _shortCurveTolerance);
            var xyzes = topoPointInside.Select(s => s.XYZPoint).ToList();
            envMesh.AddPoints(xyzes);
            var result = envMesh.CreateMesh();
            // If EnvMesh cannot build a mesh, the plain triangulation is used instead.
            return result ?? mesh;
        }

        private IList<ITopoPoint> GetBorderTopoPoints(IList<ITopoPoint> topoPointsInsideArea, IList<Autodesk.Revit.DB.Curve> curves)
        {
            return topoPointsInsideArea.Where(topoPoint => IsLineOnCurve(topoPoint, curves)).ToList();
        }

        private bool IsLineOnCurve(ITopoPoint topoPoint, IList<Autodesk.Revit.DB.Curve> curves)
        {
            // A point counts as a border point when it lies on any one of the curves.
            var result = curves.Any(curve => topoPoint.IsOnLine(curve));
            return result;
        }

        public IList<IList<Autodesk.Revit.DB.Curve>> GetCurveBorders()
        {
            // An invalid element yields no borders, not an exception.
            if (!IsElemValid()) return new List<IList<Autodesk.Revit.DB.Curve>>();
            var faces = GetTopFaces();
            var curves = GetBorderCurves(faces);
            var result = GeomUtils.OrderCurves2(curves);
            return result;
        }

        public Autodesk.Revit.DB.ElementId GetCategoryId()
        {
            return new Autodesk.Revit.DB.ElementId(BuiltInCategory.OST_Floors);
        }

        public IList<Autodesk.Revit.DB.XYZ> GetCornerPoints(IList<Autodesk.Revit.DB.XYZ> missedPoints)
        {
            // The tree stays alive until the method ends. ToList forces the filter to run while
            // the tree is still there, so IsType can use it.
            using var wrapper = InitPointsTree();
            var result = missedPoints.Where(x => IsType(x, new List<SlabShapeVertexType>() { SlabShapeVertexType.Corner })).ToList();
            return result;
        }

        public void ModifySketch(IList<Autodesk.Revit.DB.Curve> newSketchCurves)
        {
            // Points and creases must be captured before the sketch changes, because the
            // comparison afterwards needs the old state.
            var oldPoints = GetPoints();
            var curves1 = GetCreases();
            _sketchManager.ModifySketch(newSketchCurves);
            var points = GetPoints();
            // Missed points are those that were in the old set but are not in the new one.
            var missedPoints = _pointsComparer.GetMissed(points, oldPoints);
            // Missed points are kept if they lie inside or on the new sketch, with their elevation
            // adjusted. Then the code tries to put them back.
            var pointsAfterProcessing = _isPointInsideDefiner.GetPointsInsideOrOnBorderWithPointChangeElevation(missedPoints, newSketchCurves);
            var xyzesAdded = TryToAddPointsInsideMain(pointsAfterProcessing);
            // Creases are reinserted after the points, using the crease list taken before the
            // edit.
            FindAndReinsertMissedCreases(missedPoints, curves1);
            return;
        }
    }
}
