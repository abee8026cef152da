/*
 * Holds one topography element's id, set in the constructor and read-only from outside.
 */
using Autodesk.Revit.DB;

namespace UltimateTopographyEditTool.Entities.MainSelectionProviderNS
{
    internal class InClassName
    {
        public InClassName(ElementId topoElementId)
        {
            TopoElementId = topoElementId;
        }

        public ElementId TopoElementId { get; private set; }
    }
}
