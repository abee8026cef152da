/*
 * Writes an unsymmetric parabolic profile curve with lengthIn and lengthOut attributes from the
 * JSON vertical curve. Its text is the caller's intersection point as "X Y" in invariant culture.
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
public class UnsymParaCurve : ProfilePoint, IXmlSerializable
{
    [XmlAttribute("lengthIn")]
    public double LengthIn { get; set; }

    [XmlAttribute("lengthOut")]
    public double LengthOut { get; set; }

    public double X { get; set; }

    public double Y { get; set; }

    public UnsymParaCurve()
    {
    }

    public UnsymParaCurve(JSONVerticalCurve jsonVerticalCurve, XYZ interPoint)
    {
        X = interPoint.X;
        Y = interPoint.Y;
        // Each length is an absolute run in X: start 100, PVI 150 and end 230 give lengthIn 50 and
        // lengthOut 80, and reversed stations give the same positive values.
        LengthIn = Math.Abs(jsonVerticalCurve.pvi.x.Value - jsonVerticalCurve.startPoint.x.Value);
        LengthOut = Math.Abs(jsonVerticalCurve.endPoint.x.Value - jsonVerticalCurve.pvi.x.Value);
    }

    public XmlSchema GetSchema() => null;

    public void ReadXml(XmlReader reader) => throw new NotImplementedException();

    public void WriteXml(XmlWriter writer)
    {
        // Attributes come first because XmlWriter rejects them once text content has been written.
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
