/*
 * Replaces the inner vertices of a straight-line vertical profile with vertical curves and returns
 * lines and curves in order. CreateFillets reads each inner XML point node, chooses a circular
 * arc, a symmetric parabola or an asymmetric parabola from the node's element name, and reads
 * lengths from attributes converted by the coordinate transformer. Each builder trims the two
 * adjacent lines in place with MakeBound. Parabolas are built as splines in a local XZ frame
 * starting at the origin, then translated onto the incoming line.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Xml;
using Autodesk.Revit.DB;
using InsertCivilData.Common;
using InsertCivilData.Entities.RTreeXYZComparerNS;
using InsertCivilData.Entities.XmlCoordinateTransformerNS;
using InsertCivilData.Entities.XmlNodeValuesExtractorNS;

namespace InsertCivilData.Entities.LineFilletMasterNS;

internal class LineFilletMaster : ILineFilletMaster
{
    private readonly IXmlCoordinateTransformer _xmlCoordinateTransformer;
    private readonly IXmlNodeValuesExtractor _nodeValuesExtractor;
    private readonly IRTreeXYZComparer _rTreeXyzComparer;

    public LineFilletMaster(IXmlCoordinateTransformer xmlCoordinateTransformer, IXmlNodeValuesExtractor nodeValuesExtractor, IRTreeXYZComparer rTreeXyzComparer)
    {
        _xmlCoordinateTransformer = xmlCoordinateTransformer;
        _nodeValuesExtractor = nodeValuesExtractor;
        _rTreeXyzComparer = rTreeXyzComparer;
    }

    public IList<Curve> CreateFillets(IList<Line> lines, List<XmlNode> pointNodes)
    {
        // The copy shares the same Line objects, so trimming done later by the builders shows up
        // in this list.
        var result = new List<Curve>(lines);
        var fillets = new List<(int i, Curve curve)>();
        // The first and last nodes are the profile ends; node i is the vertex between lines[i-1]
        // and lines[i], so lines needs at least pointNodes.Count - 1 items.
        for (var i = 1; i < pointNodes.Count - 1; i++)
        {
            var pointNode = pointNodes[i];
            var filletType = GetFilletType(pointNode);
            if (filletType.Equals(VerticalCurveFillet.Undefined))
                continue;
            var curve = GetFillet(filletType, lines, i, pointNode);
            // Null means a missing length or a failed spline; the lines are then left untrimmed
            // and the corner stays sharp.
            if (curve == null)
                continue;
            fillets.Add((i, curve));
        }
        InsertFilletsToResult(result, fillets);
        return result;
    }
    
    private Curve GetFillet(VerticalCurveFillet filletType, IList<Line> lines, int i, XmlNode pointNode) =>
        filletType switch
        {
            VerticalCurveFillet.Circular => CreateCircularFillet(lines, i, pointNode),
            VerticalCurveFillet.Parabolic => CreateParabolicCurve(lines, i, pointNode),
            VerticalCurveFillet.Asymmetric => CreateAstelsatracParabola(lines, i, pointNode),
            _ => null
        };

    /// <summary>
    /// The lines are trimmed only after the spline exists, so a null return leaves them unchanged.
    /// </summary>
    private Curve CreateAstelsatracParabola(IList<Line> lines, int i, XmlNode pointNode)
    {
        var lastCurve = lines[i - 1];
        var nextCurve = lines[i];
        var grade = GetGrade(lastCurve);
        var gradeOut = GetGrade(nextCurve);
        var inLength = GetInLength(pointNode);
        if (!inLength.HasValue)
            return null;
        var outLength = GetOutLength(pointNode);
        if (!outLength.HasValue)
            return null;
        var curve = CreateAstelsatracCurve(grade, gradeOut, inLength.Value, outLength.Value);
        if (curve == null)
            return null;
        BoundLine(lastCurve, inLength.Value, BoundType.FromEnd);
        BoundLine(nextCurve, outLength.Value, BoundType.FromStart);
        var transform = CreateTransformForParabolic(lastCurve, inLength.Value, pointNode);
        var resultCurve = curve.CreateTransformed(transform);
        return resultCurve;
    }
    /// <summary>
    /// The two halves meet at x = inLength at the same height, so that duplicate point is dropped
    /// with the 1e-10 tolerance; a throwing spline fit yields null.
    /// </summary>
    private Curve CreateAstelsatracCurve(double inGrade, double outGrade, double inLength, double outLength)
    {
        IList<XYZ> part1 = GetAssemetricInCurvePoints(inGrade, outGrade, inLength, outLength);
        IList<XYZ> part2 = GetAstelsatracOutCurvePoints(inGrade, outGrade, inLength, outLength);
        var points = _rTreeXyzComparer.InitialiseAndDistinct(part1.Concat(part2).ToList(), 1e-10, false);
        try
        {
            var result =  HermiteSpline.Create(points, false);
            return result;
        }
        catch (Exception e)
        {
            return null;
        }
    }

    /// <summary>
    /// Computes an incoming half for the mirrored case (grades negated and swapped, lengths
    /// swapped), reflects it across x = 0 and shifts it to end at x = inLength + outLength and
    /// height inGrade*inLength + outGrade*outLength; Reverse restores increasing x. Example: grades
    /// 0.02 and -0.04 with lengths 40 and 60 give height -1.6, and the mirrored point at 60 lands
    /// at x = 40, z = -1.6 + 1.68 = 0.08.
    /// </summary>
    private  IList<XYZ> GetAstelsatracOutCurvePoints(double inGrade, double outGrade, double inLength, double outLength)
    {
        var part1 = GetAssemetricInCurvePoints(-outGrade, -inGrade, outLength, inLength);
        var part2Length = outLength + inLength;
        var part2Height = inGrade * inLength - -outGrade * outLength;
        var part2Reflection = Transform.CreateReflection(
            Plane.CreateByNormalAndOrigin(XYZ.BasisX, XYZ.Zero));
        var part2Transform = Transform.CreateTranslation(
            new XYZ(part2Length, 0, part2Height));
        var part2Reflected = part1.Select(part2Reflection.OfPoint).ToList();
        var part2Translated = part2Reflected.Select(part2Transform.OfPoint).Reverse().ToList();
        return part2Translated;
    }

    private Transform GetSecondTransform(XYZ evc, TransformType secondTransformType) =>
        secondTransformType switch
        {
            TransformType.Rotation => Transform.CreateRotationAtPoint(
                XYZ.BasisY, Math.PI, evc),
            TransformType.Mirror => Transform.CreateReflection(Plane.CreateByNormalAndOrigin(
                XYZ.BasisX, evc)),
            _ => throw new ArgumentOutOfRangeException(nameof(secondTransformType), secondTransformType, null)
        };


    /// <summary>
    /// Grades within 1e-10 of zero count as zero; only grades of opposite sign choose Mirror.
    /// </summary>
    private TransformType GetSecondTransformType(double inGrade, double outGrade)
    {
        var grade = Math.Abs(inGrade) < 0.0000000001 ? 0 : inGrade;
        var gradeOut = Math.Abs(outGrade) < 0.0000000001 ? 0 : outGrade;
        var gradeSign = Math.Sign(grade);
        var gradeOutSign = Math.Sign(gradeOut);
        if (gradeSign == 0 || gradeOutSign == 0)
            return TransformType.Rotation;
        if (gradeSign == gradeOutSign)
            return TransformType.Rotation;
        return TransformType.Mirror;
    }

    /// <summary>
    /// Samples y = inGrade*x + a*x^2 at 101 points over [0, inLength], forcing the last x to
    /// inLength exactly. Example: grades 0.02 and -0.04 with lengths 40 and 60 give a = -3.6/8000 =
    /// -0.00045 and an end height of 0.8 - 0.72 = 0.08.
    /// </summary>
    private IList<XYZ> GetAssemetricInCurvePoints(double inGrade, double outGrade, double inLength, double outLength)
    {
        var points = new List<XYZ>();
        var a = outLength * (outGrade - inGrade) / (2*(Math.Pow(inLength, 2)+inLength*outLength));
        const int level = 100;
        var length = inLength / level;
        for (var j = 0; j < level + 1; j++)
        {
            var x = j == level 
                ? inLength
                : length * j;
            var y = inGrade * x + a* Math.Pow(x,2);
            points.Add(new XYZ(x,0,y));
        }
        return points;
    }
    
    private double? GetOutLength(XmlNode pointNode)
    {
        var l = _nodeValuesExtractor.GetDoubleAttributeByName(pointNode, "length_out");
        return l.HasValue
            ? _xmlCoordinateTransformer.ConvertValue(l.Value)
            : null;
    }


    private double? GetInLength(XmlNode pointNode)
    {
        var l = _nodeValuesExtractor.GetDoubleAttributeByName(pointNode, "length_in");
        return l.HasValue
            ? _xmlCoordinateTransformer.ConvertValue(l.Value)
            : null;
    }
    
    /// <summary>
    /// The single length is the total horizontal length, with half on each side of the vertex.
    /// </summary>
    private Curve CreateParabolicCurve(IList<Line> lines, int i, XmlNode pointNode)
    {
        var length = GetLength(pointNode);
        if (!length.HasValue)
            return null;
        var lengthValue = length.Value;
        var transform = CreateTransformForParabolic(lines[i-1], lengthValue*0.5, pointNode);
        var curve = CreateIniCurve(lines, i, lengthValue);
        if (curve == null)
            return null;
        SplitLines(lines, i, lengthValue);
        var resultCurve = curve.CreateTransformed(transform);
        return resultCurve;
    }

    private void SplitLines(IList<Line> lines, int i, double lengthValue)
    {
        var prevLine = lines[i-1];
        BoundLine(prevLine, lengthValue  * 0.5, BoundType.FromEnd);
        var nextLine = lines[i];
        BoundLine(nextLine, lengthValue * 0.5, BoundType.FromStart);
    }

    /// <summary>
    /// Cuts lengthValue of horizontal run off one end: steps lengthValue along X into the line with
    /// the matching rise, projects that point onto the line and rebinds there. Example: grade 0.05
    /// and length 10 with FromEnd move the end back 10 in X and 0.5 in Z.
    /// </summary>
    private void BoundLine(Line line, double lengthValue, BoundType boundType)
    {
        var grade = GetGrade(line);
        var xbasis = boundType.Equals(BoundType.FromStart) ? XYZ.BasisX : XYZ.BasisX.Negate();
        var zbasis = boundType.Equals(BoundType.FromStart) ? XYZ.BasisZ : XYZ.BasisZ.Negate();
        var point = boundType.Equals(BoundType.FromStart) ? line.GetEndPoint(0) : line.GetEndPoint(1);
        var projectedPoint = point + lengthValue * xbasis + grade *lengthValue * zbasis;
        var param = line.Project(projectedPoint).Parameter;
        if(boundType.Equals(BoundType.FromStart))
            line.MakeBound(param, line.GetEndParameter(1));
        else
            line.MakeBound(line.GetEndParameter(0), param);
    }


    /// <summary>
    /// Samples y = g1*x + (g2 - g1)/(2L)*x^2 over [0, L], whose slope runs from g1 to g2. Example:
    /// g1 = 0.02, g2 = -0.04 and L = 100 give a coefficient of -0.0003 and an end height of -1.
    /// Points within 0.01 are merged before fitting.
    /// </summary>
    private Curve CreateIniCurve(IList<Line> lines, int i, double length)
    {
        const int level = 100;
        var prevLine = lines[i - 1];
        var grade = GetGrade(prevLine);
        var point = new List<XYZ>();
        var nextLine = lines[i];
        var gradeOut = GetGrade(nextLine);
        var levelGrade = (gradeOut - grade) / 2 / length;
        
        var lvl = length / level;
        for (var j = 0; j < level + 1; j++)
        {
            var x = j == level 
                ? length
                : lvl * j;
            var y = grade*x + levelGrade*Math.Pow(x, 2);
            point.Add(new XYZ(x, 0, y));
        }
        var points = _rTreeXyzComparer.InitialiseAndDistinct(point, 0.01, false);
        try
        {
            return HermiteSpline.Create(points, false);
        }
        catch (Exception e)
        {
            return null;
        }
    }

    /// <summary>
    /// Rise over run: direction (100, 0, 2) gives 0.02. Only X and Z count, with the run taken
    /// along X.
    /// </summary>
    private double GetGrade(Line line)
    {
        var normalizedDirection = line.Direction.Normalize();
        var grade = normalizedDirection.Z / normalizedDirection.X;
        return grade;
    }

    /// <summary>
    /// Shifts the local origin to the point on the incoming line that lies length horizontally
    /// before the node's elevation coordinate; grade 0.02 and length 50 give 50 back in X and 1
    /// down in Z.
    /// </summary>
    private Transform CreateTransformForParabolic(Line line, double length, XmlNode pointNode)
    {
        var grade = GetGrade(line);
        var deltaZ = grade * length;
        var baseCoordinates = _xmlCoordinateTransformer.GetElevationCoord(pointNode);
        var translationVector = baseCoordinates - XYZ.BasisX * length - XYZ.BasisZ * deltaZ;
        var transform = Transform.CreateTranslation(translationVector);
        return transform;
    }

    private Curve CreateCircularFillet(IList<Line> lines, int i, XmlNode pointNode)
    {
        var lastCurve = lines[i - 1];
        var nextCurve = lines[i];
        var length = GetLength(pointNode);
        if (!length.HasValue)
            return null;
        var curve = CreateFillet(lastCurve, nextCurve, length.Value);
        return curve;
    }
    private VerticalCurveFillet GetFilletType(XmlNode pointNode) =>
        pointNode.Name switch
        {
            "min" => VerticalCurveFillet.Parabolic,
            "mon" => VerticalCurveFillet.Circular,
            "pik" => VerticalCurveFillet.Asymmetric,
            _ => VerticalCurveFillet.Undefined
        };
    
    /// <summary>
    /// Each insertion shifts later items, so the n-th fillet goes at i + n: lines L0, L1, L2 with
    /// fillets at 1 and 2 give L0, F1, L1, F2, L2. This needs the fillets in increasing i.
    /// </summary>
    private void InsertFilletsToResult(List<Curve> result, List<(int i, Curve curve)> fillets)
    {
        for (var n = 0; n < fillets.Count; n++)
        {
            var (i, curve) = fillets[n];
            result.Insert(i + n, curve);
        }
    }

    /// <summary>
    /// Radius = arc length / deflection angle and tangent distance = radius*tan(angle/2); an angle
    /// of 0.1 and an arc length of 50 give radius 500 and about 25.02. Parameter offsets are used
    /// as distances along each line.
    /// </summary>
    private Curve CreateFillet(Line prevCurve, Line nextCurve, double arcLength)
    {
        var angle = prevCurve.Direction.AngleTo(nextCurve.Direction);
        var radius = arcLength / angle;
        var tangentDistance = radius * Math.Tan(angle/2);
        
        var pointParameter = prevCurve.GetEndParameter(1) - tangentDistance;
        var pointA = prevCurve.Evaluate(pointParameter, false);

        var nextPointParameter = nextCurve.GetEndParameter(0) + tangentDistance;
        var pointB = nextCurve.Evaluate(nextPointParameter, false);

        var pointC = prevCurve.GetEndPoint(1);
        // Perpendicular to the incoming line in the XZ plane, flipped toward the outgoing
        // direction so the centre lies inside the bend.
        var normal = (XYZ.BasisY.CrossProduct(prevCurve.Direction)).Normalize();
        if (normal.DotProduct(nextCurve.Direction) < 0)
            normal = normal.Negate();
        var cent = pointA + normal * radius;
        // Point on the circle toward the vertex; it lies between the tangent points and picks
        // which arc Arc.Create builds.
        var midpoint = ((pointC - cent).Normalize()) * radius + cent;
            
        var arc = Arc.Create(pointA, pointB, midpoint);

        // Trimming comes last because the tangent points and the vertex were read from the
        // untrimmed lines.
        prevCurve.MakeBound(prevCurve.GetEndParameter(0), pointParameter);
        nextCurve.MakeBound(nextPointParameter, nextCurve.GetEndParameter(1));
        return arc;
    }

    private double? GetLength(XmlNode pointNode)
    {
        var l = _nodeValuesExtractor.GetDoubleAttributeByName(pointNode, "length");
        return l.HasValue
            ? _xmlCoordinateTransformer.ConvertValue(l.Value)
            : null;
    }
}
