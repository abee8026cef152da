/*
 * Defines the XML-serializable object model for a LandXML 1.2 export, with the LandXML root
 * holding project, units, application, surfaces and a list of alignments. AlignmentXML turns a
 * JSON alignment into LandXML geometry. Horizontal JSON circles and lines become ArcXML and
 * LineXML curves, each curve's start is snapped onto the previous curve's end, and each inner arc
 * gets a PI point where the neighbouring tangents cross. A vertical JSON curve list becomes a
 * custom profile made of plain PVI points and circular or parabolic vertical curves, each placed
 * at the crossing of its two tangent lines. Profile points and point lists write their own element
 * text as space-separated X Y pairs in invariant culture.
 */
using Autodesk.Revit.DB.Visual;
using ExportLandXmlIoC.Common;
using ExportLandXmlIoC.Entities.LandXmlAlignmentNS;
using InsertCivilData.Entities.RevitAlignmentCreator.JSONFeatures.JSONClasses;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Schema;
using System.Xml.Serialization;
using MultiLan;
using Autodesk.Revit.DB;

namespace ExportLandXmlIoC.Entities.LandXmlExporterNS
{
    #region AlignmentXML
    /// <summary>
    /// Serialized as an Alignment element with a name attribute, a CoordGeom array of horizontal
    /// curves and a Profile array; the array item attributes let the serializer accept the derived
    /// curve and profile types in the base-typed lists.
    /// </summary>
    [XmlType("Alignment")]
    public class AlignmentXML
    {
        [XmlAttribute]
        public string name;

        #region CoordGeom
        List<AlignmentCurveXML> coordGeom = new List<AlignmentCurveXML>();

        /// <summary>
        /// Cкладова геометричної траєкторії
        /// </summary>
        [XmlArrayItem(Type = typeof(LineXML))]
        [XmlArrayItem(Type = typeof(ArcXML))]
        [XmlArrayItem(Type = typeof(SpiralXML))]
        public List<AlignmentCurveXML> CoordGeom { get => coordGeom; set => coordGeom = value; }
        #endregion

        #region Profile
        /// <summary>
        /// Cкладова вертикальної траєкторії
        /// </summary>
        List<AlignmentProfile> profile = new List<AlignmentProfile>();

        [XmlArrayItem(Type = typeof(AlignmentProfileSurface))]
        [XmlArrayItem(Type = typeof(AlignmentProfileCustom))]
        public List<AlignmentProfile> Profile { get => profile; set => profile = value; }

        #endregion
        public AlignmentXML()
        {

        }

        /// <summary>
        /// The order matters: conversion first, then start points are snapped onto the previous end
        /// points, then PI points are set. XmlCurves keeps one entry per JSON curve in the same
        /// order, so index i in both lists refers to the same segment, and the PI step relies on
        /// that.
        /// </summary>
        private List<AlignmentCurveXML> GetHorizontalXmlCurvesFromRevitAlignment(RootJson root)
        {
            var jsonCurves = root.CoreComponent.curveGeometry.horizontalGeometry.curves;

            // The converter returns null for anything that is not a circle or a line. Such curves
            // stay as null entries in the list, and the snapping loop below skips them.
            var XmlCurves = jsonCurves.Select(ConvertLineArcCurveToAlignmentCurveXMLJson).ToList();

            SetDotsForArcAndSpiralForXmlCurves(XmlCurves);
            SetIntersectionDotForArcAndSpiralForXmlCurves(XmlCurves, jsonCurves);


            return XmlCurves;
        }

        /// <summary>
        /// Compares each curve with the next one. When the gap from the current end to the next
        /// start is no more than the tolerance, the next start is replaced by the current end
        /// object. With a gap of 0.002 the start is snapped; with a gap of 0.01 it is left alone.
        /// Pairs with a null entry on either side are skipped.
        /// </summary>
        private void SetDotsForArcAndSpiralForXmlCurves(List<AlignmentCurveXML> XmlCurves)
        {
            for (int i = 0; i < XmlCurves.Count - 1; i++)
            {
                var currXml = XmlCurves[i];
                var nextXml = XmlCurves[i + 1];
                if (currXml == null || nextXml == null)
                {
                    continue;
                }
                if (!(currXml.End.DistanceTo(nextXml.Start) > 0.0032808398950131233))
                {
                    nextXml.Start = currXml.End;
                }
            }
        }

