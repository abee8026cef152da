/*
 * Converts a Revit XYZ to a plan XmlPoint, dropping Z.
 */
using Autodesk.Revit.DB;

namespace ExportLandXmlIoC.Entities.LandXmlExporterNS;

public static class XmlPointExtensions
{
    public static XmlPoint ToXmlPoint(this Autodesk.Revit.DB.XYZ point) => new XmlPoint(point.X, point.Y);
}
