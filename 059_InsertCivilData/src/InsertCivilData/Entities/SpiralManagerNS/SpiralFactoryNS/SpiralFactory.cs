/*
 * Builds a Revit spline curve for one spiral XML node by running a fixed chain of point steps.
 * Derived factories supply local points through GetIniPoints, usually with the shared radius,
 * length, total-X and factorial helpers. The base class mirrors those points for rotation and
 * start side, then rotates and moves them onto the node's start and end coordinates. It reverses
 * them when the spiral is marked from its end and fits a HermiteSpline through the result. The
 * node, extractor and transformer fields are shared by every step, and GetCurve is the only entry.
 */
using Autodesk.Revit.DB;
using InsertCivilData.Common;
using InsertCivilData.Entities.XmlCoordinateTransformerNS;
using InsertCivilData.Entities.XmlNodeValuesExtractorNS;
using InsertCivilData.IoC;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace InsertCivilData.Entities.SpiralManagerNS.SpiralFactoryNS
{
    internal class SpiralFactory
    {
        #region Parameters

        /// <summary>
        /// Not assigned in this class; every attribute and child lookup below reads them, so they
        /// must be set before GetCurve runs.
        /// </summary>
        protected XmlNode _node;
        protected IXmlNodeValuesExtractor _extractor;
        protected IXmlCoordinateTransformer _coordinateTransformer;

        #endregion

        #region Main methods
        public SpiralFactory()
        {

        }

        /// <summary>
        /// Returns null when the points cannot form a spline, so callers must handle a null curve.
        /// </summary>
        public Curve GetCurve()
        {
            var iniPoints = GetPoints();
            var curve = CreateCurveFromPoints(iniPoints);

            return curve;
        }
        #endregion

        #region Points' work

        /// <summary>
        /// Order matters: mirroring is done in local coordinates before placement, and reversal
        /// only after placement, so the chord used for rotation is measured on the unreversed local
        /// points.
        /// </summary>
        private IList<XYZ> GetPoints()
        {
            var iniPoints = GetIniPoints();
            var forwardedPoints = ForwardDirection(iniPoints);
            var orientedPoints = OrientPoints(forwardedPoints);
            var transformedPoints = TransformPoints(orientedPoints);
            var orientedTransformedPoints = ReversePointsIfStartChanged(transformedPoints);
            
            return orientedTransformedPoints;
        }

        private IList<XYZ> ReversePointsIfStartChanged(IList<XYZ> transformPoints)
        {
            var startPointStatus = GetStartPointStatus();  
            var isValueNotEnd = !startPointStatus.Equals(StartPointStatus.End);
            // Reversing a placed list keeps the geometry but flips the curve's direction, so it
            // runs from the node's end point back to its start.
            var points = isValueNotEnd ? transformPoints.ToList() : transformPoints.Reverse().ToList();

            return points;
        }

        private Curve CreateCurveFromPoints(IList<XYZ> transformedPoints)
        {
            // Any exception from spline creation, for example on the empty list TransformPoints
            // returns when coordinates are missing, is turned into a null curve.
            try
            {
                return HermiteSpline.Create(transformedPoints, false);
            }
            catch(Exception)
            {
                return null;
            }
        }

        private IList<XYZ> ForwardDirection(IList<XYZ> iniPoints)
        {
            var rotatinType = GetRotationType();
            var isValueNotClockwise = !rotatinType.Equals(RotationType.Clockwise);
            // Only a Clockwise value mirrors the points; CounterClockwise and Undefined keep them
            // as given.
            var points = isValueNotClockwise ? iniPoints.ToList() : ForwardPointsCounterClockwise(iniPoints);

            return points;
        }

        private IList<XYZ> ForwardPointsCounterClockwise(IList<XYZ> points)
        {
            // Mirrors across the X axis and also forces Z to 0, so the spiral is always built
            // flat.
            var newPoints = points.Select(s => new XYZ(s.X, -s.Y, 0))
                .ToList();

            return newPoints;
        }

        private RotationType GetRotationType()
        {
            var rotationTypeStr = _extractor.GetStringAttributeByName(_node, Constants.RotationAttribute);
            var isValueNullOrEmpty = string.IsNullOrEmpty(rotationTypeStr);
            var type = isValueNullOrEmpty ? RotationType.Undefined :
                rotationTypeStr switch
                {
                    Constants.ClockRotationAttributeName => RotationType.Clockwise,
                    Constants.CounterClockRotationAttributeName => RotationType.CounterClockwise,
                    _ => RotationType.Undefined
                };

            return type;
        }

        private IList<XYZ> OrientPoints(IList<XYZ> forwardedPoints)
        {
            var startPointStatus = GetStartPointStatus();
            // Any status other than Start, including Undefined, mirrors the points a second time;
            // a clockwise spiral marked by its end is therefore mirrored twice and ends up
            // unmirrored.
            var points = startPointStatus.Equals(StartPointStatus.Start)
                ? forwardedPoints.ToList()
                : ForwardPointsCounterClockwise(forwardedPoints);

            return points;
        }

        private StartPointStatus GetStartPointStatus()
        {
            // The begin attribute is checked first, so a node marking both begin and end counts as
            // Start.
            var startPointStatusStr = _extractor.GetStringAttributeByName(_node, Constants.RadiusBeginAttributeName);
            var isValueStart = startPointStatusStr
                .Equals(Constants.AttributeCorrectValue);
            if (isValueStart)
            {
                return StartPointStatus.Start;
            }

            var endPointStatusStr = _extractor.GetStringAttributeByName(_node, Constants.RadiusEndAttributeName);
            var isValueEnd = endPointStatusStr
                .Equals(Constants.AttributeCorrectValue);
            if (isValueEnd)
            {
                return StartPointStatus.End;
            }

            return StartPointStatus.Undefined;
        }

        private IList<XYZ> TransformPoints(IList<XYZ> forwardedPoints)
        {
            var (startPoint, endPoint) = GetStartAndEndPoint();
            // Missing coordinates or no local points give an empty list rather than an exception
            // here; spline creation later turns that into a null curve.
            var isNullValue = startPoint == null || endPoint == null || forwardedPoints.Count == 0;
            if (isNullValue)
            {
                return new List<XYZ>();
            }

            var transformation = GetTransform(startPoint, endPoint, forwardedPoints);
            var transformPoints = forwardedPoints
                .Select(transformation.OfPoint)
                .ToList();

            return transformPoints;
        }

        private (XYZ, XYZ) GetStartAndEndPoint()
        {
            var startPointStatus = GetStartPointStatus();
            var startPoint = GetPointByStatus(startPointStatus);
            var isNullValue = startPoint == null;
            if (isNullValue)
            {
                // With no start point the default tuple carries two nulls, which TransformPoints
                // treats as missing data.
                return default;
            }

            var endPointStatus = GetEndPointStatus(startPointStatus);
            var endPoint = GetPointByStatus(endPointStatus);
            return (startPoint, endPoint);
        }

        private XYZ GetPointByStatus(StartPointStatus startPointStatus)
        {
            var childName = startPointStatus.GetNodeName();
            // Only direct children are searched and the first whose name matches wins; no match
            // passes null to the coordinate reader.
            var node = _node.Cast<XmlNode>()
                .FirstOrDefault(x => x.Name.Equals(childName));
            var point = GetPointFromNode(node);

            return point;
        }

        private XYZ GetPointFromNode(XmlNode node)
        {
            // Resolves a transformer from the container on each call instead of using the
            // protected field.
            var extractor = IoCContainer.ResolveMain<IXmlCoordinateTransformer>();
            var xyz = extractor.GetPlaneCoord(node);

            return xyz;
        }

        /// <summary>
        /// Rotates the local chord from first to last point onto the direction from start to end,
        /// then moves the origin to startPoint. Example: chord along +X, start to end along +Y
        /// gives angle π/2, so local (1,0,0) becomes (0,1,0) and then (0,1,0) plus startPoint.
        /// </summary>
        private Transform GetTransform(XYZ startPoint, XYZ endPoint, IList<XYZ> forwardedPoints)
        {
            var vectorFromOrigin = (forwardedPoints.LastOrDefault() - forwardedPoints.FirstOrDefault()).Normalize();
            var vectorNextPoint = (endPoint - startPoint).Normalize();

            var angle = vectorFromOrigin.AngleOnPlaneTo(vectorNextPoint, XYZ.BasisZ);
            var transformRotation = Transform.CreateRotation(XYZ.BasisZ, angle);
            var transformTranslation = Transform.CreateTranslation(startPoint);
            // Translation times rotation applies the rotation first, so points turn about the
            // local origin before being moved.
            var transformMove = transformTranslation * transformRotation;

            return transformMove;
        }

        private StartPointStatus GetEndPointStatus(StartPointStatus startPointStatus)
        {
            var endPointStatus = startPointStatus.GetOppositeNode();

            return endPointStatus;
        }

        #endregion

        #region Virtual methods

        /// <summary>
        /// Overridden by concrete factories; the base returns no points, which leads to a null
        /// curve.
        /// </summary>
        protected virtual IList<XYZ> GetIniPoints()
        {
            IList<XYZ> points = new List<XYZ>();

            return points;
        }

        #endregion

        #region Base methods

        protected double? GetRadius()
        {
            // The end attribute is tried before the begin attribute, so a node carrying both uses
            // the end value.
            var radius = _extractor.GetDoubleAttributeByName(_node, Constants.RadiusEndAttributeName);
            if (radius.HasValue)
            {
                return _coordinateTransformer.ConvertValue(radius.Value);
            }

            var radiusBegin = _extractor.GetDoubleAttributeByName(_node, Constants.RadiusBeginAttributeName);
            if (!radiusBegin.HasValue)
            {
                return null;
            }

            return _coordinateTransformer.ConvertValue(radiusBegin.Value);
        }

        protected double? GetLength()
        {
            var length = _extractor.GetDoubleAttributeByName(_node, Constants.LengthAttributeName);
            if (!length.HasValue)
            {
                return null;
            }

            return _coordinateTransformer.ConvertValue(length.Value);
        }

        protected double? GetTotalX()
        {
            var totalX = _extractor.GetDoubleAttributeByName(_node, Constants.TotalXAttributeName);
            if (!totalX.HasValue)
            {
                return totalX;
            }

            return _coordinateTransformer.ConvertValue(totalX.Value);
        }

        /// <summary>
        /// Recursive, with 0 and 1 both giving 1; GetFactorial(4) = 4·3·2·1 = 24, returned as
        /// double so larger results do not wrap as integers would.
        /// </summary>
        protected double GetFactorial(int i)
        {
            var number = i == 0
                ? 1
                : i == 1
                    ? 1
                    : i * GetFactorial(i - 1);

            return number;
        }

        #endregion
    }
}