        /// <summary>
        /// In LandXml tag Curve with type arc or spiral has to also have PI dot.
        /// 
        /// Conforming to the GOST, the first and last tags row should have Line type. 
        /// 
        /// The idea: 
        /// 
        /// Find the extension of the lines that intersect the arc and spiral. 
        /// 
        /// Intersection of these lines is the PI dot.
        /// </summary>
        /// <param name="XmlCurves"></param>
        /// <param name="jsonCurves"></param>
        private void SetIntersectionDotForArcAndSpiralForXmlCurves(List<AlignmentCurveXML> XmlCurves, List<JSONCurve> jsonCurves)
        {

            // Starts at 1 and stops before the last index, so the first and last curves never get
            // a PI here, and each checked curve has a neighbour on both sides.
            for (int i = 1; i < XmlCurves.Count - 1; i++)
            {
                var curAlignCurve = XmlCurves[i];

                if (curAlignCurve is ArcXML || curAlignCurve is SpiralXML)
                {
                    // Builds unbounded lines along the tangent at the end of the previous curve
                    // and at the start of the next curve. Where the two lines cross is the PI.
                    Curve prevCurve = jsonCurves[i - 1].GetCurve();
                    Curve nextSurve = jsonCurves[i + 1].GetCurve();

                    XYZ prevCurveDerivativeX = prevCurve.ComputeDerivatives(prevCurve.GetEndParameter(1), false).BasisX;
                    Line prevCurveLinePart = Line.CreateUnbound(prevCurve.GetEndPoint(1), prevCurveDerivativeX);

                    XYZ nextCurveDerivativeX = nextSurve.ComputeDerivatives(nextSurve.GetEndParameter(0), false).BasisX;
                    Line nextCurveLinePart = Line.CreateUnbound(nextSurve.GetEndPoint(0), nextCurveDerivativeX);

                    var i1 = prevCurveLinePart.FindIntersections(nextCurveLinePart).FirstOrDefault();

                    // When the tangent lines don't cross, for example because they are parallel,
                    // FirstOrDefault gives null and the PI set by the ArcXML constructor is kept.
                    if (!(i1 is null))
                    {
                        var dot = new XmlPoint(i1.X, i1.Y);

                        if (curAlignCurve is ArcXML arcXml)
                            arcXml.PI = dot;

                        else if (curAlignCurve is SpiralXML spiralXml)
                            spiralXml.PI = dot;

                        else throw new ArgumentOutOfRangeException("Error. Current curve is not Arc or Spiral");
                    }


                }

            }
        }



