/*
 * Base class for spiral factories: it turns a subclass's local spiral points into a Revit curve
 * placed between the start and end points of an XML spiral node. GetCivilCurve calls GetPoints,
 * which takes GetIniPoints from the subclass and mirrors the points across the X axis according to
 * the node's rotation and start attributes. It then rotates and moves them so the first-to-last
 * chord follows the node's start-to-end direction, and reverses their order when the start status
 * is End. The points are fitted with a Hermite spline and wrapped, together with the node and
 * SpiralType, in a SpiralCurve.
 */
using Autodesk.Revit.DB;
using Common;
using InsertCivilData.Common;
using InsertCivilData.Entities.MultiCurveNS;
using InsertCivilData.Entities.XmlCoordinateTransformerNS;
using InsertCivilData.Entities.XmlNodeValuesExtractorNS;
using InsertCivilData.IoC;
using InsertCivilData.TransitionCreationFactoryNS;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace InsertCivilData.Entities.SpiralManagerNS.SpiralFactoryNS;

internal class SpiralFactory
{
    protected XmlNode _node;

    protected IXmlNodeValuesExtractor _extractor;

    protected IXmlCoordinateTransformer _coordinateTransformer;
    protected double? _length;
    protected double? _radius;

    /// <summary>
    /// Resolves the extractor and coordinate transformer from the IoC container. The parameterless
    /// constructor does the same but leaves the node null.
    /// </summary>
    public SpiralFactory(XmlNode node)
    {
        _node = node;
        _extractor = IoCContainer.ResolveMain<IXmlNodeValuesExtractor>();
        _coordinateTransformer = IoCContainer.ResolveMain<IXmlCoordinateTransformer>();
    }

    public SpiralFactory()
    {
        _extractor = IoCContainer.ResolveMain<IXmlNodeValuesExtractor>();
        _coordinateTransformer = IoCContainer.ResolveMain<IXmlCoordinateTransformer>();
    }

    public virtual SpiralType SpiralType { get; }

    /// <summary>
    /// Returns null when the subclass gives no points, when the start or end point cannot be read,
    /// or when the spline cannot be built.
    /// </summary>
    public CivilCurve GetCivilCurve()
    {
        IList<XYZ> points = GetPoints();

        if (!points.Any())
        {
            return null;
        }

        Curve tranformedCurve = CreateCurveFromPoints(points);

        if (tranformedCurve is null)
        {
            return null;
        }

        return new SpiralCurve(tranformedCurve, _node, SpiralType);
    }

    private IList<XYZ> GetPoints()
    {
        IList<XYZ> iniPoints = GetIniPoints();

        if (!iniPoints.Any())
        {
            return new List<XYZ>();
        }

        IList<XYZ> forwardedPoints = ForwardDirection(iniPoints);

        // The two mirror steps combine. Rotation Cw with status Start mirrors once, and Cw with
        // End mirrors twice, restoring the original Y. Any other rotation mirrors once, except
        // with status Start, where no mirroring happens.
        IList<XYZ> orientedPoints = OrientPoints(forwardedPoints);

        IList<XYZ> transformPoints = TransformPoints(orientedPoints);

        return ReversePointsIfStartChanged(transformPoints);
    }

    /// <summary>
    /// Reversal comes after placement, so the start point still anchors the first local point and
    /// only the output order changes.
    /// </summary>
    private IList<XYZ> ReversePointsIfStartChanged(IList<XYZ> transformPoints)
    {
        if (!GetStartPointStatus().Equals(StartPointStatus.End))
        {
            return transformPoints.ToList();
        }

        return transformPoints.Reverse().ToList();
    }

    /// <summary>
    /// Any exception from HermiteSpline.Create is caught and gives null.
    /// </summary>
    private Curve CreateCurveFromPoints(IList<XYZ> transformedPoints)
    {
        try
        {
            return HermiteSpline.Create(transformedPoints, false);
        }
        catch (Exception e)
        {
            return null;
        }
    }

    private IList<XYZ> ForwardDirection(IList<XYZ> iniPoints)
    {
        if (!GetRotationType().Equals(RotationType.Clockwise))
        {
            return iniPoints.ToList();
        }

        return ForwardPointsCounterClockwise(iniPoints);
    }

    /// <summary>
    /// Mirrors across the X axis by negating Y, and sets Z to 0.
    /// </summary>
    private IList<XYZ> ForwardPointsCounterClockwise(IList<XYZ> points)
    {
        return points.Select(s => new XYZ(s.X, -s.Y, 0)).ToList();
    }

    private RotationType GetRotationType()
    {
        var rotation = _extractor.GetStringAttributeByName(_node, Constants.Rotation);

        // A missing or unknown rotation maps to Undefined, which leaves the points unmirrored in
        // ForwardDirection.
        if (string.IsNullOrEmpty(rotation))
        {
            return RotationType.Undefined;
        }

        switch (rotation)
        {
            case Constants.Cw:
            {
                return RotationType.Clockwise;
            }

            case Constants.Ccw:
            {
                return RotationType.CounterClockwise;
            }

            default:
            {
                return RotationType.Undefined;
            }
        }
    }

