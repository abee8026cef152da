/*
 * Marks a Toposolid and deletes that mark, tests any Element for it, exposes an ElementFilter and
 * returns a unique id string for an element.
 */
using Autodesk.Revit.DB;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.ToposolidMarkStorageNS
{
    internal interface IToposolidMarkStorage
    {
        void Mark(Toposolid toposolid);

        bool IsMarked(Element elem);

        void DeleteMark(Toposolid toposolid);

        ElementFilter GetFilter();

        string GetUniqueId(Element elem);
    }
}
