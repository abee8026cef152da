namespace ExportLandXmlIoC; // the export's own classes: other parts hold global classes of the same names
using ExportLandXmlIoC.Entities.LandXmlExporterNS;
using InsertCivilData.Entities.RevitAlignmentCreator.JSONFeatures.JSONClasses;

/// <summary>
/// Turns an alignment's JSON curve into its LandXML curve: circles into arcs, lines into lines; other curves give
/// null (160's converter, ConvertLineArcCurveToAlignmentCurveXMLJson).
/// </summary>
internal sealed class CurveConverter
{
    public AlignmentCurveXML CreateCurveXml(JSONCurve curve)
    {
        if (curve is JSONCircle circle)
            return new ArcXML(circle);
        if (curve is JSONLine line)
            return new LineXML(line);
        return null;
    }
}
