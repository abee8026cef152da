/*
 * Symmetric parabolic profile curve that writes its length attribute through XmlAttributeWriter
 * and then its position as text. The position is the tangent crossing passed in by
 * AlignmentXML.GenerateProfile, which creates this type only when the start-to-PVI and PVI-to-end
 * runs agree within 1e-5.
 */
using ExportLandXmlIoC.Common;
using System;
using System.Globalization;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Autodesk.Revit.DB;
using InsertCivilData.Entities.RevitAlignmentCreator.JSONFeatures.JSONClasses;

namespace ExportLandXmlIoC.Entities.LandXmlExporterNS
{
    [XmlRoot(Namespace = "http://www.landxml.org/schema/LandXML-1.2", IsNullable = true)]
    [Serializable]
    public class ParaCurve : ProfilePoint, IXmlSerializable
    {
        public ParaCurve()
        {
        }

        public ParaCurve(JSONVerticalCurve jsonVerticalCurve, XYZ interPoint)
        {
            // Example: start x 100 and PVI x 150 give Length 2 × 50 = 100. The end point is not
            // read; symmetry is assumed instead.
            X = interPoint.X;
            Y = interPoint.Y;
            // Length is the full horizontal run of the symmetric curve, twice the start-to-PVI run.
            Length = 2 * Math.Abs(jsonVerticalCurve.pvi.x.Value - jsonVerticalCurve.startPoint.x.Value);
        }
        public double X { get; set; }
        public double Y { get; set; }

        [XmlAttribute("length")]
        public double Length { get; set; }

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
            // Attributes are written first, because an XmlWriter cannot write attributes after
            // text content.
            new XmlAttributeWriter().WriteAttributes(this, writer);
            var textValue = GetTextValueForXML();
            writer.WriteString(textValue);
        }

        public string GetTextValueForXML() => $"{X.ToString(CultureInfo.InvariantCulture)} {Y.ToString(CultureInfo.InvariantCulture)}";
    }
}
