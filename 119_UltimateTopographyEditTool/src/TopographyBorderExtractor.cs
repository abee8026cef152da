/*
 * Produces a topography surface's border as curves forming valid closed loops, plus the curve
 * groups that could not be closed. When the surface data store holds valid data for the surface,
 * the border comes from the curve set store instead. Otherwise it is taken from the surface mesh.
 * To read that mesh without sub-regions and building pads, those hosted elements are deleted
 * inside a sub-transaction and rolled back afterwards, so an enclosing transaction must already be
 * open. Each border group is then flattened, has its gaps closed by reshaping curves, and is
 * tested as a curve loop.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.IFC;
using System;
using System.Collections.Generic;
using System.Linq;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoBordersDefinerNS;
using UltimateTopographyEditTool.Tools;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class TopographyBorderExtractor : TopographySurfaceCurveProvider, ICurveSplitResultProvider
{
    private readonly ISurfaceDataStore surfaceDataStore;
    private readonly ICurveSetStore topoBorderCalc;
    private readonly ITopoBordersAnalyser analyser;
    private readonly IMeshMerger meshMerger;

    public TopographyBorderExtractor(ISurfaceDataStore surfaceDataStore, ICurveSetStore topoBorderCalc, ITopoBordersAnalyser analyser, IMeshMerger meshMerger)
    {
        this.surfaceDataStore = surfaceDataStore;
        this.topoBorderCalc = topoBorderCalc;
        this.analyser = analyser;
        this.meshMerger = meshMerger;
    }

    public (IList<Curve>, IList<IList<Curve>>) SplitCurves(Document doc, ElementId topoId)
    {
        var topo = doc.GetElement(topoId) as TopographySurface;
        // An id that is not a TopographySurface returns two empty lists.
        if (topo == null)
            return (new List<Curve>(), new List<IList<Curve>>());
        var ps = surfaceDataStore.GetSurfaceData(topo);
        if (!ps.IsValid)
        {
            var res = GetBorders_byTakingCurves(topo);
            return (res.Item1, res.Item2);
        }
        return (topoBorderCalc.__n0cdab09b4ea2f10963105676(topo, ps), new List<IList<Curve>>());
    }

    (IList<Curve>, List<IList<Curve>>) GetBorders_byTakingCurves(TopographySurface topo)
    {
        // The analyser's border groups are merged into one curve list and regrouped by
        // GeomUtils.OrderCurves2. Each group then goes through FlatCurves, which also drops
        // HermiteSpline pieces.
        var mesh = GetMeshObj(topo);
        var curveLoops = GeomUtils.OrderCurves2(
            analyser.GetBorders(mesh)
            .SelectMany(a => a)
            .Cast<Curve>()
            .ToList())
            .Select(FlatCurves)
            .ToList();
        var notHosted = new List<IList<Curve>>();
        var res = new List<Curve>();
        foreach (var crvs in curveLoops)
        {
            var enclosedCurves = EnclosedAreaOfCurves(crvs);
            var CurveLoop = CurveLoopXX(enclosedCurves);
            if (CurveLoop == null)
            {
                // Groups that cannot form a loop, form an open one or fail validation are returned
                // in notHosted in their state before gap closing.
                notHosted.Add(crvs);
                continue;
            }

            if (CurveLoop.IsOpen())
            {
                notHosted.Add(crvs);
                continue;
            }
            var isValid = IsClosed(CurveLoop);
            if (!isValid)
            {
                notHosted.Add(crvs);
                continue;   
            }
            // Curves of every accepted loop go into one flat list, so res no longer shows where
            // one loop ends and the next begins.
            res.AddRange(CurveLoop.ToList());
        }
        return (res, notHosted);

    }

    private Mesh GetMeshObj(TopographySurface topoExisting)
    {
        var doc = topoExisting.Document;
        var myNewTopoIds = HostedSubRegions(topoExisting); 
        // With no hosted regions or pads, the mesh is read directly without a sub-transaction.
        if (!myNewTopoIds.Any())
            return GetMeshObjNoHost(topoExisting);
        // Deleting and regenerating, then rolling back, leaves the model as it was;
        // SubTransaction.Start needs an enclosing transaction open on the document.
        var st = new SubTransaction(doc);
        try
        {
            st.Start();
            doc.Delete(myNewTopoIds);
            doc.Regenerate();
            var res = GetMeshObjNoHost(topoExisting);
            st.RollBack();
            return res;
        }
        finally { st.Dispose(); }


    }

    private IList<ElementId> HostedSubRegions(TopographySurface topoExisting)
    {
        var doc = topoExisting.Document;
        var subRegionIds = TopoHostedSubRegions(doc, topoExisting.Id);
        var hostedIds = HostedSubRegions2(topoExisting);
        return subRegionIds.Concat(hostedIds).ToList();
    }
    private IList<ElementId> HostedSubRegions2(TopographySurface topoExisting)
    {
        return topoExisting.GetHostedSubRegionIds();
    }

    IList<ElementId> TopoHostedSubRegions(Document doc, ElementId topoId)
    {
        return new FilteredElementCollector(doc)
            .OfClass(typeof(BuildingPad))
            .Cast<BuildingPad>()
            .Where(pad => pad.GetType().GetProperty("HostId") is System.Reflection.PropertyInfo prop && prop.GetValue(pad) is ElementId hostId &&  hostId == topoId)
            .Select(pad => pad.Id).ToList();

    }

    IList<Curve> EnclosedAreaOfCurves(IList<Curve> a)
    {
        var tempCurve = a.ToList();
        for (int i = 0; i < tempCurve.Count; i++)
        {
            // The next index wraps to 0 at the last curve, so the last curve is joined back to the
            // first.
            var currentIndex = i == tempCurve.Count - 1 ? 0 : i + 1;
            var curveA = tempCurve[i];
            // At the last step tempCurve[0] may already have been replaced by null, in which case
            // the original first curve is used.
            var curveB = tempCurve[currentIndex] ?? a[currentIndex];

            var endA = curveA.GetEndPoint(1);
            var endB = curveB.GetEndPoint(0);

            // Ends closer than 0.00001 count as joined. Otherwise curve i is rebuilt to end where
            // the next one starts: a line from (0,0,0) to (1,0,0) followed by a curve starting at
            // (1,0.5,0) becomes a line from (0,0,0) to (1,0.5,0).
            if (endA.DistanceTo(endB) < 0.00001)
                continue;

            var newB = CreateAtEnd(curveA, endB);
            tempCurve[i] = newB;
        }
        // Curves that could not be rebuilt are null and are dropped here, which can leave a gap
        // that makes loop creation fail later.
        return tempCurve.Where(c => c != null).ToList();
    }
    Curve CreateAtEnd(Curve a, XYZ end) 
    {
        if (a is Line line)
            return CreateAtEnd(line, end);
        return CreateAtEnd2(a, end);
    }
    Curve CreateAtEnd2(Curve a, XYZ end)
    {
        // The curve is tessellated and its last point is swapped for the new end, then refitted as
        // a non-periodic Hermite spline; a failed fit gives null.
        var points = a.Tessellate().ToList();
        var newPoints = points.GetRange(0, points.Count - 1);
        newPoints.Add(end);
        try
        {
            return HermiteSpline.Create(newPoints, false);
        }
        catch
        {
            return null;
        }
    }
    Curve CreateAtEnd(Line a, XYZ end)
    {
        var start = a.GetEndPoint(0);
        // A rebuilt line shorter than this tolerance gives null, so the curve is removed from the
        // group.
        if (start.DistanceTo(end) < 0.0032808398950131233)
            return null;
        return Line.CreateBound(start, end);
    }

    IList<Curve> FlatCurves(IList<Curve> a)
    {
        return GeomUtils.FlatCurves(a).Where(c =>!(c is HermiteSpline)).ToList();
    }

    CurveLoop CurveLoopXX(IList<Curve> crvs)
    {
        try
        {
            // CurveLoop.Create throws when the curves do not join end to start; that becomes null,
            // and the caller files the group as not hosted.
            var res = CurveLoop.Create(crvs);
            return res;
        }
        catch
        {
            return null;
        }
    }

    bool IsClosed(CurveLoop loop)
    {
        if (loop == null)
            return false;
        if (!loop.Any())
            return false;
        try
        {
            // The loop counts as valid only when validation against the Z axis returns exactly one
            // loop; any exception means invalid.
            return ExporterIFCUtils.ValidateCurveLoops(new List<CurveLoop> { loop }, XYZ.BasisZ).Count == 1;
        }
        catch
        {
            return false;
        }
    }

    Mesh MergeMesh(List<Mesh> meshList)
    {
        return meshMerger.MergeMeshes(meshList); 
    }
    IList<Mesh> Meshes(TopographySurface topoExisting)
    {
        // Returns the mesh of every valid topography surface in the document, leaving out the
        // sub-regions hosted by topoExisting.
        return new FilteredElementCollector(topoExisting.Document)
               .OfClass(typeof(TopographySurface))
               .Cast<TopographySurface>()
               .Where(topo => topo.IsValidElement())
               .Where(topo=> !HostedSubRegions2(topoExisting).Contains(topo.Id))
               .Select(GetMeshObjNoHost).ToList();
       
    }

    IList<Mesh> MeshesOld(TopographySurface topoExisting)
    {
        return topoExisting.GetHostedSubRegionIds()
            .Select(topoExisting.Document.GetElement)
            .Cast<TopographySurface>()
            .Select(GetMeshObjNoHost)
            .ToList();

    }
    Mesh GetMeshObjNoHost(TopographySurface topo)
    {
        // Default Options are used, and the first Mesh in the geometry is returned, or null when
        // there is none.
        return topo.get_Geometry(new Options())
                   .GetTransformed(Transform.Identity)
                   .FirstOrDefault(geom => geom is Mesh) as Mesh;
    }
}
