/*
 * Declares marking an element, testing it for a mark, and supplying an ElementFilter for Revit
 * collectors.
 */
using Autodesk.Revit.DB;

namespace UltimateTopographyEditTool.Entities.AddLinesNS.CadFakeElementStorageNS
{
    internal interface ICadFakeElementStorage
    {
        void Mark(Element element);
        bool IsMarked(Element element);
        ElementFilter GetFilter();
    }
}
