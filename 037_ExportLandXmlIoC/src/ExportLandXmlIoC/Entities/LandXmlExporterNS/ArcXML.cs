/*
 * Turns a JSON circle into a LandXML arc element whose XML type name is Curve, with crvType "arc".
 * The rotation comes from the clockwise flag, the center, start and end come from the Revit arc in
 * plan, and PI comes from an intersection finder.
 */
using System;
using System.Xml.Serialization;
using Autodesk.Revit.DB;
using ExportLandXmlIoC.Common;
using InsertCivilData.Entities.RevitAlignmentCreator.ArcSpiralToRevitCurveConversion;
using InsertCivilData.Entities.RevitAlignmentCreator.JSONFeatures.JSONClasses;

namespace ExportLandXmlIoC.Entities.LandXmlExporterNS;

[Serializable]
[XmlRoot(Namespace = "http://www.landxml.org/schema/LandXML-1.2", IsNullable = true)]
[XmlType(TypeName = "Curve")]
public class ArcXML : AlignmentCurveXML
{
    [XmlAttribute]
    public string crvType = "arc";

    [XmlAttribute("rot")]
    public Rotation Rotation { get; set; }

    public XmlPoint PI { get; set; }

    public XmlPoint Center { get; set; }

    public ArcXML()
    {
    }

    /// <summary>
    ///     Cast json circle to xml object of arc
    /// </summary>
    /// <param name="jsonCircle">Json circle</param>
    public ArcXML(JSONCircle jsonCircle)
    {
        Rotation = jsonCircle.clockwise
            ? Rotation.cw
            : Rotation.ccw;

        // GetCurve must yield an Arc, because any other curve makes the as-cast null and the next
        // line throws.
        var arc = jsonCircle.GetCurve() as Arc;
        Center = arc.Center.ToXmlPoint();
        Start = arc.GetEndPoint(0).ToXmlPoint();
        End = arc.GetEndPoint(1).ToXmlPoint();
        PI = new CurveIntersectionFinder().FindCurveIntersection(arc)?.ToXmlPoint();
    }
}
