/*
 * Computes, for each analysis source, an area-weighted average over its mesh triangles of either
 * each triangle's mean elevation or its slope. Run must be called first to read the short-curve
 * tolerance and create the two caches. Results are cached per source key and analysis type. Reset
 * drops the caches, so Run must recreate them before the next calculation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.IFC;
using Autodesk.Revit.UI;
using ColorAnalyseCommonSchemas.Misc;

// ReSharper disable once InconsistentNaming
internal sealed class SurfaceAnalysisCalculator : IAnalysisRunner
{
    private double _shortCurveTolerance;
    /// <summary>
    /// One cache per analysis type, keyed by GetUniqueKeyFor, so a source is meshed at most once
    /// per type between Run and Reset.
    /// </summary>
    private Dictionary<string, double> _elevationDict;
    private Dictionary<string, double> _slopeDict;


    public SurfaceAnalysisCalculator()
    {
    }

    public void Run(UIApplication application)
    {
        _shortCurveTolerance = application.Application.ShortCurveTolerance;
        _elevationDict = new Dictionary<string, double>();
        _slopeDict = new Dictionary<string, double>();
    }

    public double CalculateValue(AnalysisSource floor, AnalysType analysType)
    {
        switch (analysType)
        {
            case AnalysType.Slope:
                return GetMaxSlope(floor);
            case AnalysType.Elevation:
                return GetMaxElevation(floor);
        }

        // Any analysis type other than Slope or Elevation yields 0.
        return 0;
    }

    public void Reset()
    {
        _elevationDict = null;
        _slopeDict = null;
    }

    private double GetMaxElevation(AnalysisSource floor)
    {
        var id = GetUniqueKeyFor(floor);
        if (!_elevationDict.ContainsKey(id))
        {
            var triangles = floor.GetMeshes().SelectMany(GetTriangles).ToList();
            var maxElevation = GetMaxValue(triangles, AnalysType.Elevation);
            _elevationDict.Add(id, maxElevation);
        }

        return _elevationDict[id];
    }


    private double GetMaxSlope(AnalysisSource floor)
    {
        var id = GetUniqueKeyFor(floor);
        if (!_slopeDict.ContainsKey(id))
        {
            var triangles = floor.GetMeshes().SelectMany(GetTriangles).ToList();
            var maxElevation = GetMaxValue(triangles, AnalysType.Slope);
            _slopeDict.Add(id, maxElevation);
        }

        return _slopeDict[id];
    }
    
    private string GetUniqueKeyFor(AnalysisSource floor)
    {
        // The key is the name and unit strings joined with no separator.
        return floor.GetName() + floor.GetUnit();
    }

    private IList<MeshTriangle> GetTriangles(Mesh mesh)
    {
        return Enumerable.Range(0, mesh.NumTriangles).Select(mesh.get_Triangle).ToList();
    }

    /// <summary>
    /// Weights each triangle's value by its area; for example, slopes 0.1 over area 2 and 0.4 over
    /// area 1 give (0.2 + 0.4) / 3 = 0.2.
    /// </summary>
    private double GetMaxValue(IList<MeshTriangle> triangles, AnalysType analysType)
    {
        double totalArea = 0;
        double maxprod = 0;
        foreach (var meshTriangle in triangles)
        {
            // Any exception while building the loop or computing the area skips that triangle.
            try
            {
                IList<XYZ> xyzs = Enumerable.Range(0, 3).Select(meshTriangle.get_Vertex).ToList();

                // Builds the three edges, closing from the last vertex back to the first; edges
                // shorter than the tolerance come back null and are dropped.
                var curves = xyzs.Select((xyz, index) => CreateLine(xyz, xyzs[(index + 1) % xyzs.Count]))
                    .Where(x => x != null).ToList();
                // A triangle with a too-short edge is skipped, so it adds neither area nor value.
                if (curves.Count < 3)
                {
                    continue;
                }

                var curve = CurveLoop.Create(curves);
                var area = ExporterIFCUtils.ComputeAreaOfCurveLoops(new List<CurveLoop> {curve});
                var slope = GetMaxValue(xyzs, analysType);

                totalArea += area;

                maxprod += slope * area;
            }
            catch { }
        }


        // Returns 0 when the usable area is near zero, for example when every triangle was
        // skipped, instead of dividing by it.
        if (Math.Abs(totalArea) < 0.00001)
        {
            return 0;
        }

        return maxprod / totalArea;
    }

    private double GetMaxValue(IList<XYZ> vertexes, AnalysType analysType)
    {
        switch (analysType)
        {
            case AnalysType.Slope:
                return GetSlope(vertexes);
            case AnalysType.Elevation:
                return GetElevation(vertexes);
        }

        return 0;
    }

    private double GetElevation(IList<XYZ> vertexes)
    {
        // Mean Z of the vertices; Z values 0, 3 and 6 give 9 / 3 = 3.
        return vertexes.Aggregate((a, b) => a + b).Z / vertexes.Count;
    }


    private double GetSlope(IList<XYZ> vertexes)
    {
        var lineA = (vertexes[2] - vertexes[0]).Normalize();
        var lineB = (vertexes[2] - vertexes[1]).Normalize();
        var normal = lineA.CrossProduct(lineB).Normalize();
        // Flips a downward normal so its angle to the Z axis is at most 90 degrees.
        if (normal.DotProduct(XYZ.BasisZ) < 0)
        {
            normal = normal.Negate();
        }

        // The tangent of the tilt angle is rise over run: a 45-degree face gives 1 and a flat face
        // gives 0.
        return Math.Tan(normal.AngleTo(XYZ.BasisZ));
    }


    private Curve CreateLine(XYZ a, XYZ b)
    {
        if (a.DistanceTo(b) < _shortCurveTolerance)
        {
            return null;
        }

        return Line.CreateBound(a, b);
    }
}
