/*
 * Turns a JSON line into a LandXML element of type name Line, keeping only the plan start and end
 * of its Revit curve.
 */
using System;
using System.Xml.Serialization;
using Autodesk.Revit.DB;
using InsertCivilData.Entities.RevitAlignmentCreator.JSONFeatures.JSONClasses;

namespace ExportLandXmlIoC.Entities.LandXmlExporterNS;

[Serializable]
[XmlType(TypeName = "Line")]
[XmlRoot(Namespace = "http://www.landxml.org/schema/LandXML-1.2", IsNullable = true)]
public class LineXML : AlignmentCurveXML
{
    [XmlIgnore]
    [XmlAttribute]
    public double dir;

    [XmlIgnore]
    [XmlAttribute]
    public double length;

    public LineXML()
    {
    }

    public LineXML(JSONLine jsonLine)
    {
        // Endpoint 0 becomes Start and endpoint 1 becomes End. ToXmlPoint drops Z, so a line from
        // (0,0,5) to (10,0,7) is written with start "0 0" and end "0 10", Y first.
        var line = jsonLine.GetCurve();
        Start = line.GetEndPoint(0).ToXmlPoint();

        End = line.GetEndPoint(1).ToXmlPoint();
    }

    private double GetLineDirection(JSONLine x)
    {
        var direction = GetXyzForPoint(x.direction);
        var angle = Autodesk.Revit.DB.XYZ.BasisX.AngleTo(direction);
        var sign = Math.Sign(Autodesk.Revit.DB.XYZ.BasisX.CrossProduct(direction).Z);
        if (sign == 0 || sign == 1) return angle;

        return 2 * Math.PI - angle;
    }

    private Autodesk.Revit.DB.XYZ GetXyzForPoint(EnvJSONPoint x) => new Autodesk.Revit.DB.XYZ(x.x.Value, x.y.Value, 0);

    private double GetLineLengthForPoint(EnvJSONPoint x) => Math.Sqrt(Math.Pow(x.x.Value, 2) + Math.Pow(x.y.Value, 2));
}
