/*
 * Profile PVI point that writes only its X and Y as element text, with no attributes.
 * AlignmentXML.GenerateProfile adds one for the first point, one for each line-to-line junction
 * and one for the last point.
 */
using System;
using System.Globalization;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace ExportLandXmlIoC.Entities.LandXmlExporterNS
{
    [XmlRoot(Namespace = "http://www.landxml.org/schema/LandXML-1.2", IsNullable = true)]
    [Serializable]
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
            var textValue = GetTextValueForXML();
            writer.WriteString(textValue);
        }
        
        /// <summary>
        /// Invariant culture keeps a dot as the decimal separator; for example (100.25, 7) writes
        /// "100.25 7".
        /// </summary>
        public string GetTextValueForXML() =>
            X.ToString(CultureInfo.InvariantCulture) + " " + Y.ToString(CultureInfo.InvariantCulture);
    }
}
