/*
 * A plan point that serializes as plain text and measures planar distance; it cannot be
 * deserialized.
 */
using System;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace ExportLandXmlIoC.Entities.LandXmlExporterNS;

public class XmlPoint : IXmlSerializable
{
    private double x;
    private double y;

    public XmlPoint()
    {
    }

    public XmlPoint(double x, double y)
    {
        X = x;
        Y = y;
    }

    public double X
    {
        get => x;
        set => x = value;
    }

    public double Y
    {
        get => y;
        set => y = value;
    }

    public XmlSchema GetSchema() => null;

    public void ReadXml(XmlReader reader) => throw new NotImplementedException();

    public void WriteXml(XmlWriter writer)
    {
        string textValueForXML = GetTextValueForXML();
        writer.WriteString(textValueForXML);
    }

    /// <summary>
    /// Y is written before X, so x 10 and y 20 become "20 10", unlike the profile types, which
    /// write X first.
    /// </summary>
    public string GetTextValueForXML()
    {
        return Y.ToString(System.Globalization.CultureInfo.InvariantCulture) + " " +
               X.ToString(System.Globalization.CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Straight-line distance in the XY plane; (0,0) to (3,4) gives 5.
    /// </summary>
    public double DistanceTo(XmlPoint anotherPoint)
    {
        return Math.Sqrt(Math.Pow(X - anotherPoint.X, 2) + Math.Pow(Y - anotherPoint.Y, 2));
    }
}
