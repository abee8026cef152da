/*
 * Grows a connected region of mesh triangles, the pound, outward from one seed triangle and then
 * cuts it at a split height. Fill walks edge neighbours recursively, marks each accepted triangle
 * InPound, and lowers minSplitZ whenever CheckPounds finds two sloped faces facing apart.
 * GetPoundTriangles then runs ProcessPound once. Triangles wholly below minSplitZ are kept, the
 * rest are clipped by a large box whose corner sits at the lid point, and the result is drawn as
 * model lines in a committed transaction. Fill must run first, since only CheckPounds changes
 * minSplitZ.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using g3;
using PluginLib;
using PluginLib.Creators;
using PluginLib.Extensions;
using PluginLib.Transact;
using PluginLib.Utils;

namespace MainLogic.Pound;

public class PoundData
{
    private readonly List<TriangleData> _triangleDatas;
    private readonly DMesh3 _mesh;
    private readonly List<TriangleData> _poundTriangles;
    private XYZ _lidMin;
    private int count;
    /// <summary>
    /// Split height; it starts at 9e12, so every triangle counts as below it until CheckPounds
    /// lowers it.
    /// </summary>
    private double minSplitZ = 9e12;
    /// <summary>
    /// Result of ProcessPound; null means it has not run yet, so this also acts as the lazy-run
    /// flag.
    /// </summary>
    private List<TriangleData>? triPound;

    public PoundData(TriangleData pop, DMesh3 mesh, List<TriangleData> triangleDatas)
    {
        _triangleDatas = triangleDatas;
        _mesh = mesh;
        pop.InPound = true;
        _poundTriangles = new List<TriangleData> { pop };
    }

    private void ProcessPound()
    {
        // Triangles whose highest vertex is below the split height are kept whole; the rest must
        // be clipped.
        var (currentTriangles, otherTriangles) = _poundTriangles.ExtractByEq(f => f.Max.Z < minSplitZ);
        triPound = currentTriangles;
        _lidMin ??= GetLidMin();
        try
        {
            var solid = GetCuttingSolid();
            // A failed boolean on one triangle is logged and only that triangle is dropped.
            foreach (var triangleData in otherTriangles)
                try
                {
                    triPound.AddRange(triangleData.Boolean(solid));
                }
                catch (Exception e)
                {
                    Log.LogError(e);
                }

            using TransactionResolver? transaction = Glob.Doc.StartTransaction("ddddd", TrAction.Commit);
            foreach (TriangleData triangleData in triPound) triangleData.DrowTriangle();
        }
        catch (Exception e)
        {
            // Any other failure is logged, but triPound is already set, so GetPoundTriangles will
            // not try again.
            Log.LogError(e);
        }
    }

    private Solid GetCuttingSolid()
    {
        // Box of 10000 per side, built from the lid point; ProcessPound subtracts it from each
        // crossing triangle.
        return SolidCreation.CreateSolid(_lidMin, 10000, 10000, 10000, null);
    }

    private XYZ GetLidMin()
    {
        // Every pound vertex is passed through UpTo at the split height, and the middle of their
        // outline becomes the lid point.
        var triangleDatasCenters = _poundTriangles.SelectMany(f => f.Points)
            .Select(f => f.UpTo(minSplitZ)).GetOutlineByPoints();
        return triangleDatasCenters.Mid();
    }

    private void TryAddReplaceable(TriangleData triangleData)
    {
        // Edge neighbours only; -1 marks a missing neighbour, and triangles already in the pound
        // are skipped, so none is taken twice.
        var triangleDatas = triangleData.NeiboursI.array.Where(b => b > -1).Select(a => _triangleDatas[a]).Where(a => !a.InPound);
        var aPounds = triangleDatas.Where(a => CheckPounds(a, triangleData));
        var listTring = aPounds.ToList();
        // Marking before recursing keeps sibling branches from adding the same triangle again.
        foreach (var item in listTring) item.InPound = true;
        _poundTriangles.AddRange(listTring);
        count++;
        // count is never reset, so after 1000 calls the walk stops descending, though the current
        // batch has already been added.
        if (count > 1000) return;
        foreach (var triangleData1 in listTring) TryAddReplaceable(triangleData1);
    }

    private bool CheckPounds(TriangleData tr1, TriangleData tr2)
    {
        // A nearly horizontal face on either side is always accepted.
        if (tr2.Normal.IsParallel(XYZ.BasisZ, 0.01) || tr1.Normal.IsParallel(XYZ.BasisZ, 0.01))
            return true;
        var commonEdge = tr1.GetCommonEdge(tr2);
        
        var maxZ = commonEdge!.TakeMax().Z;
        // An edge reaching the split height closes the pound there.
        if (maxZ >= minSplitZ) return false;
        if (tr2.OnMinEdge(tr1.Min) || tr1.OnMinEdge(tr2.Min))
            return true;

        var proj1 = commonEdge.Project(tr1.Centroid).XYZPoint;
        var proj2 = commonEdge.Project(tr2.Centroid).XYZPoint;


        var distToH1 = tr1.Centroid.DirectionTo(proj1);
        var distToH2 = tr2.Centroid.DirectionTo(proj2);

        var line1 = proj1.CreateLineFromPoint(distToH1, 3);
        var line2 = proj2.CreateLineFromPoint(distToH2, 3);

        var hOnEdge1 = line1!.GetEndPoint(1);
        var hOnEdge2 = line2!.GetEndPoint(1);

        AnnotationCreator.CreateText(tr1.Centroid, $"{tr1.Index}");

        // Holds only when each projection is higher than the far end of the length-3 line built
        // from it in the centroid-to-edge direction; only then are slope directions compared.
        if (proj1.Z > hOnEdge1.Z && proj2.Z > hOnEdge2.Z)
        {
            var baseZ = XYZ.BasisX;
            var angleEv1 = tr1.Normal.GetSlope();
            var angleEv2 = tr2.Normal.GetSlope();
            angleEv1 = new XYZ(angleEv1.X, angleEv1.Y, 0);
            angleEv2 = new XYZ(angleEv2.X, angleEv2.Y, 0);


            // Signed angles of the horizontal slope directions around Z, measured from the X axis.
            var angleToZ1 = angleEv1.SignedAngelTo(baseZ, XYZ.BasisZ);
            var angleToZ2 = angleEv2.SignedAngelTo(baseZ, XYZ.BasisZ);

            // A difference above 1.57 rad, about a quarter turn, means the faces slope apart. For
            // example, 0.2 and 2.0 differ by 1.8, so the edge height becomes the new split height
            // and the neighbour is rejected.
            if (Math.Abs(angleToZ1 - angleToZ2) > 1.57)
            {
                if (maxZ < minSplitZ) minSplitZ = maxZ;
                AnnotationCreator.CreateText(commonEdge.Midpoint(), "Different");
                return false;
            }
        }

        return true;
    }

    public List<TriangleData> GetTriangles()
    {
        return _poundTriangles;
    }

    public List<TriangleData> GetPoundTriangles()
    {
        // Only the first call runs ProcessPound; later calls return the cached list.
        if (triPound == null)
            ProcessPound();

        return triPound!;
    }

    public void Fill()
    {
        // The walk starts from the seed triangle given to the constructor.
        TryAddReplaceable(_poundTriangles.First());
    }
}
