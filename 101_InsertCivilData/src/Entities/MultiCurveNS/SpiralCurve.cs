/*
 * Transition spiral segment that keeps its spiral type and optional start radius, end radius and
 * length next to the Revit curve approximating it. Values read from XML attributes go through the
 * coordinate transformer's ConvertValue, and an attribute that is missing gives null. Transforming
 * moves only the curve and carries the other values over unchanged.
 */
using System.Linq;
using System.Xml;
using Autodesk.Revit.DB;
using InsertCivilData.Common;
using InsertCivilData.TransitionCreationFactoryNS;

namespace InsertCivilData.Entities.MultiCurveNS
{
    internal class SpiralCurve : CivilCurve
    {
        private const string RadiusStartAttributeName = "RADIUS_START_ATTRIBUTE";
        private const string RadiusEndAttributeName = "RADIUS_END_ATTRIBUTE";
        private const string LengthAttributeName = "LENGTH_ATTRIBUTE";
        private const string RotationAttributeName = "ROTATION_ATTRIBUTE";
        private const string ClockwiseValue = "CLOCKWISE_VALUE";
        private const string CounterClockwiseValue = "COUNTER_CLOCKWISE_VALUE";

        public SpiralCurve(Curve curve, XmlNode xmlNode, SpiralType spiralType) : base(curve)
        {
            Start = curve.GetEndPoint(0);
            End = curve.GetEndPoint(1);
            SpiralType = spiralType;
            // Uses the extractor and transformer that the base constructor has already resolved.
            RadiusStart = GetValueFromNode(xmlNode, RadiusStartAttributeName);
            RadiusEnd = GetValueFromNode(xmlNode, RadiusEndAttributeName);
            Length = GetValueFromNode(xmlNode, LengthAttributeName);
        }

        public SpiralCurve(Curve curve, SpiralType spiralType,
            double? radiusStart,
            double? radiusEnd, double? length) : base(curve)
        {
            Start = curve.GetEndPoint(0);
            End = curve.GetEndPoint(1);
            SpiralType = spiralType;
            RadiusStart = radiusStart;
            RadiusEnd = radiusEnd;
            Length = length;
        }

        public XYZ Start { get; }
        public XYZ End { get; }
        public double? RadiusStart { get; }
        public double? RadiusEnd { get; }
        public SpiralType SpiralType { get; }

        /// <summary>
        /// Hides the base Length: through a CivilCurve reference the curve's geometric length is
        /// seen, while through SpiralCurve this nullable attribute value is seen.
        /// </summary>
        public new double? Length { get;}

        private double? GetValueFromNode(XmlNode xmlNode, string name)
        {
            double? doubleValue = _extractor.GetDoubleAttributeByName(xmlNode, name);

            if (!doubleValue.HasValue)
            {
                return null;
            }

            return _coordinateTransformer.ConvertValue(doubleValue.Value);
        }


        /// <summary>
        /// Compares the attribute text exactly with the two constants; an empty, missing or unknown
        /// value gives Undefined.
        /// </summary>
        private RotationType GetRotationType(XmlNode xmlNode)
        {
            string result = _extractor.GetStringAttributeByName(xmlNode, RotationAttributeName);

            if (string.IsNullOrEmpty(result))
            {
                return RotationType.Undefined;
            }

            if (result == ClockwiseValue)
            {
                return RotationType.Clockwise;
            }

            if(result == CounterClockwiseValue)
            {
                return RotationType.CounterClockwise;
            }

            return RotationType.Undefined;
        }

        /// <summary>
        /// Takes the first child whose name matches, returning null when there is none, and
        /// converts it with GetPlaneCoord.
        /// </summary>
        private XYZ GetValueFomChildNode(XmlNode xmlNode, string name)
        {
            XmlNode child = xmlNode.Cast<XmlNode>().FirstOrDefault(x => x.Name.Equals(name));

            if(child == null)
            {
                return null;
            }

            return _coordinateTransformer.GetPlaneCoord(child);
        }

        public override CivilCurve CreateTransformed(Transform transform)
        {
            return new SpiralCurve(Curve.CreateTransformed(transform), SpiralType, RadiusStart, RadiusEnd, Length);
        }
    }
}
