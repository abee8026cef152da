/*
 * Works out a slope for each triangle of a source's meshes, and caches the faces together with
 * their minimum and maximum slope for each source. Start must be called before any lookup and Stop
 * drops both caches. The first request for a source fills both dictionaries at once, so later
 * calls read only from the cache.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

internal sealed class SlopeRangeCache : ITemplateLifecycle
{
    Dictionary<string, IList<SlopedFace>> TgCache;

    Dictionary<string, (double, double)> GetCacheMinMax;

    public SlopeRangeCache()
    {
    }

    public void Start()
    {
        TgCache = new Dictionary<string, IList<SlopedFace>>();
        GetCacheMinMax = new Dictionary<string, (double, double)>();
    }

    public (double, double) GetMinMaxSlope(AnalysisSource source)
    {
        var key = KeyFor(source);
        // The two dictionaries are filled together, so checking one of them is enough for both.
        if (!GetCacheMinMax.ContainsKey(key))
        {
            LoadMinMaxToCache(source, key);
        }

        return GetCacheMinMax[key];
    }

    private void LoadMinMaxToCache(AnalysisSource source, string key)
    {
        var list = LoadFacesList(source);
        TgCache.Add(key, list);
        // A source whose meshes have no triangles makes Min throw.
        var min = list.Min(x => x.GetSlope());
        var max = list.Max(x => x.GetSlope());
        GetCacheMinMax.Add(key, (min, max));
    }

    private IList<SlopedFace> LoadFacesList(AnalysisSource source)
    {
        return source.GetMeshes().SelectMany(mesh => GetMeshFaces(mesh)).ToList();
    }

    private string KeyFor(AnalysisSource source)
    {
        // Two sources with the same name and unit share one cache entry.
        return source.GetName() + source.GetUnit();
    }

    public IList<SlopedFace> GetFaces(AnalysisSource source)
    {
        var key = KeyFor(source);
        // This uses the same check as GetMinMaxSlope, because LoadMinMaxToCache also fills
        // TgCache.
        if (!GetCacheMinMax.ContainsKey(key))
        {
            LoadMinMaxToCache(source, key);
        }
        return TgCache[key];
    }

    public void Stop()
    {
        TgCache = null;
        GetCacheMinMax = null;
    }

    private IList<SlopedFace> GetMeshFaces(Mesh mesh)
    {
        return Enumerable.Range(0, mesh.NumTriangles)
            .Select(i => mesh.get_Triangle(i))
            .Select(triangle => CreateSlopedFace(triangle))
            .ToList();
    }

    private SlopedFace CreateSlopedFace(MeshTriangle triangle)
    {
        List<XYZ> vertices = Enumerable.Range(0, 3).Select(i => triangle.get_Vertex(i)).ToList();
        XYZ first = (vertices[2] - vertices[0]).Normalize();
        XYZ second = (vertices[2] - vertices[1]).Normalize();
        XYZ normal = first.CrossProduct(second).Normalize();
        // Flipping the normal upward keeps the angle to Z between 0 and π/2, whatever the winding
        // order of the vertices.
        if (normal.DotProduct(XYZ.BasisZ) < 0d)
        {
            normal = normal.Negate();
        }

        double angle = normal.AngleTo(XYZ.BasisZ);
        // The tangent gives rise over run. A face tilted 45° has a normal at 45° to Z, so its
        // slope is 1. A flat face gives 0, and a near-vertical face gives a very large value.
        return new SlopedFace(vertices, Math.Tan(angle));
    }
}
