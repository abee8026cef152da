/*
 * Reads an alignment from an XML node and computes bounding boxes for it. Each constructor
 * resolves the XML extractor, reads the name and builds the baseline. Only when the baseline is
 * valid does it build stations from every CrossSlope child of every Section child, sorted by Sta
 * and numbered from zero. The alignment counts as valid when at least one station is valid.
 * Bounding boxes come either from points sampled along the baseline path and profile, or from the
 * tessellated cross-section curve loops of all stations.
 */
using InsertCivilData.Entities.XmlNodeValuesExtractorNS;

namespace InsertCivilData.Entities.CivilElements.RoadwayNS;

using System;
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;
using MainViewItemNS;
using System.Xml;

internal  class Alignment
{
    /// <summary>
    /// Resolved from the IoC container in InitVariables, which each constructor calls first because
    /// GetName and the station builders use it.
    /// </summary>
    private IXmlNodeValuesExtractor _xmlNodeValuesExtractor;


    public Alignment(XmlNode alignmentNode, IList<CrossSectionElement> crossSectionsElements, double startSta, double endSta, string profileName)
    {
        InitVariables();
        Name = GetName(alignmentNode);
        IsValid = false;
        AlignmentBaseLine = new AlignmentBaseLine(alignmentNode, profileName);
        // On an invalid baseline the constructor returns here, so Stations stays null and IsValid
        // stays false.
        if(!AlignmentBaseLine.IsValid) return;
        Stations = CreateStations(alignmentNode, crossSectionsElements, startSta, endSta);
        IsValid = Stations.Any(x=>x.IsValid);
    }

    public Alignment(XmlNode alignmentNode, string profileName, bool readAllStationsData = true)
    {
        InitVariables();
        Name = GetName(alignmentNode);
        IsValid = false;
        AlignmentBaseLine = new AlignmentBaseLine(alignmentNode, profileName);
        if(!AlignmentBaseLine.IsValid) return;
        Stations = readAllStationsData ? CreateStationsAll(alignmentNode) : GetSimpleStations(alignmentNode);
        IsValid = Stations.Any(x => x.IsValid);
    }

    public bool IsValid { get; }
    public AlignmentBaseLine AlignmentBaseLine { get; }
    public IList<AlignmentStation> Stations { get; }
    public string Name { get; }

    /// <summary>
    /// Builds stations the same way as CreateStationsAll but passes false as the last flag. The
    /// empty element list and the -1e30..1e30 range let any station value through.
    /// </summary>
    private IList<AlignmentStation> GetSimpleStations(XmlNode alignmentNode)
    {
        var list = _xmlNodeValuesExtractor.GetChildNodesByName(alignmentNode, "Section")
            .SelectMany(s => _xmlNodeValuesExtractor.GetChildNodesByName(s, "CrossSlope"))
            .Select(s => new AlignmentStation(s, AlignmentBaseLine, new List<CrossSectionElement>(), -1e30, 1e30, false))
            .OrderBy(x => x.Sta).ToList();
        // Numbers are assigned after sorting, so a station's number is its position in Sta order.
        for (var i = 0; i < list.Count; i++)
            list[i].SetStationNumber(i);
        return list;
    }

    private string GetName(XmlNode alignmentNode)
    {
        return _xmlNodeValuesExtractor.GetStringAttributeByName(alignmentNode, "name");
    }

    private IList<AlignmentStation> CreateStationsAll(XmlNode alignmentNode)
    {
        var list = _xmlNodeValuesExtractor.GetChildNodesByName(alignmentNode, "Section")
            .SelectMany(s => _xmlNodeValuesExtractor.GetChildNodesByName(s, "CrossSlope"))
            .Select(s => new AlignmentStation(s, AlignmentBaseLine, new List<CrossSectionElement>(), -1e30, 1e30, true))
            .OrderBy(x => x.Sta).ToList();
        for (var i = 0; i < list.Count; i++)
            list[i].SetStationNumber(i);
        return list;
    }

    private void InitVariables()
    {
        _xmlNodeValuesExtractor = IoC.IoCContainer.ResolveMain<IXmlNodeValuesExtractor>();
    }

