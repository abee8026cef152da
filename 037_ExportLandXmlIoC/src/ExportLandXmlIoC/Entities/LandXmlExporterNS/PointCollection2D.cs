/*
 * A list of plan points written as one space-separated text run, each point Y first, with null
 * points skipped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace ExportLandXmlIoC.Entities.LandXmlExporterNS;

public class PointCollection2D : List<XmlPoint>, IXmlSerializable
{
    public PointCollection2D()
    {
    }

    public XmlSchema GetSchema() => null;

    public void ReadXml(XmlReader reader) => throw new NotImplementedException();

    public void WriteXml(XmlWriter writer)
    {
        List<string> stringList = new List<string>();
        foreach (XmlPoint xmlPoint in this)
            stringList.Add(xmlPoint?.GetTextValueForXML());
        List<string> list = stringList.Where(p => !(p is null)).ToList();
        // Points (1,2) and (3,4) give the text "2 1 4 3". An empty or all-null list writes an
        // empty string.
        string str = list.Count > 0 ? string.Join(" ", list) : string.Empty;
        writer.WriteString(str);
    }
}
