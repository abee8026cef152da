/*
 * Produces the initial sketch curves for editing a Revit topography surface. Get returns curves
 * kept by the curves storage when the topo's stored coordinate system is valid; otherwise it
 * derives them from the surface mesh. For that path, hosted building pads and site subregions are
 * deleted in a rolled-back subtransaction, so an enclosing transaction must already be open. The
 * mesh borders are then ordered into chains, flattened and gap-closed. Each chain that forms a
 * closed, valid curve loop is added to the boundary, and every other chain is returned separately,
 * unchanged.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using System.Linq;
using UltimateTopographyEditTool.Tools;
using UltimateTopographyEditTool.Entities.StoragesNS.TopographyCoordinateSystemStorageNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoBordersDefinerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.MeshSewerNS;
using UltimateTopographyEditTool.Entities.StoragesNS.CurvesStorageNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.InitialSketchCurvesDefinesNS.TopographysurfaceInitialSketchDefinerNS
{
    internal class TopographysurfaceInitialSketchDefiner : ITopographysurfaceInitialSketchDefiner, IInitialSketchCurvesDefines
    {
        private readonly ITopographyCoordinateSystemStorage _topographyCoordinateSystemStorage;
        private readonly ICurvesStorage _curvesStorage;
        private readonly ITopoBordersAnalyser _topoBordersAnalyser;
        private readonly IMeshSewer _meshSewer;
        public TopographysurfaceInitialSketchDefiner(ITopographyCoordinateSystemStorage topographyCoordinateSystemStorage,
            ICurvesStorage curvesStorage,
            ITopoBordersAnalyser topoBordersAnalyser,
            IMeshSewer meshSewer)
        {
            _topographyCoordinateSystemStorage = topographyCoordinateSystemStorage;
            _curvesStorage = curvesStorage;
            _topoBordersAnalyser = topoBordersAnalyser;
            _meshSewer = meshSewer;
        }

        /// <summary>
        /// Returns the boundary curves first and the chains that could not become loops second. A
        /// non-topography element yields two empty lists, and the stored-curves path always yields
        /// an empty second list.
        /// </summary>
        public (IList<Curve>, IList<IList<Curve>>) Get(Document doc, ElementId elemId)
        {
            TopographySurface topo = doc.GetElement(elemId) as TopographySurface;
            if (topo == null)
            {
                return (new List<Curve>(), new List<IList<Curve>>());
            }
            TopographyCoordinateSystem topographyCoordinateSystemStorage = _topographyCoordinateSystemStorage.Get(topo);
            // An invalid coordinate system is the signal that nothing usable is stored, so the
            // boundary is rebuilt from geometry.
            if (!topographyCoordinateSystemStorage.IsValid)
            {
                var info = GetBoundariesFromTopo(topo);
                return (info.Item1, info.Item2);
            }
            var boundary = _curvesStorage.Get(topo, topographyCoordinateSystemStorage);
            return (boundary, new List<IList<Curve>>());
        }

        private (IList<Curve>, List<IList<Curve>>) GetBoundariesFromTopo(TopographySurface topo)
        {
            var curvesBorders = new List<IList<Curve>>();
            var borderCurves = new List<Curve>();
            Mesh mainMesh = GetMainMeshWithDeletingBuildingPads(topo);
            var borders = _topoBordersAnalyser.GetBorders(mainMesh);
            // All border pieces are pooled into one list, regrouped by GeomUtils.OrderCurves2 into
            // chains, and each chain is passed through GeomUtils.FlatCurves with null results
            // removed.
            var orderedCurves = GeomUtils.OrderCurves2(borders.SelectMany(s => s).Cast<Curve>().ToList())
                .Select(FlatCurves)
                .ToList();
            foreach (var curves in orderedCurves)
            {
                var mergedCurves = MergeEnds(curves);
                var curveLoop = TryToCreateCurveLoop(mergedCurves);
                // A chain that fails any check is reported in its unmerged form, not as the
                // gap-closed version.
                if (curveLoop == null)
                {
                    curvesBorders.Add(curves);
                    continue;
                }
                if (curveLoop.IsOpen())
                {
                    curvesBorders.Add(curves);
                    continue;
                }
                if (!IsCurveLoopValid(curveLoop))
                {
                    curvesBorders.Add(curves);
                    continue;
                }
                // Curves of every valid loop go into one flat list, so several closed borders come
                // back as a single sequence.
                borderCurves.AddRange(curveLoop.ToList());
            }
            return (borderCurves, curvesBorders);
        }

        /// <summary>
        /// Reads the mesh as it would be without pads and subregions, then rolls the deletion back
        /// so the document is left unchanged.
        /// </summary>
        private Mesh GetMainMeshWithDeletingBuildingPads(TopographySurface topo)
        {
            Document doc = topo.Document;
            var dependentHostElemIds = GetDependentElemIds(topo);
            if (!dependentHostElemIds.Any())
            {
                return GetMainMesh(topo);
            }
            using (SubTransaction t = new SubTransaction(doc))
            {
                t.Start();
                doc.Delete(dependentHostElemIds);
                // Regeneration is needed so the geometry read next reflects the deletion instead
                // of the cached shape.
                doc.Regenerate();
                Mesh result = GetMainMesh(topo);
                t.RollBack();
                return result;
            }
        }

        private IList<ElementId> GetDependentElemIds(TopographySurface topo)
        {
            Document doc = topo.Document;
            IList<ElementId> buildingPadIds = GetBuildingPadIds(doc, topo.Id);
            IList<ElementId> siteSubregionIds = GetSiteSubregionIds(topo);
            return buildingPadIds
                .Concat(siteSubregionIds)
                .ToList();
        }
        private IList<ElementId> GetSiteSubregionIds(TopographySurface topo)
        {
            return topo.GetHostedSubRegionIds();
        }
        private IList<ElementId> GetBuildingPadIds(Document doc, ElementId topoId)
        {
            return new FilteredElementCollector(doc)
                .OfClass(typeof(BuildingPad))
                .Cast<BuildingPad>()
                .Where(x => x.HostId.Equals(topoId))
                .Select(s => s.Id)
                .ToList();
        }
        /// <summary>
        /// Treats the chain as cyclic: the last curve is compared with the first. When a curve's
        /// end lies farther than Length_PrecisionMM from the next curve's start, the curve is
        /// rebuilt to end exactly there. For example, a gap between the end of A and the start of B
        /// is closed by moving A's end onto B's start.
        /// </summary>
        private IList<Curve> MergeEnds(IList<Curve> curves)
        {
            var curvesList = curves.ToList();
            for (int i = 0; i < curvesList.Count; i += 1)
            {
                int nextI = i == curvesList.Count - 1 ? 0 : i + 1;
                Curve currentCurve = curvesList[i];
                // An entry can already be null only at the wraparound, if index 0 was rebuilt into
                // nothing; the first surviving curve is used instead.
                Curve nextCurve = curvesList[nextI] ?? curvesList.FirstOrDefault(x => x != null);
                if (nextCurve is null)
                {
                    continue;
                }
                XYZ currentEndPoint = currentCurve.GetEndPoint(1);
                XYZ nextEndPoint = nextCurve.GetEndPoint(0);
                if (currentEndPoint.DistanceTo(nextEndPoint) < CommonDefines.Length_PrecisionMM)
                {
                    continue;
                }
                Curve editedCurve = RebaseCurve(currentCurve, nextEndPoint);
                curvesList[i] = editedCurve;
            }
            // Curves that collapsed during rebasing are dropped, so the result can be shorter than
            // the input.
            return curvesList.Where(x => x != null).ToList();
        }

        private Curve RebaseCurve(Curve currentCurve, XYZ newEndPoint)
        {
            return currentCurve is Line line ? RebaseLine(line, newEndPoint) : RebaseCommonCurve(currentCurve, newEndPoint);
        }

        /// <summary>
        /// Keeps the tessellated shape but replaces its last point with the new end, then fits a
        /// Hermite spline through the points; a fitting failure yields null, which removes the
        /// curve.
        /// </summary>
        private Curve RebaseCommonCurve(Curve currentCurve, XYZ newEndPoint)
        {
            var points = currentCurve.Tessellate().ToList();
            var newPoints = points.GetRange(0, points.Count - 1);
            newPoints.Add(newEndPoint);
            try
            {
                return HermiteSpline.Create(newPoints, false);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// A line whose new length would be under ten times the tolerance is returned as null,
        /// dropping the near-degenerate segment instead of creating a tiny line.
        /// </summary>
        private Curve RebaseLine(Line line, XYZ newEndPoint)
        {
            XYZ beginPoint = line.GetEndPoint(0);
            if (beginPoint.DistanceTo(newEndPoint) < CommonDefines.Length_PrecisionMM*10)
            {
                return null;
            }
            return Line.CreateBound(beginPoint, newEndPoint);
        }

        private IList<Curve> FlatCurves(IList<Curve> curves)
        {
            return GeomUtils.FlatCurves(curves).Where(x => x != null).ToList();
        }

        /// <summary>
        /// CurveLoop.Create throws on discontinuous input, so a failure becomes null and the chain
        /// is treated as unusable.
        /// </summary>
        private CurveLoop TryToCreateCurveLoop(IList<Curve> curves)
        {
            try
            {
                return CurveLoop.Create(curves);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Uses the IFC exporter's loop validation with a Z normal and accepts the loop only when
        /// exactly one loop comes back; a thrown exception also counts as invalid.
        /// </summary>
        private bool IsCurveLoopValid(CurveLoop curveLoop)
        {
            if (curveLoop == null)
            {
                return false;
            }
            if (!curveLoop.Any())
            {
                return false;
            }
            try
            {
                var validatedLoops = Autodesk.Revit.DB.IFC.ExporterIFCUtils.ValidateCurveLoops(
                    new List<CurveLoop>() { curveLoop },
                    Autodesk.Revit.DB.XYZ.BasisZ);
                return validatedLoops.Count == 1;
            }
            catch
            {
                return false;
            }
        }

        private Mesh SewMeshes(List<Mesh> allMeshes)
        {
            return _meshSewer.Sew(allMeshes);
        }

        /// <summary>
        /// Finds topography surfaces tied to building pads whose host is this topo, and returns the
        /// mesh of each one.
        /// </summary>
        private IList<Mesh> CollectBuildingPadMeshes(TopographySurface topo)
        {
            return new FilteredElementCollector(topo.Document)
                .OfClass(typeof(TopographySurface))
                .Cast<TopographySurface>()
                .Where(x => x.IsAssociatedWithBuildingPad)
                .Where(x => topo.Document.GetElement(x.AssociatedBuildingPadId) is BuildingPad pad && pad.HostId.Equals(topo.Id))
                .Select(GetMainMesh)
                .ToList();
        }
        /// <summary>
        /// Resolves each hosted subregion id to its element and returns that element's mesh.
        /// </summary>
        private IList<Mesh> CollectSiteSubregionMeshes(TopographySurface topo)
        {
            return topo.GetHostedSubRegionIds()
                .Select(topo.Document.GetElement)
                .Cast<TopographySurface>()
                .Select(GetMainMesh)
                .ToList();
        }

        /// <summary>
        /// Reads the geometry with default options under an identity transform and takes the first
        /// mesh found, or null when there is none.
        /// </summary>
        private Mesh GetMainMesh(TopographySurface topo)
        {
            GeometryElement elem = topo.get_Geometry(new Options()).GetTransformed(Transform.Identity);
            return elem.FirstOrDefault(x => x is Mesh) as Mesh;
        }

    }
}
