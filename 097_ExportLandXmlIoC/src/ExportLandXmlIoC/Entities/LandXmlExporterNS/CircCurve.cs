/*
 * Circular profile curve that writes its own XML: length and radius attributes through
 * XmlAttributeWriter, then its X and Y as element text. It is built from a JSON circle and the
 * tangent crossing found in AlignmentXML.GenerateProfile, so the position is that crossing, not a
 * point on the arc.
 */
using ExportLandXmlIoC.Common;
using System;
using System.Xml.Schema;
using Autodesk.Revit.DB;
using InsertCivilData.Entities.RevitAlignmentCreator.JSONFeatures.JSONClasses;
using System.Globalization;
using System.Xml;
using System.Xml.Serialization;

namespace ExportLandXmlIoC.Entities.LandXmlExporterNS
{
    [XmlRoot(Namespace = "http://www.landxml.org/schema/LandXML-1.2", IsNullable = true)]
    [Serializable]
    public class CircCurve : ProfilePoint, IXmlSerializable
    {
        public CircCurve()
        {
        }

        public CircCurve(JSONCircle jsonCircle, XYZ interPoint)
        {
            X = interPoint.X;
            Y = interPoint.Y;
            var arc = jsonCircle.GetCurve() as Arc;
            Length = arc.Length;
            Radius = arc.Radius;
        }

        public double X { get; set; }
        public double Y { get; set; }

        [XmlAttribute("length")]
        public double Length { get; set; }
        [XmlAttribute("radius")]
        public double Radius { get; set; }

        public XmlSchema GetSchema()
        {
            return null;
        }


        public void ReadXml(XmlReader reader)
        {
            throw new NotImplementedException();
        }

        public void WriteXml(XmlWriter writer)
        {
            // Attributes must be written before WriteString, because an XmlWriter cannot add
            // attributes after element content.
            new XmlAttributeWriter().WriteAttributes(this, writer);
            var textValue = GetTextValueForXML();
            writer.WriteString(textValue);
        }

        /// <summary>
        /// Invariant culture keeps a dot as the decimal separator; for example X 12.5 and Y 3 give
        /// "12.5 3".
        /// </summary>
        public string GetTextValueForXML() => $"{X.ToString(CultureInfo.InvariantCulture)} {Y.ToString(CultureInfo.InvariantCulture)}";
    }
}
