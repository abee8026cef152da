/*
 * Writes a circular profile curve element. Its length and radius come from the JSON circle's Revit
 * arc, and its text is the caller's intersection point as "X Y" in invariant culture, so 120.5 and
 * 14 give "120.5 14".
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
public class CircCurve : ProfilePoint, IXmlSerializable
{
    [XmlAttribute("length")]
    public double Length { get; set; }

    [XmlAttribute("radius")]
    public double Radius { get; set; }

    public double X { get; set; }

    public double Y { get; set; }

    public CircCurve()
    {
    }

    /// <summary>
    ///     Cast json circle to xml object of Circ curve
    /// </summary>
    /// <param name="jsonCircle">Json circle</param>
    public CircCurve(JSONCircle jsonCircle, XYZ interPoint)
    {
        X = interPoint.X;
        Y = interPoint.Y;
        // GetCurve must return an Arc, because any other curve makes the cast null and reading
        // Length then throws.
        var arc = jsonCircle.GetCurve() as Arc;
        Length = arc.Length;
        Radius = arc.Radius;
    }

    public XmlSchema GetSchema() => null;

    /// <summary>
    /// Only writing is supported; deserializing this type throws.
    /// </summary>
    public void ReadXml(XmlReader reader) => throw new NotImplementedException();

    public void WriteXml(XmlWriter writer)
    {
        // Attributes are written before the text because XmlWriter rejects attributes once element
        // content has started.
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