        /// <summary>
        /// Walks the vertical curves in order. The start of the first curve becomes a PVIPoint.
        /// Each line followed by a line adds its end point. Each line, curve, line triple adds one
        /// vertical curve point at the crossing of the two lines. The end of the last curve closes
        /// the list. Example for line L0, circle C1, line L2: at i=0, i is moved to 1 and a
        /// CircCurve goes at the crossing of L0 and L2, then the loop ends, giving start of L0,
        /// CircCurve, end of L2. Any shape that breaks this pattern returns a fresh empty profile
        /// and drops the built points.
        /// </summary>
        private AlignmentProfile ConstructVerticalAlignmentWithBasePoint(List<JSONCurve> vertical)
        {
            AlignmentProfileCustom newForm = new AlignmentProfileCustom();
            newForm.Name = "Custom";


            // An empty input returns the profile named Custom with no points, before
            // FirstOrDefault could give null.
            if (!vertical.Any())
            {
                return newForm;
            }

            XYZ firstPoint = vertical.FirstOrDefault().GetCurve().GetEndPoint(0);
            newForm.Points.Add(new PVIPoint(firstPoint.X, firstPoint.Y));

            for (int i = 0; i < vertical.Count - 1; i++)
            {
                // Every element reached by the loop index must be a line, because curves are
                // consumed only in the middle of a line, curve, line triple.
                var curCurve = vertical[i] as JSONLine;
                if (curCurve == null)
                {
                    return new AlignmentProfileCustom();
                }

                var nextCurve = vertical[i + 1];
                if (nextCurve is JSONLine)
                {
                    XYZ next = curCurve.GetCurve().GetEndPoint(1);
                    newForm.Points.Add(new PVIPoint(next.X, next.Y));

                    continue;
                }

                #region GetNextPart
                var nextNextCurve = i + 2 < vertical.Count ? vertical[i + 2] as JSONLine : null;
                if (nextNextCurve == null)
                {
                    return new AlignmentProfileCustom();
                }

                // Skips the curve so the loop's own increment lands on nextNextCurve, which then
                // becomes the current line for the next step.
                i++;
                #endregion

                #region PVI
                XYZ PVI = GetPos(curCurve, nextNextCurve);
                if (PVI == null)
                {
                    return new AlignmentProfileCustom();
                }
                #endregion

                if (!(nextCurve is JSONCircle circle))
                {
                    if (!(nextCurve is JSONVerticalCurve parabolaLike))
                    {
                        return new AlignmentProfileCustom();
                    }
                    else
                    {
                        var PviX = parabolaLike.pvi.x.Value;
                        var startPointX = parabolaLike.startPoint.x.Value;
                        // The horizontal distances from the PVI to the start and to the end decide
                        // symmetry. With start 100, PVI 150 and end 200, both sides are 50 and a
                        // ParaCurve is used. With end 230 the sides are 50 and 80, so an
                        // UnsymParaCurve is used.
                        double tangentLeft = Math.Abs(PviX - startPointX);

                        var endPointX = parabolaLike.endPoint.x.Value;

                        if (Math.Abs(Math.Abs(PviX - endPointX) - tangentLeft) < 1.0E-05)
                        {
                            ParaCurve item = new ParaCurve(parabolaLike, PVI);
                            newForm.Points.Add(item);
                        }
                        else
                        {
                            UnsymParaCurve item = new UnsymParaCurve(parabolaLike, PVI);
                            newForm.Points.Add(item);
                        }
                    }
                }
                else
                {
                    CircCurve item = new CircCurve(circle, PVI);
                    newForm.Points.Add(item);
                }

            }


            XYZ last = vertical.LastOrDefault().GetCurve().GetEndPoint(1);
            newForm.Points.Add(new PVIPoint(last.X, last.Y));

            return newForm;
        }

        /// <summary>
        /// Works on clones, so making them unbound leaves the curves returned by GetCurve as they
        /// are. The result is null when no intersection is found.
        /// </summary>
        private XYZ GetPos(JSONLine current, JSONLine next)
        {

            Curve currentClone = current.GetCurve().Clone();
            currentClone.MakeUnbound();

            Curve nextClone = next.GetCurve().Clone();
            nextClone.MakeUnbound();

            return currentClone.FindIntersections(nextClone).FirstOrDefault();
        }

        private AlignmentCurveXML ConvertLineArcCurveToAlignmentCurveXMLJson(JSONCurve curve)
        {
            if (curve is JSONCircle circle)
            {
                ArcXML apc = new ArcXML(circle);
                return apc;
            }
            else if (curve is JSONLine line)
            {
                var horizontal = new LineXML(line);

                return horizontal;
            }

            return null;
        }

    }
    #endregion

    /// <summary>
    /// Serialized with name, manufacturer and manufacturerURL attributes and an optional nested
    /// Author element.
    /// </summary>
    public class Application
    {
        [XmlAttribute]
        public string name;
        [XmlAttribute]
        public string manufacturer;
        [XmlAttribute]
        public string manufacturerURL;

        private Author author;

        public Author Author
        {
            get => author;
            set => author = value;
        }
    }

    [Serializable]
    [XmlType(TypeName = "Curve")]
    [XmlRoot(Namespace = "http://www.landxml.org/schema/LandXML-1.2", IsNullable = true)]
    public class ArcXML : AlignmentCurveXML
    {
        [XmlAttribute]
        public string crvType = "arc";
        public ArcXML()
        {

        }

