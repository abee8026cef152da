/*
 * Writes a profile PVI element whose only content is its text, X then Y in invariant culture, so
 * 250 and 12.5 give "250 12.5". Reading it back throws.
 */
using System;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace ExportLandXmlIoC.Entities.LandXmlExporterNS;

[Serializable]
[XmlRoot(Namespace = "http://www.landxml.org/schema/LandXML-1.2", IsNullable = true)]
public class PVIPoint : ProfilePoint, IXmlSerializable
{
    public PVIPoint()
    {
    }

    public PVIPoint(double firstPointX, double firstPointY)
    {
        X = firstPointX;
        Y = firstPointY;
    }

    public double X { get; set; }

    public double Y { get; set; }

    public XmlSchema GetSchema() => null;

    public void ReadXml(XmlReader reader) => throw new NotImplementedException();

    public void WriteXml(XmlWriter writer)
    {
        // No attribute writer is called here, unlike the curve types, so only the text is emitted.
        string textValueForXML = GetTextValueForXML();
        writer.WriteString(textValueForXML);
    }

    public string GetTextValueForXML()
    {
        return X.ToString(System.Globalization.CultureInfo.InvariantCulture) + " " +
               Y.ToString(System.Globalization.CultureInfo.InvariantCulture);
    }
}
