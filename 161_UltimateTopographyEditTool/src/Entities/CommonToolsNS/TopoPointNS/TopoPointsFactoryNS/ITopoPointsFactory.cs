/*
 * Returns an ITopoPoint for an XYZ in a document; visualise defaults to true.
 */
using Autodesk.Revit.DB;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS.TopoPointsFactoryNS
{
    internal interface ITopoPointsFactory
    {
        ITopoPoint GetTopoPoint(Document document, XYZ point, bool visualise = true);
    }
}
