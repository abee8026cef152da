/*
 * Converts civil curve objects into the matching JSON curve classes by their runtime type.
 * Vertical curves, spirals, lines and arcs each get their own wrapper, and a helper can break a
 * Hermite spline into a chain of JSON lines.
 */
using System.Collections.Generic;
using System.Linq;
using InsertCivilData.Entities.MultiCurveNS;
using InsertCivilData.Entities.RevitAlignmentCreator.JSONFeatures.JSONClasses;
using InsertCivilData.Entities.RTreeXYZComparerNS;
using InsertCivilData.IoC;
using Autodesk.Revit.DB;

namespace InsertCivilData.Entities.RevitAlignmentCreator.JSONFeatures.JSONCurveFactoryNS;

/// <inheritdoc />
internal class JsonCurveFactory : IJSONCurveFactory
{
    public JsonCurveFactory()
    {
    }


    /// <inheritdoc />
    public JSONCurve Create(CivilCurve civilCurve)
    {
        // Cases are tested top to bottom and the first type match wins; any other type, including
        // null, yields null.
        switch (civilCurve)
        {
            case VerticalCurve verticalCurve:
                return GetVerticalCurve(verticalCurve);
            case SpiralCurve spiralCurve:
                return GetJsonSpiralCurve(spiralCurve);
            case CivilLine civilLine:
                return new JSONLine(civilLine);
            case CivilArc civilArc:
                return new JSONCircle(civilArc);
            default:
                return null;
        }
    }

    private JSONCurve GetJsonSpiralCurve(SpiralCurve spiralCurve)
    {
        return new JSONSpiral(spiralCurve);
    }

    private JSONCurve GetVerticalCurve(VerticalCurve verticalCurve)
    {
        return new JSONVerticalCurve(verticalCurve);
    }

    private IList<JSONCurve> TessellateAndCreateSetOfLines(HermiteSpline hermiteSpline)
    {
        var tessellatedPoints = hermiteSpline.Tessellate().ToList();
        var comparer = IoCContainer.ResolveMain<IRTreeXYZComparer>();
        // Points closer than 0.001 / 0.3048 (1 mm in feet, about 0.00328) are merged before any
        // segments are built.
        var pointsToAdd = comparer.InitialiseAndDistinct(tessellatedPoints, 0.001 / 0.3048, false);
        var spline = new List<JSONCurve>();
        // Each pair of consecutive points becomes a line, so n points give n-1 lines, and fewer
        // than two points give an empty list.
        for (int i = 0; i < pointsToAdd.Count - 1; i++)
        {
            var line = Line.CreateBound(pointsToAdd[i], pointsToAdd[i+1]);
            spline.Add(new JSONLine(line));
        }
        
        return spline;
    }
}