        /// <summary>
        /// Rotation comes from the JSON clockwise flag. Center, start and end are taken from the
        /// Revit arc. The null-conditional leaves PI null when the finder returns no point; the
        /// alignment builder may later overwrite PI with the tangent crossing.
        /// </summary>
        public ArcXML(JSONCircle jsonCircle)
        {
            Rotation = jsonCircle.clockwise ?
                Rotation.CW : Rotation.CCW;

            var arc = jsonCircle.GetCurve() as Arc;

            Center = arc.Center.ToXmlPoint();
            Start = arc.GetEndPoint(0).ToXmlPoint();
            End = arc.GetEndPoint(1).ToXmlPoint();
            PI = new ArcIntersectionFinder().GetRentaVexIntersection(arc)?.ToXmlPoint();
        }

        public XmlPoint PI { get; set; }

        public XmlPoint Center { get; set; }

        /// <summary>
        /// "cw"||"ccw" (required)
        /// </summary>
        [XmlAttribute("rot")]
        public Rotation Rotation { get; set; }
    }


    public class Author
    {
        [XmlAttribute]
        public string createdBy;
        [XmlAttribute]
        public string createdByEmail;
        [XmlAttribute]
        public string company;
    }
    [Serializable]
    [XmlType(TypeName = "ProfSurf")]
    [XmlRoot(Namespace = "http://www.landxml.org/schema/LandXML-1.2", IsNullable = true)]
    public class AlignmentProfileSurface : AlignmentProfile
    {
        [XmlAttribute("name")] public string Name { get; set; }
        [XmlAttribute("state")] public string State { get; set; }

        public PointCollection2D PntList2D { get; set; }

    }

    [Serializable]
    [XmlType(TypeName = "Line")]
    [XmlRoot(Namespace = "http://www.landxml.org/schema/LandXML-1.2", IsNullable = true)]
    public class LineXML : AlignmentCurveXML
    {
        /// <summary>
        /// XmlIgnore takes precedence, so dir and length are not written. The JSON constructor sets
        /// only Start and End.
        /// </summary>
        [XmlIgnore]
        [XmlAttribute]
        public double dir;
        [XmlIgnore]
        [XmlAttribute]
        public double length;
        public LineXML()
        {

        }

        public LineXML(JSONLine jsonLine)
        {
            var curve = jsonLine.GetCurve();
            Start = curve.GetEndPoint(0).ToXmlPoint();
            End = curve.GetEndPoint(1).ToXmlPoint();
        }

        /// <summary>
        /// AngleTo gives an unsigned angle in [0, π]. The Z sign of the cross product tells whether
        /// the direction turns clockwise from +X, and in that case the angle is mirrored into (π,
        /// 2π). For direction (0,-1), AngleTo is π/2 and the cross Z is -1, so the result is 3π/2.
        /// </summary>
        private double CalculateDirection(JSONLine jsonLine)
        {
            XYZ currentDirection = ToXYZ(jsonLine.direction);

            double angleToXAxisZeroToPi = XYZ.BasisX.AngleTo(currentDirection);
            int crossSignToZAxis = Math.Sign(XYZ.BasisX.CrossProduct(currentDirection).Z);

            if (crossSignToZAxis is 0 or 1)
            {
                return angleToXAxisZeroToPi;
            }
            else
            {
                return 2 * Math.PI - angleToXAxisZeroToPi;
            }
        }

        private XYZ ToXYZ(EnvJSONPoint point)
        {
            return new XYZ(point.x.Value, point.y.Value, 0);
        }

        /// <summary>
        /// Treats the point as a vector from the origin and returns its planar length, ignoring Z.
        /// For (3,4) the result is 5.
        /// </summary>
        private double CalculateLength(EnvJSONPoint point)
        {
            return Math.Sqrt(Math.Pow(point.x.Value, 2) + Math.Pow(point.y.Value, 2));
        }

    }



    #region DocumentationClasses



    public class MeasurementSystem
    {
        [XmlAttribute]
        public string linearUnit;
        /// <summary>
        /// Direction and angle units both default to decimal degrees; subclasses set only the
        /// linear unit.
        /// </summary>
        [XmlAttribute]
        public string angularUnit = "decimal degrees";
        /// <summary>
        /// Direction (if bearing) measured to W or N (default). Example
        /// S89-36-21.3E (W bearing) or 3.3695 (N bearing). writeDirUnit is
        /// deprecated.
        /// </summary>
        [XmlAttribute]
        public string directionUnit = "decimal degrees";
    }