    /// <summary>
    /// Unlike the other builders, this one uses the caller's cross-section elements and station
    /// range. It drops invalid stations before numbering, so numbers stay consecutive over valid
    /// stations only.
    /// </summary>
    private IList<AlignmentStation> CreateStations(XmlNode alignmentNode, IList<CrossSectionElement> crossSectionsElements, double startSta, double endSta)
    {
        var list = _xmlNodeValuesExtractor.GetChildNodesByName(alignmentNode, "Section")
            .SelectMany(s => _xmlNodeValuesExtractor.GetChildNodesByName(s, "CrossSlope"))
            .Select(s => new AlignmentStation(s, AlignmentBaseLine, crossSectionsElements,startSta,endSta,true))
            .Where(x => x.IsValid)
            .OrderBy(x => x.Sta).ToList();
        for (var i = 0; i < list.Count; i++)
            list[i].SetStationNumber(i);
        return list;
    }

    public BoundingBoxXYZ CalculateBoundingBoxWithoutCrossSections()
    {
        var pathCurves = AlignmentBaseLine.GetPathMultiCurve().GetCurves();
        var profileCurves = AlignmentBaseLine.GetProfileMultiCurve().GetCurves();

        // Для PathCurves
        var pathParams = CollectParamsFromPath(pathCurves);
        // Path parameters are running distances along the whole path; null entries are skipped
        // before converting them to points.
        var pathPoints = pathParams.Where(x => x.HasValue).Select(s => AlignmentBaseLine.GetStaPoint(s.Value)).ToList();

        // Для ProfileCurves
        var profileParams = CollectParamsFromProfile(profileCurves);
        
        // The X of each tessellated profile point is used directly as a station value.
        var profilePoints = profileParams.Select(s => AlignmentBaseLine.GetStaPoint(s)).ToList();

        // GetStaPoint results that are null are dropped so they cannot reach the min/max step.
        var allPoints = pathPoints.Concat(profilePoints).Where(x=>x != null).ToList();

        return GetBoundingBoxFromPoints(allPoints);
    }

    private IList<double> CollectParamsFromProfile(IList<Curve> curves)
    {
        var result = new List<double>();
        foreach (var curve in curves)
        {
            var list = curve.Tessellate().Select(s => s.X).ToList();
            result.AddRange(list);
        }

        return result;
    }

    /// <summary>
    /// For each curve, tessellated points are projected back onto the curve to get parameters. For
    /// arcs, the start parameter is subtracted and the result is multiplied by the radius, so a
    /// point 0.2 rad past the start of a radius-50 arc gives 10. The summed lengths of earlier
    /// curves are then added: after a first curve of length 100, that point becomes 110.
    /// </summary>
    private IList<double?> CollectParamsFromPath(IList<Curve> curves)
    {
        var allPoints = new List<double?>();
        var startParam = 0.0;
        foreach (var curve in curves)
        {
            var points = curve.Tessellate()
                .Select(s => curve.Project(s).Parameter)
                .ToList();
            if (curve is Arc arc)
            {
                points = points.Select(s => s - curve.GetEndParameter(0)).Select(s => s * arc.Radius).ToList();
            }

            points = points.Select(s => s + startParam).ToList();
            startParam += curve.Length;
            foreach (var point in points)
            {
                // On an empty list LastOrDefault yields null, so the first point is always added.
                // Later points within 1e-5 of the previous one, such as endpoints shared by
                // consecutive curves, are skipped.
                var lastPoint = allPoints.LastOrDefault();
                if (lastPoint.HasValue && Math.Abs(point - lastPoint.Value) < 0.00001)
                    continue;
                allPoints.Add(point);
            }
        }

        return allPoints;
    }

    public BoundingBoxXYZ CalculateBoundingBoxWithCrossSections()
    {
        // Collects tessellated points from every curve in each station's full cross-section loops.
        var points = Stations.SelectMany(s => s.FullCrossSections)
            .SelectMany(s => s.CurveLoop.ToList())
            .SelectMany(s => s.Tessellate())
            .ToList();
        return GetBoundingBoxFromPoints(points);
    }

    /// <summary>
    /// Returns null for an empty list. Otherwise it takes the per-axis min and max, so points
    /// (0,5,1) and (3,2,4) give Min (0,2,1) and Max (3,5,4).
    /// </summary>
    private BoundingBoxXYZ GetBoundingBoxFromPoints(List<XYZ> points)
    {
        if(!points.Any()) return null;
        var minX = points.Min(s => s.X);
        var minY = points.Min(s => s.Y);
        var minZ = points.Min(s => s.Z);

        var maxX = points.Max(s => s.X);
        var maxY = points.Max(s => s.Y);
        var maxZ = points.Max(s => s.Z);

         var minPoint = new XYZ(minX, minY, minZ);
         var maxPoint = new XYZ(maxX, maxY, maxZ);
         return new BoundingBoxXYZ()
         {
             Min = minPoint,
             Max = maxPoint
         };
    }
}
