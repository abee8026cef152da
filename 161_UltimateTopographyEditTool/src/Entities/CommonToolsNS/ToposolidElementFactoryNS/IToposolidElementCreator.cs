/*
 * Returns an ITopoElement for a Toposolid in a document. Both overloads take an isPreview flag,
 * and the second adds an isDelete flag.
 */
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Common.DTO.TopoElementNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.ToposolidElementFactoryNS
{
    internal interface IToposolidElementCreator
    {
        ITopoElement Create(Document doc, Toposolid toposolid, bool isPreview);

        ITopoElement Create(Document doc, Toposolid toposolid, bool isPreview, bool isDelete);
    }
}
