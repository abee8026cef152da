/*
 * Returns a Revit Color from a document, a view id, a new type id and an initial element id.
 */
using Autodesk.Revit.DB;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.TriangulationColorDefinerNS
{
    internal interface ITriangulationColorDefiner
    {
        Color GetTriangulationColor(Document doc, ElementId viewId, ElementId newTypeId, ElementId initialElementId);
    }
}
