/*
 * List of 2D points that serializes itself as one space-separated text value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace ExportLandXmlIoC.Entities.LandXmlExporterNS
{
    public class PointCollection2D : List<XmlPoint>, IXmlSerializable
    {
        public PointCollection2D()
        {
        }

        public XmlSchema GetSchema() => null;

        public void ReadXml(System.Xml.XmlReader reader)
        {
            throw new System.NotImplementedException();
        }

        public void WriteXml(System.Xml.XmlWriter writer)
        {
            var ponts = new List<string>();
            // A null point produces a null string. The filter below drops it along with empty
            // strings, so it adds no extra spaces.
            foreach (var point in this) ponts.Add(point?.GetTextValueForXML());

            var filteredPoints = ponts.Where(x => !string.IsNullOrEmpty(x)).ToList();
            // An empty or all-null list writes an empty string, leaving the element without text.
            var pointsToWrite = filteredPoints.Any() ? string.Join(" ", filteredPoints) : string.Empty;
            writer.WriteString(pointsToWrite);
        }
    }
}
