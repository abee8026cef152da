/*
 * Builds a vertical profile from straight grade lines by inserting a parabolic, circular or
 * asymmetric curve at each interior vertex whose XML node names one. CreateFillets walks the
 * interior point nodes and picks a builder for each node name. Each builder trims the two
 * neighbouring Lines in place to the curve's tangent points and returns the curve, which is then
 * spliced between those tangents. Parabolic shapes are sampled in a local XZ frame that starts at
 * the origin, fitted with a Hermite spline, and shifted so the origin lands on the incoming
 * tangent before the vertex. A missing length attribute or a failed spline makes a builder return
 * null, and that vertex then gets no curve.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace InsertCivilData.Entities.LineFilletMasterNS;

internal class LineFilletMaster : ILineFilletMaster
{
    /// <summary>
    /// The transformer reads vertex elevations and converts lengths read from nodes, the extractor
    /// reads attributes, and the comparer merges near-duplicate sample points before spline
    /// fitting.
    /// </summary>
    private readonly Entities.XmlCoordinateTransformerNS.IXmlCoordinateTransformer _xmlCoordinateTransformer;
    private readonly Entities.XmlNodeValuesExtractorNS.IXmlNodeValuesExtractor _nodeValuesExtractor;
    private readonly Entities.RTreeXYZComparerNS.IRTreeXYZComparer _rTreeXyzComparer;
    
    public LineFilletMaster(Entities.XmlCoordinateTransformerNS.IXmlCoordinateTransformer xmlCoordinateTransformer,
                            Entities.XmlNodeValuesExtractorNS.IXmlNodeValuesExtractor nodeValuesExtractor,
                            Entities.RTreeXYZComparerNS.IRTreeXYZComparer rTreeXyzComparer)
    {
        _xmlCoordinateTransformer = xmlCoordinateTransformer;
        _nodeValuesExtractor = nodeValuesExtractor;
        _rTreeXyzComparer = rTreeXyzComparer;
    }

    /// <summary>
    /// Only nodes 1 to Count-2 have a tangent on each side. Node i uses lines[i-1] as incoming and
    /// lines[i] as outgoing, so lines needs at least pointNodes.Count - 1 entries. With fewer than
    /// three nodes the loop does not run and the lines come back only wrapped.
    /// </summary>
    public IList<Entities.MultiCurveNS.CivilCurve> CreateFillets(IList<Line> lines, List<System.Xml.XmlNode> pointNodes)
    {
        var result = lines.Select(s => new Entities.MultiCurveNS.CivilLine(s))
                          .Cast<Entities.MultiCurveNS.CivilCurve>().ToList();
        var civilFillets = new List<(int, Entities.MultiCurveNS.CivilCurve)>();
        for (int i = 1; i < pointNodes.Count - 1; i++)
        {
            var node = pointNodes[i];
            var filletType = GetFilletType(node);
            if (filletType.Equals(InsertCivilData.Common.VerticalCurveFillet.Undefined)) continue;
            var civilFillet = GetFillet(filletType, lines, i, node);
            if(civilFillet != null) civilFillets.Add(new ValueTuple<int, Entities.MultiCurveNS.CivilCurve>(i, civilFillet));
        }
        // Fillets are collected with their node index and inserted afterwards, so the insert
        // positions are worked out from the original line positions.
        InsertFilletsToResult(result, civilFillets);

        return result;
    }

    /// <summary>
    /// Works on clones, so the caller's lines are not trimmed. The curve is placed using the
    /// intersection of the two original lines as the vertex.
    /// </summary>
    public Curve CreateAstelsatracParabola(Line inLineIni, Line outLineIni, double inLength, double outLength)
    {
        var inLine = inLineIni.Clone() as Line;
        var outLine = outLineIni.Clone() as Line;
        var inGrade = GetGrade(inLine);
        var outGrade = GetGrade(outLine);
        var parabola = CreateAstelsatracCurve(inGrade, outGrade, inLength, outLength);
        if (parabola is null) return null;
        BoundLine(inLine, inLength, InsertCivilData.Common.BoundType.FromEnd);
        BoundLine(outLine, outLength, InsertCivilData.Common.BoundType.FromStart);
        var elevationPoint = GetIntersectionPoint(inLineIni, outLineIni);//as in API we should calculate origin point for transform from desircible origin point 
        var transform = CreateTransformForParabolic(inLine, inLength, elevationPoint);
        return parabola.CreateTransformed(transform);
    }

    private XYZ GetIntersectionPoint(Line inLineIni, Line outLineIni)
    {
        return global::ShapeByTopography.Entitites.CurveIntersectorNS.CurveIntersector.IntersectEnv(inLineIni, outLineIni).FirstOrDefault();
    }

    private Entities.MultiCurveNS.CivilCurve GetFillet(InsertCivilData.Common.VerticalCurveFillet filletType, 
        IList<Line> lines,
        int i, 
        System.Xml.XmlNode pointNode)
    {
        switch (filletType)
        {
            case InsertCivilData.Common.VerticalCurveFillet.Circular:
                return CreateCircularFillet(lines, i, pointNode);
            case InsertCivilData.Common.VerticalCurveFillet.Parabolic:
                return CreateParabolicCurve(lines, i, pointNode);
                
            case InsertCivilData.Common.VerticalCurveFillet.Asymmetric:
                return CreateAstelsatracParabola(lines, i, pointNode);
                
            default:
                return null;
        }
    }

    /// <summary>
    /// Unlike the public overload, it trims the given lines in place and takes the vertex from the
    /// node's elevation coordinate. The null checks run before any trimming, so a failure leaves
    /// the tangents untouched.
    /// </summary>
    private Entities.MultiCurveNS.CivilCurve CreateAstelsatracParabola(IList<Line> lines, int i, System.Xml.XmlNode pointNode)
    {
        Line inLine = lines[i - 1];
        Line outLine = lines[i];
        var inGrade = GetGrade(inLine);
        var outGrade = GetGrade(outLine);
        var inLength = GetInLength(pointNode);
        if (!inLength.HasValue) return null;
        var outLength = GetOutLength(pointNode);
        if (!outLength.HasValue) return null;
        
        var parabola = CreateAstelsatracCurve(inGrade, outGrade, inLength.Value, outLength.Value);
        if (parabola is null) return null;
        BoundLine(inLine, inLength.Value, InsertCivilData.Common.BoundType.FromEnd);
        BoundLine(outLine, outLength.Value, InsertCivilData.Common.BoundType.FromStart);
        var evc = _xmlCoordinateTransformer.GetElevationCoord(pointNode);
        var transform = CreateTransformForParabolic(inLine, inLength.Value, evc);
        return new Entities.MultiCurveNS.VerticalCurve(parabola.CreateTransformed(transform), 
            _xmlCoordinateTransformer.GetElevationCoord(pointNode));
    }

    /// <summary>
    /// The two halves meet at x = inLength, the vertex station in the local frame. Both lists
    /// contain that joint point, and the 1E-10 distinct pass is there to collapse it before
    /// fitting.
    /// </summary>
    private Curve CreateAstelsatracCurve(double inGrade, double outGrade, double inLength, double outLength)
    {
        var inCurvePoints = GetAssemetricInCurvePoints(inGrade, outGrade, inLength, outLength); //Create in curve points
        var outCurvePoints = GetAstelsatracOutCurvePoints(inGrade, outGrade, inLength, outLength); // Create out curve points
        var resultPointsXyz = _rTreeXyzComparer.InitialiseAndDistinct(inCurvePoints.Concat(outCurvePoints).ToList(), 1E-10, false); // Distinct it
        try
        {
            return HermiteSpline.Create(resultPointsXyz, false); // Create Hermite Spline from distinct points
        }
        catch // on error return null
        {
            return null;
        }
    }

    /// <summary>
    /// Runs the incoming-half formula backwards from the far end with swapped, negated grades,
    /// mirrors X, then shifts by xl = inLength + outLength and yl = inGrade*inLength +
    /// outGrade*outLength, the end's rise from the start. Example: grades 0.02 and -0.04 with
    /// lengths 100 and 50 give yl = 0, and local point (50, 1) lands at (100, 1) with slope 0,
    /// matching the incoming half's joint.
    /// </summary>
    private IList<XYZ> GetAstelsatracOutCurvePoints(double inGrade, double outGrade, double inLength, double outLength)
    {
        var inCurvePoints = GetAssemetricInCurvePoints(-outGrade, -inGrade, outLength, inLength);
        var xl = inLength + outLength;
        var yl = inGrade * inLength - -outGrade * outLength;
        var firstTransform = Transform.CreateReflection(Plane.CreateByNormalAndOrigin(XYZ.BasisX, XYZ.Zero));
        var secondTransform = Transform.CreateTranslation(new XYZ(xl, 0, yl));
        // Reverse puts the points in increasing X, the same order as the incoming half.
        return inCurvePoints.Select(firstTransform.OfPoint)
                            .Select(secondTransform.OfPoint)
                            .Reverse()
                            .ToList();
    }
    
    /// <summary>
    /// Rotation turns a point half a turn about Y through evc, negating both its X and Z offsets
    /// from evc. Mirror negates only the X offset. Other enum values throw.
    /// </summary>
    private Transform GetSecondTransform(XYZ evc, InsertCivilData.Common.TransformType secondTransformType)
    {
        switch (secondTransformType)
        {
            case InsertCivilData.Common.TransformType.Rotation:
                return Transform.CreateRotationAtPoint(XYZ.BasisY, Math.PI, evc);
                
            case InsertCivilData.Common.TransformType.Mirror:
                return Transform.CreateReflection(Plane.CreateByNormalAndOrigin(XYZ.BasisX, evc));
                
            default:
                throw new ArgumentOutOfRangeException(nameof(secondTransformType), secondTransformType, null);
        }
    }

    /// <summary>
    /// Grades within 1e-10 of zero count as flat. A flat grade or two grades of the same sign give
    /// Rotation, and opposite signs give Mirror. For example, 0.02 with -0.03 gives Mirror, and
    /// 0.02 with 0.05 gives Rotation.
    /// </summary>
    private InsertCivilData.Common.TransformType GetSecondTransformType(double inGrade, double outGrade)
    {
        var cleanInGrade = Math.Abs(inGrade) < 1e-10 ? 0 : inGrade;
        var cleanOutGrade = Math.Abs(outGrade) < 1e-10 ? 0 : outGrade;
        var inGradeSign = Math.Sign(cleanInGrade);
        var outGradeSign = Math.Sign(cleanOutGrade);
        if (inGradeSign == 0 || outGradeSign == 0) return InsertCivilData.Common.TransformType.Rotation;
        if (inGradeSign == outGradeSign) return InsertCivilData.Common.TransformType.Rotation;
        return InsertCivilData.Common.TransformType.Mirror;
    }

    private IList<XYZ> GetAssemetricInCurvePoints(double inGrade, double outGrade, double inLength, double outLength)
    {
        var resultPoints = new List<XYZ>();
        // This choice of a makes the slope at the joint, inGrade + 2*a*inLength, equal the chord
        // grade (inGrade*inLength + outGrade*outLength)/(inLength + outLength). For grades 0.02
        // and -0.04 with lengths 100 and 50, a = -0.0001, so x = 100 gives z = 2 - 1 = 1 with
        // slope 0.
        var a = outLength*(outGrade-inGrade) / (2 * (Math.Pow(inLength, 2) + inLength*outLength));
        int pointCount = 100;
        var pointStep = inLength / pointCount;
        for (int i = 0; i < pointCount+1; i++)
        {
            // The last sample is set to inLength exactly, so accumulated floating-point steps
            // cannot leave the end short of the joint.
            var x = i == pointCount ? inLength : pointStep * i;
            var z = inGrade * x + a * (Math.Pow(x, 2));
            resultPoints.Add(new XYZ(x, 0, z));
        }

        return resultPoints;
    }

    /// <summary>
    /// Null when the attribute is absent; otherwise the raw value goes through ConvertValue, as in
    /// GetInLength and GetLength.
    /// </summary>
    private double? GetOutLength(System.Xml.XmlNode pointNode)
    {
        var length = _nodeValuesExtractor.GetDoubleAttributeByName(pointNode, InsertCivilData.Common.NodeAttribute.OutLength);
        if (!length.HasValue) return null;
        return _xmlCoordinateTransformer.ConvertValue(length.Value);
    }

    private double? GetInLength(System.Xml.XmlNode pointNode)
    {
        var length = _nodeValuesExtractor.GetDoubleAttributeByName(pointNode, InsertCivilData.Common.NodeAttribute.InLength);
        if (!length.HasValue) return null;
        return _xmlCoordinateTransformer.ConvertValue(length.Value);
    }

    /// <summary>
    /// Half the length lies on each side of the vertex. The local origin is therefore placed
    /// length/2 before the node's elevation coordinate, and each tangent is trimmed by length/2,
    /// but only after the curve is known to exist.
    /// </summary>
    private Entities.MultiCurveNS.CivilCurve CreateParabolicCurve(IList<Line> lines, int i, System.Xml.XmlNode pointNode)
    {
        var lengthValue = GetLength(pointNode);
        if (!lengthValue.HasValue) return null;
        var length = lengthValue.Value;
        var evc = _xmlCoordinateTransformer.GetElevationCoord(pointNode);
        var transform = CreateTransformForParabolic(lines[i-1], length * 0.5, evc);
        
        var parabolaCurve = CreateIniCurve(lines, i, length);
        if (parabolaCurve is null) return null;
        SplitLines(lines, i, length);
        
        return new Entities.MultiCurveNS.VerticalCurve(parabolaCurve.CreateTransformed(transform), _xmlCoordinateTransformer.GetElevationCoord(pointNode));
    }

    private void SplitLines(IList<Line> lines, int i, double lengthValue)
    {
        var prevLine = lines[i-1];
        BoundLine(prevLine, lengthValue * 0.5, InsertCivilData.Common.BoundType.FromEnd);
        var nextLine = lines[i];
        BoundLine(nextLine, lengthValue * 0.5, InsertCivilData.Common.BoundType.FromStart);
    }

    /// <summary>
    /// Locates the point lengthValue away along world X, following the line's grade, from the
    /// chosen end, and keeps the part beyond it. This assumes the line runs toward +X in the XZ
    /// plane. Example: (0,0,0)-(100,0,2) trimmed by 30 FromEnd targets (70,0,1.4) and keeps the
    /// start up to that point.
    /// </summary>
    private void BoundLine(Line line, double lengthValue, InsertCivilData.Common.BoundType boundType)
    {
        var grade = GetGrade(line);
        var x = boundType.Equals(InsertCivilData.Common.BoundType.FromStart) ? XYZ.BasisX : XYZ.BasisX.Negate();
        var z = boundType.Equals(InsertCivilData.Common.BoundType.FromStart) ? XYZ.BasisZ : XYZ.BasisZ.Negate();
        var startPoint = boundType.Equals(InsertCivilData.Common.BoundType.FromStart) ? line.GetEndPoint(0) : line.GetEndPoint(1);
        var neededPoint = startPoint + lengthValue * x + grade * lengthValue * z;
        var boundValue = line.Project(neededPoint).Parameter;
        if (boundType.Equals(InsertCivilData.Common.BoundType.FromStart))
            line.MakeBound(boundValue, line.GetEndParameter(1));
        else
            line.MakeBound(line.GetEndParameter(0), boundValue);
    }

    /// <summary>
    /// The sampled z = g1*x + (g2-g1)/(2*length)*x² has slope g1 at x = 0 and g2 at x = length, so
    /// it meets both tangents smoothly. Near-duplicates are merged at 0.01 here, far coarser than
    /// the asymmetric path. A spline failure gives null.
    /// </summary>
    private Curve CreateIniCurve(IList<Line> lines, int i, double length)
    {
        var prevLine = lines[i-1];
        var prevLineGrade = GetGrade(prevLine);
        var nextLine = lines[i];
        var resultPointXyZs = new List<XYZ>();
        var nextLineGrade = GetGrade(nextLine);
        var iniCurve = default(Curve);
        int pointCount = 100;
        var step = length / pointCount;
        for (int i1 = 0; i1 < pointCount+1; i1++)
        {
            var x = i1 == pointCount ? length : step * i1;
            var z = prevLineGrade * x + (nextLineGrade - prevLineGrade) / (2*length)*Math.Pow(x, 2);
            resultPointXyZs.Add(new XYZ(x, 0, z));
        }

        var distinctedPoints = _rTreeXyzComparer.InitialiseAndDistinct(resultPointXyZs, 0.01, false);
        try
        {
            iniCurve = HermiteSpline.Create(distinctedPoints, false);
        }
        catch
        {
            return null;
        }

        return iniCurve;
    }

    /// <summary>
    /// Rise over run in the XZ plane, with Y ignored. A vertical line has zero X, and double
    /// division then yields infinity or NaN rather than throwing.
    /// </summary>
    private double GetGrade(Line line)
    {
        var direction = line.Direction.Normalize();
        return direction.Z / direction.X;
    }

    /// <summary>
    /// Shifts the local origin to the point length back from elevationCoord along the grade.
    /// Example: elevationCoord (500,0,10), length 50 and grade 0.02 give (450,0,9).
    /// </summary>
    private Transform CreateTransformForParabolic(Line line, double length, XYZ elevationCoord)
    {
        var grade = GetGrade(line) * length;
        return Transform.CreateTranslation(elevationCoord - XYZ.BasisX * length - XYZ.BasisZ * grade);
    }

    /// <summary>
    /// The node's Length attribute is taken as the arc length between lines[i-1] and lines[i].
    /// </summary>
    private Entities.MultiCurveNS.CivilCurve CreateCircularFillet(IList<Line> lines, int i, System.Xml.XmlNode pointNode)
    {
        Line line1 = lines[i-1];
        Line line2 = lines[i];
        var arcLength = GetLength(pointNode);
        if (!arcLength.HasValue) return null;
        return CreateFillet(line1, line2, arcLength.Value);
    }

    /// <summary>
    /// Compares the node's element name with nameof of the RalteFen._Infra members. Any other name
    /// gives Undefined, which CreateFillets skips.
    /// </summary>
    private InsertCivilData.Common.VerticalCurveFillet GetFilletType(System.Xml.XmlNode pointNode)
    {
        switch (pointNode.Name)
        {
            case nameof(RalteFen._Infra._VerticalCurve):
                return InsertCivilData.Common.VerticalCurveFillet.Parabolic;
                
            case nameof(RalteFen._Infra._ArcVerticalCurve):
                return InsertCivilData.Common.VerticalCurveFillet.Circular;
                
            case nameof(RalteFen._Infra._VerticalAsymmetricCurve):
                return InsertCivilData.Common.VerticalCurveFillet.Asymmetric;
                
            default:
                return InsertCivilData.Common.VerticalCurveFillet.Undefined;
        }
    }

    private void InsertFilletsToResult(IList<Entities.MultiCurveNS.CivilCurve> result, IList<(int, Entities.MultiCurveNS.CivilCurve)> fillets)
    {
        for (int i = 0; i < fillets.Count; i++)
        {
            var fillet = fillets[i];
            // Each earlier insertion shifts later positions by one, so the k-th fillet goes at its
            // node index plus k. With L0, L1, L2 and fillets at nodes 1 and 2, F1 goes at 1 and F2
            // at 3, giving L0, F1, L1, F2, L2. This relies on the ascending node order that
            // CreateFillets produces.
            result.Insert(fillet.Item1+i, fillet.Item2);
        }
    }

    private Entities.MultiCurveNS.CivilCurve CreateFillet(Line prevCurve, Line nextCurve, double arcLength)
    {
        // The radius is arc length over the turning angle, and the tangent length is
        // R*tan(angle/2). An angle of 0.1 rad with length 20 gives R = 200 and a tangent length of
        // about 10.01. Collinear tangents give angle 0 and an infinite radius.
        var angle = prevCurve.Direction.AngleTo(nextCurve.Direction);
        var radius = arcLength / angle;
        var tangentLength = radius * Math.Tan(angle / 2);
        // Steps the tangent length back from prevCurve's end parameter and forward from
        // nextCurve's start, using parameters as distances and prevCurve's end as the vertex.
        var width = prevCurve.GetEndParameter(1) - tangentLength;
        var start = prevCurve.Evaluate(width, false);
        var width1 = nextCurve.GetEndParameter(0) + tangentLength;
        var end = nextCurve.Evaluate(width1, false);
        var intersectionVertex = prevCurve.GetEndPoint(1);
        // Normals in the XZ plane through both tangent points meet at the centre. The arc midpoint
        // lies one radius from the centre toward the vertex, which gives Arc.Create its third
        // point.
        var xyz = XYZ.BasisY.CrossProduct(prevCurve.Direction).Normalize();
        var xyz1 = XYZ.BasisY.CrossProduct(nextCurve.Direction).Normalize();
        var envLine = EnvTopo.GeometryEntities.EnvLine.CreateUnbound(new EnvTopo.GeometryEntities.ResultingSurfaceIoC.Utils.EnvPoint(start), 
            new EnvTopo.GeometryEntities.ResultingSurfaceIoC.Utils.EnvPoint(xyz));
        var envLine1 = EnvTopo.GeometryEntities.EnvLine.CreateUnbound(new EnvTopo.GeometryEntities.ResultingSurfaceIoC.Utils.EnvPoint(end), 
            new EnvTopo.GeometryEntities.ResultingSurfaceIoC.Utils.EnvPoint(xyz1));
        var xyz2 = envLine.Intersect(envLine1).ToXYZ();
        var point = (intersectionVertex - xyz2).Normalize() * radius + xyz2;
        var arc = Arc.Create(start, end, point);
        // Trimming waits until the arc is built, because start and end were evaluated on the
        // untrimmed parameters.
        prevCurve.MakeBound(prevCurve.GetEndParameter(0), width);
        nextCurve.MakeBound(width1, nextCurve.GetEndParameter(1));
        return new Entities.MultiCurveNS.CivilArc(start, end, arc.Center, point);
    }

    private double? GetLength(System.Xml.XmlNode pointNode)
    {
        var length = _nodeValuesExtractor.GetDoubleAttributeByName(pointNode, InsertCivilData.Common.NodeAttribute.Length);
        if (!length.HasValue) return null;
        return _xmlCoordinateTransformer.ConvertValue(length.Value);
    }
}