    public class Metric : MeasurementSystem
    {
        public Metric()
        {
            linearUnit = "meter";
        }
    }

    public class Imperial : MeasurementSystem
    {
        public Imperial()
        {
            // The linear unit is "foot".
            linearUnit = "foot";
        }
    }

    /// <summary>
    /// Written as a P element with an id attribute and the text content taken from text.
    /// </summary>
    public class P
    {
        [XmlAttribute]
        public string id;
        [XmlText]
        public string text;
    }

    public class Pnts
    {
        /// <summary>
        /// XmlElement on an array writes each item as a sibling P element with no wrapping array
        /// element; F works the same way.
        /// </summary>
        [XmlElement("P")]
        public P[] PList { get; set; }
    }

    public class Faces
    {
        [XmlElement("F")]
        public string[] FList { get; set; }
    }
    #endregion

    /// <summary>
    /// Defaults surfType to TIN; points and faces are serialized as the Pnts and Faces child
    /// elements.
    /// </summary>
    public class Definition
    {
        public Definition()
        {
            surfType = "TIN";
        }
        [XmlAttribute]
        public string surfType;

        private Pnts pnts;
        private Faces faces;


        public Pnts Pnts { get => pnts; set => pnts = value; }
        public Faces Faces { get => faces; set => faces = value; }
    }

    /// <summary>
    /// Replaces the default list serialization with a single text node.
    /// </summary>
    public class PointCollection2D : List<XmlPoint>, IXmlSerializable
    {
        public System.Xml.Schema.XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml(System.Xml.XmlReader reader)
        {

            throw new NotImplementedException();
        }

        /// <summary>
        /// Joins the text of each non-null point with single spaces, so points (1,2) and (3.5,4)
        /// become "1 2 3.5 4". Null items give null strings, and the Where drops them, so they
        /// leave no extra spaces.
        /// </summary>
        public void WriteXml(System.Xml.XmlWriter writer)
        {
            List<string> sList = new List<string>();
            foreach (var item in this)
            {
                sList.Add(item?.GetTextValueForXML());
            }

            var sForResult = string.Join(" ", sList.Where(i => i != null).ToList());

            writer.WriteString(sForResult);
        }
    }

    #region LandXML
    /// <summary>
    /// The root element lives in the LandXML 1.2 namespace. The alignment list starts empty rather
    /// than null, so Alignments can be appended to without creating the list first.
    /// </summary>
    [XmlRoot(Namespace = "http://www.landxml.org/schema/LandXML-1.2", IsNullable = true)]
    public class LandXML
    {
        /// <summary>
        /// Written as xsi:schemaLocation, pairing the namespace with the location of its schema
        /// file.
        /// </summary>
        [XmlAttribute("schemaLocation", Namespace = "http://www.w3.org/2001/XMLSchema-instance")]
        public string XsiSchemaLocation = "http://www.landxml.org/schema/LandXML-1.2 http://www.landxml.org/schema/LandXML-1.2/LandXML-1.2.xsd";

        [XmlAttribute("version")]
        public string Version = "1.2";

        private Project project;
        private Units units;

        private Application application;

        private Surfaces surfaces;
        private List<AlignmentXML> alignmentList = new();

        public Project Project { get => project; set => project = value; }
        public Units Units { get => units; set => units = value; }

        public Application Application { get => application; set => application = value; }

        public Surfaces Surfaces { get => surfaces; set => surfaces = value; }
        public List<AlignmentXML> Alignments { get => alignmentList; set => alignmentList = value; }

    }
    #endregion

    public class Project
    {
        [XmlAttribute]
        public string name;
        public Project()
        {
        }

        public Project(string name)
        {
            this.name = name;
        }
    }

    /// <summary>
    /// XmlInclude registers PVIPoint as a known derived type, so the serializer can write it where
    /// a ProfilePoint is declared.
    /// </summary>
    [Serializable]
    [XmlInclude(typeof(PVIPoint))]
    [XmlRoot(Namespace = "http://www.landxml.org/schema/LandXML-1.2", IsNullable = true)]
    public abstract class ProfilePoint
    {
        //used only for serialization
    }

