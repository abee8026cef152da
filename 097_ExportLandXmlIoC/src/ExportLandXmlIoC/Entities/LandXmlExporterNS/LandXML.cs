/*
 * Root object for serialization. schemaLocation and version are attributes read from localized
 * keys, followed by Project, Units, Application, Surfaces and Alignments as child elements.
 * Children left null are omitted from the output.
 */
using System.Collections.Generic;
using MultiLan;
using System.Xml.Serialization;

namespace ExportLandXmlIoC.Entities.LandXmlExporterNS
{
    [XmlRoot(Namespace = "http://www.landxml.org/schema/LandXML-1.2", IsNullable = true)]
    public class LandXML
    {
        [XmlAttribute("schemaLocation", Namespace = "http://www.w3.org/2001/XMLSchema-instance")]
        public string XsiSchemaLocation = LangItem.getKey("Http_wwww_w3_org_2001_XMLSchema_instance");
        [XmlAttribute("version")]
        public string Version = LangItem.getKey("L_7D09");
        private Project project;
        private Units units;
        private Application application;
        private Surfaces surfaces;
        /// <summary>
        /// Starts as an empty list rather than null, so callers can add alignments directly. It is
        /// written as one element that wraps one entry per alignment.
        /// </summary>
        private List<AlignmentXML> alignments = new();

        public LandXML()
        {
        }

        public Project Project
        {
            get => project;
            set => project = value;
        }

        public Units Units
        {
            get => units;
            set => units = value;
        }

        public Application Application
        {
            get => application;
            set => application = value;
        }

        public Surfaces Surfaces
        {
            get => surfaces;
            set => surfaces = value;
        }

        public List<AlignmentXML> Alignments
        {
            get => alignments;
            set => alignments = value;
        }
    }
}
