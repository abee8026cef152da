/*
 * Base for spiral factories: a subclass supplies radius, length and local points from
 * GetIniPoints, and this class turns them into a placed SpiralCurve. GetPoints mirrors the points
 * across the X axis for clockwise rotation, and mirrors again unless the radius attribute marks
 * the start. It then rotates and translates them onto the node's start and end points, and
 * reverses their order when the radius marks the end. A Hermite spline through the result is
 * wrapped in a SpiralCurve. An empty point list or a failed spline makes GetCivilCurve return
 * null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using InsertCivilData.Common;
using InsertCivilData.Entities.MultiCurveNS;
using InsertCivilData.Entities.XmlCoordinateTransformerNS;
using InsertCivilData.Entities.XmlNodeValuesExtractorNS;
using InsertCivilData.IoC;
using InsertCivilData.TransitionCreationFactoryNS;
using System.Xml;

namespace InsertCivilData.Entities.SpiralManagerNS.SpiralFactoryNS
{
    internal class SpiralFactory
    {
        /// <summary>
        /// Null when the parameterless constructor is used.
        /// </summary>
        protected XmlNode _node;
        protected IXmlNodeValuesExtractor _extractor;
        protected IXmlCoordinateTransformer _coordinateTransformer;
        /// <summary>
        /// Converted through the coordinate transformer; nullable because the node may lack the
        /// attribute.
        /// </summary>
        protected double? _radius;
        protected double? _length;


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


        public CivilCurve GetCivilCurve()
        {
            // Points are already in their final position and order here.
            var transformedPoints = GetPoints();
            if (!transformedPoints.Any()) return null;
            var curve = CreateCurveFromPoints(transformedPoints);
            if (curve == null) return null;
            var spiral = new SpiralCurve(curve, _node, SpiralType);
            return spiral;
        }


        private IList<XYZ> GetPoints()
        {
            var iniPoints = GetIniPoints();
            if (!iniPoints.Any()) return new List<XYZ>();
            var forwardedPoints = ForwardDirection(iniPoints);
            var orientedPoints = OrientPoints(forwardedPoints);
            var transformPoints = TransformPoints(orientedPoints);
            // Start-point status is re-read from the node at each of the orient, transform and
            // reverse steps.
            var reversedPoints = ReversePointsIfStartChanged(transformPoints);
            return reversedPoints;
        }


        private IList<XYZ> ReversePointsIfStartChanged(IList<XYZ> transformPoints)
        {
            // Points were placed from the point of the child named for End, so reversing makes the
            // list run from the other end.
            if (GetStartPointStatus().Equals(StartPointStatus.End))
                return transformPoints.Reverse().ToList();
            return transformPoints.ToList();
        }


        private Curve CreateCurveFromPoints(IList<XYZ> transformedPoints)
        {
            try
            {
                return HermiteSpline.Create(transformedPoints, false);
            }
            catch (Exception)
            {
                return null;
            }
        }


        private IList<XYZ> ForwardDirection(IList<XYZ> iniPoints)
        {
            // Only Clockwise mirrors; CounterClockwise and Undefined keep the points unchanged.
            if (!GetRotationType().Equals(RotationType.Clockwise))
                return iniPoints.ToList();
            return ForwardPointsCounterClockwise(iniPoints);
        }


        private IList<XYZ> ForwardPointsCounterClockwise(IList<XYZ> points)
        {
            // Mirrors across the X axis by negating Y; Z is forced to 0.
            return points.Select(s => new XYZ(s.X, -s.Y, 0)).ToList();
        }


        private RotationType GetRotationType()
        {
            var value = _extractor.GetStringAttributeByName(_node, Constants.RotationAttribute);
            if (string.IsNullOrEmpty(value))
                return RotationType.Undefined;
            if (value == Constants.ClockRotationAttributeName)
                return RotationType.Clockwise;
            if (value == Constants.CounterClockRotationAttributeName)
                return RotationType.CounterClockwise;
            return RotationType.Undefined;
        }


        private IList<XYZ> OrientPoints(IList<XYZ> forwardedPoints)
        {
            // Both End and Undefined fall through to a mirror across the X axis.
            if (GetStartPointStatus().Equals(StartPointStatus.Start))
                return forwardedPoints.ToList();
            return ForwardPointsCounterClockwise(forwardedPoints);
        }


        private StartPointStatus GetStartPointStatus()
        {
            // Start is tested first, so it wins when both attributes hold the expected value.
            if (_extractor.GetStringAttributeByName(_node, Constants.RadiusBeginAttributeName).Equals(Constants.AttributeCorrectValue))
                return StartPointStatus.Start;
            if (_extractor.GetStringAttributeByName(_node, Constants.RadiusEndAttributeName).Equals(Constants.AttributeCorrectValue))
                return StartPointStatus.End;
            return StartPointStatus.Undefined;
        }


        private IList<XYZ> TransformPoints(IList<XYZ> forwardedPoints)
        {
            var (startPoint, endPoint) = GetStartAndEndPoint();
            // A missing child point yields an empty list, which makes GetCivilCurve return null.
            if (startPoint == null || endPoint == null) return new List<XYZ>();
            var transform = GetTransform(startPoint, endPoint, forwardedPoints);
            return forwardedPoints.Select(transform.OfPoint).ToList();
        }


        private (XYZ, XYZ) GetStartAndEndPoint()
        {
            var startPointStatus = GetStartPointStatus();
            var startPoint = GetPointByStatus(startPointStatus);
            // The end point is looked up in the child named for the opposite status.
            if (startPoint == null) return default;
            var endPointStatus = GetEndPointStatus(startPointStatus);
            var endPoint = GetPointByStatus(endPointStatus);
            return (startPoint, endPoint);
        }


        private XYZ GetPointByStatus(StartPointStatus startPointStatus)
        {
            var childName = startPointStatus.GetNodeName();
            // Takes the first direct child whose name matches the status.
            var foundNode = _node.Cast<XmlNode>().FirstOrDefault(x => x.Name.Equals(childName));
            return GetPointFromNode(foundNode);
        }


        private XYZ GetPointFromNode(XmlNode node)
        {
            return IoCContainer.ResolveMain<IXmlCoordinateTransformer>().GetPlaneCoord(node);
        }


        private Transform GetTransform(XYZ startPoint, XYZ endPoint, IList<XYZ> forwardedPoints)
        {
            // The chord from the first to the last local point stands in for the spiral's
            // direction.
            var spiralDirection = (forwardedPoints.LastOrDefault() - forwardedPoints.FirstOrDefault()).Normalize();
            var lineDirection = (endPoint - startPoint).Normalize();

            // Counterclockwise angle about Z that turns the chord onto the start-to-end direction.
            var angle = spiralDirection.AngleOnPlaneTo(lineDirection, XYZ.BasisZ);

            // In this product the rotation applies first, about the origin, and the translation
            // second. A local point at the origin therefore lands on startPoint.
            var toZeroTransform = Transform.CreateTranslation(startPoint) *
                                  Transform.CreateRotation(XYZ.BasisZ, angle);
            return toZeroTransform;
        }


        private StartPointStatus GetEndPointStatus(StartPointStatus startPointStatus)
        {
            return startPointStatus.GetOppositeNode();
        }


        /// <summary>
        /// The base returns no points, so a plain SpiralFactory always yields a null curve.
        /// </summary>
        public virtual IList<XYZ> GetIniPoints()
        {
            return new List<XYZ>();
        }


        protected double? GetRadius()
        {
            // The end radius is preferred; the begin radius is used only when no end radius is
            // present.
            var endRadiusValue = _extractor.GetDoubleAttributeByName(_node, Constants.RadiusEndAttributeName);
            if (endRadiusValue != null) return _coordinateTransformer.ConvertValue(endRadiusValue.Value);
            var startRadiusValue = _extractor.GetDoubleAttributeByName(_node, Constants.RadiusBeginAttributeName);
            if (startRadiusValue == null) return null;
            return _coordinateTransformer.ConvertValue(startRadiusValue.Value);
        }


        protected double? GetLength()
        {
            var lengthValue = _extractor.GetDoubleAttributeByName(_node, Constants.LengthAttributeName);
            if (lengthValue == null) return null;
            return _coordinateTransformer.ConvertValue(lengthValue.Value);
        }


        protected double? GetTotalX()
        {
            var totalX = _extractor.GetDoubleAttributeByName(_node, Constants.TotalXAttributeName);
            if (totalX == null) return null;
            return _coordinateTransformer.ConvertValue(totalX.Value);
        }


        protected double GetFactorial(int i)
        {
            // 0 and 1 give 1; for example, 4 gives 4·3·2·1 = 24.
            if (i == 0) return 1;
            if (i == 1) return 1;
            return i * GetFactorial(i - 1);
        }


        /// <summary>
        /// Without an override this is the enum's default value.
        /// </summary>
        public virtual SpiralType SpiralType { get; }
    }
}
