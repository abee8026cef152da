/*
 * Root of the exported document. By default it carries a LandXML 1.2 schemaLocation and a version
 * attribute, and it holds the project, units, application, surfaces and alignments.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace ExportLandXmlIoC.Entities.LandXmlExporterNS;

[XmlRoot(Namespace = "http://www.landxml.org/schema/LandXML-1.2", IsNullable = true)]
public class LandXML
{
    [XmlAttribute("schemaLocation", Namespace = "http://www.w3.org/2001/XMLSchema-instance")]
    public string XsiSchemaLocation = "http://www.landxml.org/schema/LandXML-1.2";

    [XmlAttribute("version")]
    public string Version = "1.2";

    public Project Project { get; set; }

    public Units Units { get; set; }

    public Application Application { get; set; }

    public Surfaces Surfaces { get; set; }

    /// <summary>
    /// Starts empty rather than null, so callers can add alignments directly.
    /// </summary>
    public List<AlignmentXML> Alignments { get; set; } = new List<AlignmentXML>();
}
