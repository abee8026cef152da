/*
 * Mark sets a mark on a Revit element, and IsMarked reports whether an element carries it.
 */
using Autodesk.Revit.DB;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.SketchPlaneManagerNS.ExpandedWorkPlaneMarkStorageNS
{
    internal interface IExpandedWorkPlaneMarkStorage
    {
        void Mark(Element elem);

        bool IsMarked(Element elem);
    }
}
