/*
 * Builds the initial sketch curves for editing a Revit TopographySurface. Get returns the curves
 * kept in the curves storage when the coordinate-system storage holds a valid record for the
 * surface. Otherwise it rebuilds them from the surface geometry. Hosted building pads and
 * subregions are deleted inside a rolled-back sub-transaction, the surface mesh is read, and the
 * border analyser finds its border edges. Those edges are ordered into chains and each chain's
 * gaps are closed; chains that form a valid closed CurveLoop become sketch curves, and the rest
 * come back as a separate list.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.IFC;
using System;
using System.Collections.Generic;
using System.Linq;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FiltersFactory.SelectionFilters;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoBordersDefinerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.MeshSewerNS;
using UltimateTopographyEditTool.Entities.StoragesNS.CurvesStorageNS;
using UltimateTopographyEditTool.Entities.StoragesNS.TopographyCoordinateSystemStorageNS;
using UltimateTopographyEditTool.Entities.StoragesNS;
using UltimateTopographyEditTool.Tools;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.InitialSketchCurvesDefinesNS.TopographysurfaceInitialSketchDefinerNS
{
    /// <summary>
    /// Gives one collaborator two interfaces; all state is the four injected services, none of
    /// which change after construction.
    /// </summary>
    internal class
    TopographysurfaceInitialSketchDefiner : ITopographysurfaceInitialSketchDefiner, IInitialSketchCurvesDefines
    {
        private readonly ITopographyCoordinateSystemStorage _topographyCoordinateSystemStorage;
        private readonly ICurvesStorage _curvesStorage;
        private readonly ITopoBordersAnalyser _topoBordersAnalyser;
        private readonly IMeshSewer _meshSewer;


        public
        TopographysurfaceInitialSketchDefiner(ITopographyCoordinateSystemStorage topographyCoordinateSystemStorage,
                                              ICurvesStorage curvesStorage,
                                              ITopoBordersAnalyser topoBordersAnalyser,
                                              IMeshSewer meshSewer)
        {
            _topographyCoordinateSystemStorage = topographyCoordinateSystemStorage;
            _curvesStorage = curvesStorage;
            _topoBordersAnalyser = topoBordersAnalyser;
            _meshSewer = meshSewer;
        }


        public
        (IList<Curve>, IList<IList<Curve>>)
        Get(Document doc,
            ElementId elemId)
        {
            // Anything that is not a TopographySurface, including a missing element, yields two
            // empty lists instead of an exception.
            if (doc.GetElement(elemId) is not TopographySurface topo) { return (new List<Curve>(), new List<IList<Curve>>()); }
            var isTheSameTopoViewMade = _topographyCoordinateSystemStorage.Get(topo);
            // An invalid stored record means no earlier sketch can be reused, so the curves are
            // rebuilt from the current geometry.
            if (!isTheSameTopoViewMade.IsValid)
            {
                var tuple = GetBoundariesFromTopo(topo);
                return (tuple.Item1, tuple.Item2);
            }
            // Stored curves come back with an empty second list, because rejected chains exist
            // only when the curves are rebuilt.
            var curves = _curvesStorage.Get(topo, isTheSameTopoViewMade);
            return (curves, new List<IList<Curve>>());
        }


        private
        (IList<Curve>, List<IList<Curve>>)
        GetBoundariesFromTopo(TopographySurface topo)
        {
            // Both locals are overwritten on every pass of the loop below and are not read after
            // it.
            var mergedBoundary = default(IList<Curve>);
            var innerBoundaryCurveLoop = default(CurveLoop);
            var allMeshes = GetMainMeshWithDeletingBuildingPads(topo);
            var borders = _topoBordersAnalyser.GetBorders(allMeshes);
            // Border groups from the analyser are merged into one sequence, so OrderCurves2
            // rebuilds the chains itself.
            var curves = borders.SelectMany(s => s);
            var outerAndInnerBoundariesData =
            GeomUtils.OrderCurves2(curves.Cast<Curve>().ToList())
            .Select(FlatCurves)
            .ToList();
            var innerBoundaries = new List<IList<Curve>>();
            var allCurves = new List<Curve>();
            foreach (
                     var outerAndInnerBoundaryOnceItem
                     in
                     outerAndInnerBoundariesData
                    )
            {
                // Gaps are closed only in a copy, so a rejected chain is stored in its original,
                // unmerged form.
                mergedBoundary = MergeEnds(outerAndInnerBoundaryOnceItem);
                innerBoundaryCurveLoop = TryToCreateCurveLoop(mergedBoundary);
                // A chain lands in innerBoundaries for any of three reasons: CurveLoop.Create
                // threw, the loop is open, or validation failed.
                if (innerBoundaryCurveLoop is null)
                {
                    innerBoundaries.Add(outerAndInnerBoundaryOnceItem);
                    continue;
                }
                if(innerBoundaryCurveLoop.IsOpen())
                {
                    innerBoundaries.Add(outerAndInnerBoundaryOnceItem);
                    continue;
                }
                if (!IsCurveLoopValid(innerBoundaryCurveLoop))
                {
                    innerBoundaries.Add(outerAndInnerBoundaryOnceItem);
                    continue;
                }
                // Curves of every accepted loop go into one flat list, so where one loop ends and
                // the next begins is not kept.
                allCurves.AddRange(innerBoundaryCurveLoop.ToList());
            }
            return (allCurves, innerBoundaries);
        }


        private
        Mesh
        GetMainMeshWithDeletingBuildingPads(TopographySurface topo)
        {
            var doc = topo.Document;
            var dependentElemIds = GetDependentElemIds(topo);
            // With no pads or subregions the mesh is read directly, with no sub-transaction.
            if (dependentElemIds.Any() == false)
            {
                return GetMainMesh(topo);
            }

            // SubTransaction needs a transaction already open on the document, so callers must
            // start one before Get rebuilds curves.
            using var st = new SubTransaction(doc);
            Mesh? outputMesh = null;
            st.Start();
            {
                doc.Delete(dependentElemIds);
                // Regenerate makes the geometry read next reflect the deletion. The regenerate
                // after RollBack brings the model's geometry back to its state before the call.
                doc.Regenerate();
                outputMesh = GetMainMesh(topo);
                st.RollBack();
                doc.Regenerate();
            }
            return outputMesh;
        }


        private
        IList<ElementId>
        GetDependentElemIds(TopographySurface topo)
        {
            var doc = topo.Document;
            var buildingPadIds = GetBuildingPadIds(doc, topo.Id);
            var siteSubregionIds = GetSiteSubregionIds(topo);
            // Pad ids come first, then subregion ids; the order does not matter to Delete.
            return buildingPadIds.Concat(siteSubregionIds).ToList();
        }


        private
        IList<ElementId>
        GetSiteSubregionIds(TopographySurface topo)
        {
            return topo.GetHostedSubRegionIds();
        }


        private
        IList<ElementId>
        GetBuildingPadIds(Document doc,
                          ElementId topoId)
        {
            var pads =
            new FilteredElementCollector(doc)
           .OfClass(typeof(BuildingPad))
           .Cast<BuildingPad>()
           .Where(x => x.HostId.Equals(topoId));
            return pads.Select(s => s.Id).ToList();
        }


        private
        IList<Curve>
        MergeEnds(IList<Curve> curves)
        {
            // Works on a copy so the caller's list is not changed; rebased curves may become null
            // and are removed at the end.
            var curvesCopy = curves.ToList();
            for (int i = 0; i < curvesCopy.Count; i++)
            {
                // The last curve is paired with the first, so the loop is treated as closed. For
                // three curves the pairs are 0→1, 1→2 and 2→0.
                var j = (i == curvesCopy.Count - 1) ? 0 : i + 1;
                var firstCurve = curvesCopy[i];
                var secondCurve = curvesCopy[j];
                // Skips the pair when the next curve was already nulled in an earlier pass.
                if (secondCurve is null) { continue; }
                var firstCurveEndPoint = firstCurve.GetEndPoint(1);
                var secondCurveStartPoint = secondCurve.GetEndPoint(0);
                // Only an end point at least 6 from the next start is moved; closer ends are left
                // as they are.
                if (firstCurveEndPoint.DistanceTo(secondCurveStartPoint) < 6) { continue; }
                // The start is kept and the end is moved to the next curve's start; a null result
                // drops this curve from the output.
                var newFirstCurve = RebaseCurve(firstCurve, secondCurveStartPoint);
                curvesCopy[i] = newFirstCurve;
            }
            return curvesCopy.Where(x => x is not null).ToList();
        }


        private Curve RebaseCurve(Curve currentCurve, XYZ newEndPoint)
        {
            // Lines are rebuilt exactly; any other curve is approximated from its tessellation.
            if (currentCurve is Line line) { return RebaseLine(line, newEndPoint); }
            return RebaseCommonCurve(currentCurve, newEndPoint);

        }


        private
        Curve
        RebaseCommonCurve(Curve currentCurve,
                          XYZ newEndPoint)
        {
            var points = currentCurve.Tessellate().ToList();
            // The last tessellation point is swapped for the new end, so the spline runs through
            // the old interior points.
            var newPoints = points.GetRange(0, points.Count - 1);
            newPoints.Add(newEndPoint);
            try
            {
                // The spline is created non-periodic; a creation failure gives null and the curve
                // is dropped.
                return HermiteSpline.Create(newPoints, false);
            }
            catch
            {
                return null;
            }
        }


        private
        Curve
        RebaseLine(Line line,
                   XYZ newEndPoint)
        {
            var oldStartPoint = line.GetEndPoint(0);
            // A new end within 5 of the start would make a line too short to keep, so null is
            // returned and the curve is dropped.
            if (oldStartPoint.DistanceTo(newEndPoint) < 5) { return null; }
            var newLine = Line.CreateBound(oldStartPoint, newEndPoint);
            return newLine;
        }


        private
        IList<Curve>
        FlatCurves(IList<Curve> curves)
        {
            var flatCurves = GeomUtils.FlatCurves(curves);
            // Null results from GeomUtils.FlatCurves are removed so later steps can use every
            // entry.
            return flatCurves.Where(x => x is not null).ToList();
        }


        private
        CurveLoop?
        TryToCreateCurveLoop(IList<Curve> curves)
        {
            try
            {
                // Create throws when the curves do not join end to end, and that is turned into
                // null here.
                return CurveLoop.Create(curves);
            }
            catch
            {
                return null;
            }
        }


        private
        bool
        IsCurveLoopValid(CurveLoop? curveLoop)
        {
            if (curveLoop is null) { return false; }
            // An empty loop counts as invalid before validation runs.
            if(curveLoop.Any () == false) {  return false; }
            try
            {
                // The loop passes only when validation against the Z axis returns exactly one
                // loop; any exception counts as a failure.
                var result =
                ExporterIFCUtils
               .ValidateCurveLoops(new List<CurveLoop>() { curveLoop }, XYZ.BasisZ)
               .Count == 1;
                return result;
            }
            catch
            {
                return false;
            }

        }


        private
        Mesh?
        SewMeshes(List<Mesh?> allMeshes)
        {
            // Null meshes in the list are passed on to the sewer as they are.
            return _meshSewer.Sew(allMeshes);
        }


        private
        IList<Mesh>
        CollectBuildingPadMeshes(TopographySurface topo)
        {
            var doc = topo.Document;
            var topos =
            new FilteredElementCollector(doc)
           .OfClass(typeof(TopographySurface))
           .Cast<TopographySurface>();
            return
            topos
           .Where(x => x.IsAssociatedWithBuildingPad)
           .Where(x =>
                        {
                            // Associated ids that do not resolve to a BuildingPad are skipped, and
                            // so are pads hosted on other surfaces.
                            if (doc.GetElement(x.AssociatedBuildingPadId) is not BuildingPad pad)
                            {
                                return false;
                            }
                            return pad.HostId.Equals(topo.Id);
                        }
                 )
           .Select(GetMainMesh)
           .ToList();
        }


        private
        IList<Mesh>
        CollectSiteSubregionMeshes(TopographySurface topo)
        {
            var doc = topo.Document;
            // Each hosted subregion is read as a TopographySurface, and its entry is null when it
            // has no mesh.
            return topo
                   .GetHostedSubRegionIds()
                   .Select(doc.GetElement)
                   .Cast<TopographySurface>()
                   .Select(GetMainMesh)
                   .ToList();
        }


        private
        Mesh?
        GetMainMesh(TopographySurface topo)
        {
            // Geometry is read with default Options and an identity transform, and the first Mesh
            // found is used, or null if there is none.
            var transformedGeometry = topo.get_Geometry(new Options()).GetTransformed(Transform.Identity);
            var mesh = transformedGeometry.FirstOrDefault(x => x is Mesh) as Mesh;
            return mesh;
        }
    }
}