    private IList<XYZ> OrientPoints(IList<XYZ> forwardedPoints)
    {
        if (GetStartPointStatus().Equals(StartPointStatus.Start))
        {
            return forwardedPoints.ToList();
        }

        return ForwardPointsCounterClockwise(forwardedPoints);
    }

    private StartPointStatus GetStartPointStatus()
    {
        // RadiusB1 is checked first, so when both attributes equal Constants.State the status is
        // Start.
        if (_extractor.GetStringAttributeByName(_node, Constants.RadiusB1).Equals(Constants.State))
        {
            return StartPointStatus.Start;
        }

        if (_extractor.GetStringAttributeByName(_node, Constants.Radius).Equals(Constants.State))
        {
            return StartPointStatus.End;
        }

        return StartPointStatus.Undefined;
    }

    private IList<XYZ> TransformPoints(IList<XYZ> forwardedPoints)
    {
        var (startPoint, endPoint) = GetStartAndEndPoint();

        // A missing point empties the list, so GetCivilCurve returns null.
        if (startPoint is null || endPoint is null)
        {
            return new List<XYZ>();
        }

        var transform = GetTransform(startPoint, endPoint, forwardedPoints);

        return forwardedPoints.Select(transform.OfPoint).ToList();
    }

    private (XYZ startPoint, XYZ endPoint) GetStartAndEndPoint()
    {
        var start = GetStartPointStatus();

        var startPoint = GetPointByStatus(start);

        if (startPoint is null)
        {
            return default;
        }

        // The end point is read from the child node opposite to the start status.
        var end = GetEndPointStatus(start);

        var endPointSta = GetPointByStatus(end);

        return (start: startPoint, endPoint: endPointSta);
    }

    private XYZ GetPointByStatus(StartPointStatus startPointStatus)
    {
        var childName = startPointStatus.GetNodeName();

        // Takes the first direct child whose name matches the status's node name.
        var node = _node.Cast<XmlNode>().FirstOrDefault(x => x.Name.Equals(childName));

        return GetPointFromNode(node);
    }

    private XYZ GetPointFromNode(XmlNode node)
    {
        var xmlCoordinateTransformer = IoCContainer.ResolveMain<IXmlCoordinateTransformer>();
        var point = xmlCoordinateTransformer.GetPlaneCoord(node);

        return point;
    }

    private Transform GetTransform(
        XYZ startPoint,
        XYZ endPoint,
        IList<XYZ> forwardedPoints)
    {
        // The local points begin at the origin, so rotating about Z by the angle from the local
        // chord to the start-to-end direction, then translating by the start point, puts the first
        // point on startPoint. The right operand of the product is applied first. For example, a
        // chord along +X with a node direction along +Y gives an angle of π/2.
        var vectorDerection = (forwardedPoints.LastOrDefault() - forwardedPoints.FirstOrDefault()).Normalize();

        var vectorInOriginNormalize = (endPoint - startPoint).Normalize();

        var angleRotateAroundZ = vectorDerection.AngleOnPlaneTo(vectorInOriginNormalize, XYZ.BasisZ);

        var transformAngleAroundZ = Transform.CreateRotation(XYZ.BasisZ, angleRotateAroundZ);

        var translation = Transform.CreateTranslation(startPoint) * transformAngleAroundZ;

        return translation;
    }

    private StartPointStatus GetEndPointStatus(StartPointStatus startPointStatus)
    {
        return startPointStatus.GetOppositeNode();
    }

    public virtual IList<XYZ> GetIniPoints()
    {
        return new List<XYZ>();
    }

    /// <summary>
    /// Prefers the Radius attribute and falls back to RadiusB1, converting either through
    /// ConvertValue. Returns null when both are missing.
    /// </summary>
    protected double? GetRadius()
    {
        var paramBazis = _extractor.GetDoubleAttributeByName(_node, Constants.Radius);

        if (paramBazis != null)
        {
            return _coordinateTransformer.ConvertValue(paramBazis.Value);
        }

        var paramB1 = _extractor.GetDoubleAttributeByName(_node, Constants.RadiusB1);

        if (paramB1 is null)
        {
            return null;
        }

        return _coordinateTransformer.ConvertValue(paramB1.Value);
    }

    protected double? GetLength()
    {
        var paramBazis = _extractor.GetDoubleAttributeByName(_node, Constants.SpiralLengthIn);

        if (paramBazis is null)
        {
            return null;
        }

        return _coordinateTransformer.ConvertValue(paramBazis.Value);
    }
    /// <summary>
    /// End abscissa from LongLength; a null result tells the subclass to compute it.
    /// </summary>
    protected double? GetTotalX()
    {
        var paramBazis = _extractor.GetDoubleAttributeByName(_node, Constants.LongLength);

        if (paramBazis is null)
        {
            return null;
        }

        return _coordinateTransformer.ConvertValue(paramBazis.Value);
    }

    /// <summary>
    /// Recursive factorial for i ≥ 0, returned as a double; for example, 5 gives 120.
    /// </summary>
    protected double GetFactorial(int i)
    {
        if (i == 0)
        {
            return 1;
        }

        if (i == 1)
        {
            return 1;
        }

        return i * GetFactorial(i - 1);
    }
}
