/*
 * Horizontal arc written as a Curve element. It is built from a JSON circle: rotation comes from
 * the clockwise flag, and center, start and end come from the Revit arc.
 */
using System;
using MultiLan;
using ExportLandXmlIoC.Common;
using System.Xml.Serialization;
using Autodesk.Revit.DB;
using InsertCivilData.Entities.RevitAlignmentCreator.JSONFeatures.JSONClasses;

namespace ExportLandXmlIoC.Entities.LandXmlExporterNS
{
    [XmlType(TypeName = "Curve")]
    [XmlRoot(Namespace = "http://www.landxml.org/schema/LandXML-1.2", IsNullable = true)]
    [Serializable]
    public class ArcXML : AlignmentCurveXML
    {
        [XmlAttribute]
        public string crvType = LangItem.getKey("Curve_type");
       
        public ArcXML()
        {
        }

        public ArcXML(JSONCircle jsonCircle)
        {
            Rotation = jsonCircle.clockwise ? Rotation.cw : Rotation.ccw;
            var mountedArc = jsonCircle.GetCurve() as Arc;
            Center = mountedArc.Center.ToXmlPoint();
            Start = mountedArc.GetEndPoint(0).ToXmlPoint();
            End = mountedArc.GetEndPoint(1).ToXmlPoint();
            // The null-conditional leaves PI null when no intersection is found. AlignmentXML can
            // later replace it using the neighbouring tangents.
            PI = new CurveIntersectionFinder().FindCurveIntersection(mountedArc)?.ToXmlPoint();
            
        }

        public XmlPoint PI { get; set; }

		public XmlPoint Center { get; set; }


        [XmlAttribute("rot")]
        public Rotation Rotation { get; set; }

    }
}