    [Serializable]
    [XmlRoot(Namespace = "http://www.landxml.org/schema/LandXML-1.2", IsNullable = true)]
    public class PVIPoint : ProfilePoint, IXmlSerializable
    {
        public double X { get; set; }
        public double Y { get; set; }

        public PVIPoint()
        {

        }
        public PVIPoint(double firstPointX, double firstPointY)
        {
            X = firstPointX;
            Y = firstPointY;
        }
        public System.Xml.Schema.XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml(System.Xml.XmlReader reader)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Writes only element text; the invariant culture keeps '.' as the decimal separator
        /// whatever the thread culture is, so X 12.5 and Y 100 become "12.5 100".
        /// </summary>
        public void WriteXml(System.Xml.XmlWriter writer)
        {
            var textVal = GetTextValueForXML();
            writer.WriteString(textVal);
        }

        public string GetTextValueForXML()
        {
            return (X.ToString(System.Globalization.CultureInfo.InvariantCulture) +
                        " " +
                        Y.ToString(System.Globalization.CultureInfo.InvariantCulture));
        }
    }

    [Serializable]
    [XmlRoot(Namespace = "http://www.landxml.org/schema/LandXML-1.2", IsNullable = true)]

    public class CircCurve : ProfilePoint, IXmlSerializable
    {
        public double X { get; set; }
        public double Y { get; set; }

        [XmlAttribute("length")]
        public double Length { get; set; }

        [XmlAttribute("radius")]
        public double Radius { get; set; }

        public CircCurve()
        {

        }

        /// <summary>
        /// X and Y are the given tangent crossing point, not the arc centre; length and radius are
        /// read from the Revit arc.
        /// </summary>
        public CircCurve(JSONCircle jsonCircle, XYZ interPoint)
        {
            X = interPoint.X;
            Y = interPoint.Y;

            var arc = jsonCircle.GetCurve() as Arc;
            Length = arc.Length;
            Radius = arc.Radius;
        }

        public System.Xml.Schema.XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml(System.Xml.XmlReader reader)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Attributes must be written before the element text, because an XmlWriter cannot add
        /// attributes to an element once its content has started; so the rounded length and radius
        /// attributes come first, then the "X Y" text.
        /// </summary>
        public void WriteXml(System.Xml.XmlWriter writer)
        {
            new RoundedAttributesWriter().WriteRoundedAttributesForCircCurveParaCurveUnsymParaCurve(this, writer);
            var textVal = GetTextValueForXML();
            writer.WriteString(textVal);
        }

        public string GetTextValueForXML()
        {
            return (X.ToString(System.Globalization.CultureInfo.InvariantCulture) +
                        " " +
                        Y.ToString(System.Globalization.CultureInfo.InvariantCulture));
        }
    }

    [Serializable]
    [XmlRoot(Namespace = "http://www.landxml.org/schema/LandXML-1.2", IsNullable = true)]
    public class ParaCurve : ProfilePoint, IXmlSerializable
    {
        public double X { get; set; }
        public double Y { get; set; }

        [XmlAttribute("length")]
        public double Length { get; set; }


        public ParaCurve()
        {

        }

        public ParaCurve(JSONVerticalCurve jsonVerticalCurve, XYZ interPoint)
        {
            X = interPoint.X;
            Y = interPoint.Y;

            // The length here is the full curve length from the start to the end along x. The
            // constructor is reached only when both sides are equal within 1e-5.
            Length = Math.Abs(jsonVerticalCurve.endPoint.x.Value - jsonVerticalCurve.startPoint.x.Value);
        }
        public System.Xml.Schema.XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml(System.Xml.XmlReader reader)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Follows the same order as CircCurve, attributes first and then the PVI text, for the
        /// same XmlWriter reason.
        /// </summary>
        public void WriteXml(System.Xml.XmlWriter writer)
        {
            new RoundedAttributesWriter().WriteRoundedAttributesForCircCurveParaCurveUnsymParaCurve(this, writer);
            var textVal = GetTextValueForXML();
            writer.WriteString(textVal);
        }

        public string GetTextValueForXML()
        {
            return (X.ToString(System.Globalization.CultureInfo.InvariantCulture) +
            " " +
            Y.ToString(System.Globalization.CultureInfo.InvariantCulture));
        }
    }
}
