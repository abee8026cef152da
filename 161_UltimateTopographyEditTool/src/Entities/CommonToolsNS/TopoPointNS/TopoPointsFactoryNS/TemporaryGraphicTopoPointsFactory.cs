/*
 * Creates topo points drawn as temporary graphics rather than as DirectShape elements.
 */
using Autodesk.Revit.DB;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS.TopoPointsFactoryNS;

internal class TemporaryGraphicTopoPointsFactory : ITopoPointsFactory
{
    public ITopoPoint GetTopoPoint(Document document, XYZ point, bool visualise = true)
    {
        return new TemporaryGraphicTopoPoint(document, point, visualise);
    }
}
