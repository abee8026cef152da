/*
 * Writes the public properties marked with XmlAttribute onto the writer's current element. Each
 * uses its attribute's AttributeName and the ToString text of its value, and properties holding
 * null are skipped. Only properties are read, so fields marked XmlAttribute, such as
 * AlignmentXML.name, are not written.
 */
using ExportLandXmlIoC.Entities.LandXmlExporterNS;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;

class XmlAttributeWriter
{
    public XmlAttributeWriter()
    {
    }

    public void WriteAttributes(object xmlObject, XmlWriter writer)
    {
        var properties = xmlObject.GetType().GetProperties().Where(x => x.GetCustomAttributes(typeof(XmlAttributeAttribute), false).Length > 0);
        foreach (var property in properties)
        {
            var xmlAttributeAttribute = (XmlAttributeAttribute)property.GetCustomAttributes(typeof(XmlAttributeAttribute), false)[0];
            var attName = xmlAttributeAttribute.AttributeName;
            var rawValue = property.GetValue(xmlObject);
            if (rawValue == null) continue;
            // WriteStartAttribute is valid only while the writer is inside an open start tag, so
            // call this right after WriteStartElement.
            writer.WriteStartAttribute(attName);
            // A null property value is skipped above.
            var value = rawValue.ToString();
            // Numbers are formatted by the plain ToString call, which uses the current culture.
            writer.WriteString(value);
            writer.WriteEndAttribute();
        }
    }
}
