/*
 * Generates a cubic parabola transition as 1001 points y = x³/(6·R·L) in a local plane, with x
 * stepping evenly from 0 to the total X read by the base class. A missing radius, length or total
 * X gives an empty list.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Autodesk.Revit.DB;
using InsertCivilData.IoC;
using InsertCivilData.Entities.XmlNodeValuesExtractorNS;
using InsertCivilData.Entities.XmlCoordinateTransformerNS;

namespace InsertCivilData.Entities.SpiralManagerNS.SpiralFactoryNS;

internal class CubicParabolaSpiralFactory : SpiralFactory
{
    public CubicParabolaSpiralFactory(XmlNode xmlNode)
    {
        _node = xmlNode;
        _extractor = IoCContainer.ResolveMain<IXmlNodeValuesExtractor>();
        _coordinateTransformer = IoCContainer.ResolveMain<IXmlCoordinateTransformer>();
    }

    protected override IList<XYZ> GetIniPoints()
    {
        var points = new List<XYZ>();
        var radius = GetRadius();
        if (radius == null) return points;
        var length = GetLength();
        if (length == null) return points;
        // Like the other early exits, this one returns an empty list.
        var totalX = GetTotalX();
        if (totalX == null) return points;
        const int n = 1000;
        // Holds 1/(6RL), not a length: for R = 100 and L = 50 it is 1/30000, so x = 50 gives y ≈
        // 4.17.
        var length2 = 1.0 / (6.0 * radius.Value * length.Value);
        for (var i = 0; i < n + 1; i++)
        {
            // The last sample takes totalX exactly, so rounding in i·totalX/n cannot stop short of
            // it.
            var xPoint = i == n ? totalX.Value : i * totalX.Value / n;
            var yPoint = length2 * Math.Pow(xPoint, 3.0);
            var pnt = new XYZ(xPoint, yPoint, 0);
            points.Add(pnt);
        }
        return points;
    }
}
