/*
 * Creates a TemporaryGraphicTopoPoint for a coordinate; visualise defaults to true and is passed
 * straight through.
 */
using Autodesk.Revit.DB;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS.TopoPointsFactoryNS;

internal class TemporaryGraphicTopoPointsFactory : ITopoPointsFactory
{
    public ITopoPoint GetTopoPoint(Document document, XYZ point, bool visualise = true) =>
        new TemporaryGraphicTopoPoint(document, point, visualise);
}
