/*
 * Builds a LandXML Spiral element from a JSON spiral and the Revit curve that spiral yields. The
 * constructor copies the length and radii, maps the spiral type and measures how far each end lies
 * from the point where the two end tangents cross. It then takes the start and end points from the
 * curve, works out the turning direction from sampled tangents and asks CurveIntersectionFinder
 * for the PI. A null radius is written as INF.
 */
using System.Collections.Generic;
using System;
using System.Linq;
namespace ExportLandXmlIoC.Entities.LandXmlExporterNS
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;

    using ExportLandXmlIoC.Common;

    using InsertCivilData.Entities.RevitAlignmentCreator.JSONFeatures.JSONClasses;

    using System.Xml.Serialization;

    using Autodesk.Revit.DB;

    [Serializable]
    [XmlRoot(Namespace = "http://www.landxml.org/schema/LandXML-1.2", IsNullable = true)]
    [XmlType("Spiral")]
    public class SpiralXML : AlignmentCurveXML
    {
        public SpiralXML()
        {
            
        }

        /// <summary>
        /// XmlSerializer needs the empty constructor above; this one fills the members from the
        /// JSON spiral and its curve.
        /// </summary>
        public SpiralXML(JSONSpiral jsonSpiral)
        {
            this.length = jsonSpiral.Length.Value;
            this.radiusEnd = ToStr(jsonSpiral.RadiusEnd);
            this.radiusStart = ToStr(jsonSpiral.RadiusStart);
            this.SpiralType = ToEnum(jsonSpiral.SpiralType);
            (double totalX, double totalY) = ChangeArcInSpiral(jsonSpiral);
            this.totalX = totalX;
            this.totalY = totalY;
            
            Curve crv = jsonSpiral.GetCurve();
            this.Start = crv.GetEndPoint(0).ToXmlPoint();
            this.End = crv.GetEndPoint(1).ToXmlPoint();
            this.Rotation = CalculateRotation(crv);
            XYZ tempPI = new CurveIntersectionFinder().FindCurveIntersection(crv);
            // If no intersection is found, tempPI is null, PI stays null and ToXmlPoint is never
            // called.
            this.PI = tempPI?.ToXmlPoint();
        }
        
        [XmlAttribute("length")]
        public double length;

        [XmlAttribute("radiusEnd")]
        public string radiusEnd;

        [XmlAttribute("radiusStart")]
        public string radiusStart;

        [XmlAttribute("rot")]
        public Rotation Rotation { get; set; }

        [XmlAttribute("spiType")]
        public SpiralType SpiralType { get; set; }

        /// <summary>
        /// XmlIgnore tells XmlSerializer to skip totalY and totalX, so these computed distances
        /// stay out of the written XML.
        /// </summary>
        [XmlIgnore]
        [XmlAttribute("totalY")]
        public double totalY = 0;

        [XmlIgnore]
        [XmlAttribute("totalX")]
        public double totalX = 0;

        /// <summary>
        /// PI has no attribute, so it becomes a child element, and XmlPoint.WriteXml writes its
        /// text as Y then X.
        /// </summary>
        public XmlPoint PI { get; set; }

        /// <summary>
        /// Takes the first 100 tessellation points and projects each one back to a parameter. Each
        /// tangent there is compared with the previous one, and the sign of the Z of their cross
        /// product marks a left (+) or right (-) turn. The signs act as a vote: 60 left and 39
        /// right sum to +21, giving ccw. A zero sum, for example from a straight curve or fewer
        /// than two points, gives cw.
        /// </summary>
        private Rotation CalculateRotation(Curve spiral)
        {
            int wise = 0;
            IList<XYZ> spiralPoints = spiral.Tessellate()
                                            .Take(100)
                                            .ToList();

            var basisX = spiral.ComputeDerivatives(spiral.GetEndParameter(0), false).BasisX;

            for (int i = 1; i < spiralPoints.Count; i++)
            {
                double param = spiral.Project(spiralPoints[i]).Parameter;
                var newBasisX = spiral.ComputeDerivatives(param, false).BasisX;
                int sign = Math.Sign(basisX.CrossProduct(newBasisX).Z);
                wise += sign;
                basisX = newBasisX;
            }

            return wise > 0 ? Rotation.ccw : Rotation.cw;
        }

        /// <summary>
        /// Treats the end with a null RadiusStart, written as INF, as the start, and swaps the ends
        /// otherwise. It intersects unbounded tangent lines at both ends and returns each end's
        /// distance to the crossing point. Any result other than Overlap, such as parallel
        /// tangents, gives (0, 0).
        /// </summary>
        private (double, double) ChangeArcInSpiral(JSONSpiral spiral)
        {
            Curve curve = spiral.GetCurve();
            var start = spiral.RadiusStart == null ? curve.GetEndPoint(0) : curve.GetEndPoint(1);
            var end = spiral.RadiusStart == null ? curve.GetEndPoint(1) : curve.GetEndPoint(0);
            var startParam = spiral.RadiusStart == null ? curve.GetEndParameter(0) : curve.GetEndParameter(1);
            var endParam = spiral.RadiusStart == null ? curve.GetEndParameter(1) : curve.GetEndParameter(0);
            var basisX1 = curve.ComputeDerivatives(startParam, false).BasisX;
            var basisX2 = curve.ComputeDerivatives(endParam, false).BasisX;
            Line line1 = Line.CreateUnbound(start, basisX1);
            Line line2 = Line.CreateUnbound(end, basisX2);
            var result = line1.Intersect(line2, out IntersectionResultArray intersection);

            if (result != SetComparisonResult.Overlap)
                return (0d, 0d);

            var currentPoint = intersection[0].XYZPoint;
            double firstDistance = start.DistanceTo(currentPoint);
            double secondDistance = end.DistanceTo(currentPoint);
            return (firstDistance, secondDistance);
        }

        /// <summary>
        /// Invariant culture keeps a dot separator, so 250.5 becomes "250.5" on any system locale.
        /// </summary>
        private string ToStr(double? rad)
        {
            if(rad == null)
                return "INF";
            return ((double)rad).ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// A one-to-one mapping, so a new source spiral type must be added here, or
        /// ArgumentOutOfRangeException is thrown.
        /// </summary>
        private SpiralType ToEnum(InsertCivilData.TransitionCreationFactoryNS.SpiralType spiralType)
        {
            switch (spiralType)
            {
                case InsertCivilData.TransitionCreationFactoryNS.SpiralType.Clothoid:
                    return SpiralType.clothoid;

                case InsertCivilData.TransitionCreationFactoryNS.SpiralType.Bloss:
                    return SpiralType.bloss;

                case InsertCivilData.TransitionCreationFactoryNS.SpiralType.CubicParabola:
                    return SpiralType.cubicParabola;

                case InsertCivilData.TransitionCreationFactoryNS.SpiralType.Sinusoid:
                    return SpiralType.sinusoid;

                case InsertCivilData.TransitionCreationFactoryNS.SpiralType.SineHalfWave:
                    return SpiralType.sineHalfWave;

                case InsertCivilData.TransitionCreationFactoryNS.SpiralType.JapaneseCubic:
                    return SpiralType.japaneseCubic;

                case InsertCivilData.TransitionCreationFactoryNS.SpiralType.Biquadratic:
                    return SpiralType.biquadratic;

                default:
                    throw new ArgumentOutOfRangeException(nameof(spiralType), spiralType, null);
            }
        }
	}
}
