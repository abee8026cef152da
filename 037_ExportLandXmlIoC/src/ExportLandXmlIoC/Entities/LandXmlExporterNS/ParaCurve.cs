/*
 * Writes a symmetric parabolic profile curve with a length attribute taken from the JSON vertical
 * curve. Its text holds the caller's intersection point as "X Y" in invariant culture.
 */
using System;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Autodesk.Revit.DB;
using InsertCivilData.Entities.RevitAlignmentCreator.JSONFeatures.JSONClasses;

namespace ExportLandXmlIoC.Entities.LandXmlExporterNS;

[Serializable]
[XmlRoot(Namespace = "http://www.landxml.org/schema/LandXML-1.2", IsNullable = true)]
public class ParaCurve : ProfilePoint, IXmlSerializable
{
    [XmlAttribute("length")]
    public double Length { get; set; }

    public double X { get; set; }

    public double Y { get; set; }

    public ParaCurve()
    {
    }

    public ParaCurve(JSONVerticalCurve jsonVerticalCurve, XYZ interPoint)
    {
        // The written point is the interPoint argument, not the JSON PVI, so the caller decides
        // which point appears.
        X = interPoint.X;
        Y = interPoint.Y;
        // Length is the full horizontal run of the symmetric curve, twice the start-to-PVI run.
        // Example: PVI at 150 and start at 100 give 100.
        Length = 2 * Math.Abs(jsonVerticalCurve.pvi.x.Value - jsonVerticalCurve.startPoint.x.Value);
    }

    public XmlSchema GetSchema() => null;

    /// <summary>
    /// Deserializing is not supported and throws.
    /// </summary>
    public void ReadXml(XmlReader reader) => throw new NotImplementedException();

    public void WriteXml(XmlWriter writer)
    {
        // Attributes must precede the text, because XmlWriter rejects an attribute after element
        // content has begun.
        new XmlAttributeWriter().WriteAttributes(this, writer);
        string textValueForXML = GetTextValueForXML();
        writer.WriteString(textValueForXML);
    }

    public string GetTextValueForXML()
    {
        return X.ToString(System.Globalization.CultureInfo.InvariantCulture) + " " +
               Y.ToString(System.Globalization.CultureInfo.InvariantCulture);
    }
}
