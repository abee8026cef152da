/*
 * Turns a JSON spiral into a LandXML element of type name Spiral. The constructor copies the
 * length, writes missing radii as INF, maps the civil spiral type onto the export enum, and
 * measures totalX and totalY from the crossing of the end tangents. It then reads the Revit
 * curve's plan start and end and picks the rotation by a vote over tangent turns. PI comes from an
 * intersection finder and stays null when none is found.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Xml.Serialization;
using Autodesk.Revit.DB;
using ExportLandXmlIoC.Common;
using InsertCivilData.Entities.RevitAlignmentCreator.ArcSpiralToRevitCurveConversion;
using InsertCivilData.Entities.RevitAlignmentCreator.JSONFeatures.JSONClasses;
using CivilSpiralType = InsertCivilData.TransitionCreationFactoryNS.SpiralType;

namespace ExportLandXmlIoC.Entities.LandXmlExporterNS;

[Serializable]
[XmlRoot(Namespace = "http://www.landxml.org/schema/LandXML-1.2", IsNullable = true)]
[XmlType(TypeName = "Spiral")]
public class SpiralXML : AlignmentCurveXML
{
    [XmlAttribute("length")]
    public double length;

    /// <summary>
    /// Radii are strings so the text INF can stand for a missing, infinite radius.
    /// </summary>
    [XmlAttribute("radiusEnd")]
    public string radiusEnd;

    [XmlAttribute("radiusStart")]
    public string radiusStart;

    [XmlIgnore]
    [XmlAttribute("totalY")]
    public double totalY;

    [XmlIgnore]
    [XmlAttribute("totalX")]
    public double totalX;

    [XmlAttribute("rot")]
    public Rotation Rotation { get; set; }

    [XmlAttribute("spiType")]
    public Common.SpiralType SpiralType { get; set; }

    public XmlPoint PI { get; set; }

    public SpiralXML()
    {
    }

    /// <summary>
    ///     Cast json spiral to xml object of spiral
    /// </summary>
    /// <param name="jsonSpiral">Json spiral</param>
    public SpiralXML(JSONSpiral jsonSpiral)
    {
        // Length must have a value, because reading Value on an empty nullable throws
        // InvalidOperationException.
        length = jsonSpiral.Length.Value;
        radiusEnd = ToDecimalStringOrDefault(jsonSpiral.RadiusEnd);
        radiusStart = ToDecimalStringOrDefault(jsonSpiral.RadiusStart);
        SpiralType = ToLandXmlExporterNsSpiralType(jsonSpiral.SpiralType);
        var (totalX, totalY) = GetTotalXAndTotalY(jsonSpiral);
        this.totalX = totalX;
        this.totalY = totalY;

        var curve = jsonSpiral.GetCurve();
        Start = curve.GetEndPoint(0).ToXmlPoint();
        End = curve.GetEndPoint(1).ToXmlPoint();
        Rotation = GetRotationForRevitCurve(curve);
        PI = new CurveIntersectionFinder().FindCurveIntersection(curve)?.ToXmlPoint();
    }

    private Rotation GetRotationForRevitCurve(Curve revitCurve)
    {
        int sign = 0;
        // Tessellated points are capped at 100 to bound the number of derivative evaluations.
        var points = revitCurve.Tessellate().Take(100).ToList();
        var previousDerivative = revitCurve.ComputeDerivatives(revitCurve.GetEndParameter(0),false).BasisX;

        for (int i = 1; i < points.Count; i++)
        {
            // Tessellate returns points, not parameters, so each point is projected back onto the
            // curve to get the parameter for its tangent.
            var parameter = revitCurve.Project(points[i]).Parameter;
            var derivative = revitCurve.ComputeDerivatives(parameter, false).BasisX;
            // A positive Z of the previous tangent crossed with the current one means the tangent
            // turned left; each step adds +1, -1 or 0.
            var crossProductZCoordinate = previousDerivative.CrossProduct(derivative).Z;
            var newSign = Math.Sign(crossProductZCoordinate);
            sign += newSign;
            previousDerivative = derivative;
        }

        // Steps of +1, +1 and -1 sum to 1 and give ccw. A zero sum, as on a straight curve or one
        // with fewer than two points, falls to cw.
        if (sign > 0)
        {
            return Rotation.ccw;
        }
        else return Rotation.cw;
    }

    /// <summary>
    /// Difference between the start/end points and the intersection of the tangents
    /// </summary>
    /// <returns></returns>
    private (double, double) GetTotalXAndTotalY(JSONSpiral spiral)
    {
        Curve revitCurve = spiral.GetCurve();
        // When RadiusStart has a value the roles swap: the curve's end (endpoint 1) is first and
        // its start is second. Otherwise the start is first.
        Autodesk.Revit.DB.XYZ firstPoint = spiral.RadiusStart.HasValue
            ? revitCurve.GetEndPoint(1)
            : revitCurve.GetEndPoint(0);

        double firstPointParameter = spiral.RadiusStart.HasValue
            ? revitCurve.GetEndParameter(1)
            : revitCurve.GetEndParameter(0);

        Autodesk.Revit.DB.XYZ secondPoint = spiral.RadiusStart.HasValue
            ? revitCurve.GetEndPoint(0)
            : revitCurve.GetEndPoint(1);

        double secondPointParameter = spiral.RadiusStart.HasValue
            ? revitCurve.GetEndParameter(0)
            : revitCurve.GetEndParameter(1);

        var firstPointDerivative = revitCurve.ComputeDerivatives(firstPointParameter, false);
        var secondPointDerivative = revitCurve.ComputeDerivatives(secondPointParameter, false);

        var firstPointDirectionXyz = firstPointDerivative.BasisX;
        var secondPointDirectionXyz = secondPointDerivative.BasisX;

        // Unbound lines through each end, along its first derivative, are the two end tangents.
        var firstPointTangentLine = Line.CreateUnbound(firstPoint, firstPointDirectionXyz);
        var secondPointTangentLine = Line.CreateUnbound(secondPoint, secondPointDirectionXyz);
        var intersectionPoints = CurveIntersectionExtensions.GetIntersectionPoints(firstPointTangentLine, secondPointTangentLine);

        var intersectionPoint = intersectionPoints.FirstOrDefault();
        // When no intersection is returned, both totals are 0.
        if (intersectionPoint is null) return (0, 0);

        // For example, a first point (0,0) with a tangent along X and a second point (10,5) whose
        // tangent crosses it at (6,0) give totalX 6 and totalY about 6.40.
        double totalX = firstPoint.DistanceTo(intersectionPoint);
        double totalYc = secondPoint.DistanceTo(intersectionPoint);
        return (totalX, totalYc);
    }

    private string ToDecimalStringOrDefault(double? decimalNumber)
    {
        // Invariant culture keeps a dot as decimal separator, so 250.5 is written "250.5" under
        // any locale; null gives "INF".
        if (decimalNumber.HasValue)
        {
            return decimalNumber.Value.ToString(CultureInfo.InvariantCulture);
        }
        else return "INF";
    }

    private Common.SpiralType ToLandXmlExporterNsSpiralType(CivilSpiralType spiralType)
    {
        switch (spiralType)
        {
            case CivilSpiralType.clothoid:
                return Common.SpiralType.clothoid;
            case CivilSpiralType.bloss:
                return Common.SpiralType.bloss;
            case CivilSpiralType.cubicParabola:
                return Common.SpiralType.cubicParabola;
            case CivilSpiralType.sinusoid:
                return Common.SpiralType.sinusoid;
            case CivilSpiralType.sineHalfWave:
                return Common.SpiralType.sineHalfWave;
            case CivilSpiralType.japaneseCubic:
                return Common.SpiralType.japaneseCubic;
            // Source biQuadratic maps to biquadratic. Any value not listed throws
            // ArgumentOutOfRangeException.
            case CivilSpiralType.biQuadratic:
                return Common.SpiralType.biquadratic;
            default:
                throw new ArgumentOutOfRangeException(nameof(spiralType), spiralType, null);
        }
    }
}
