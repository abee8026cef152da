// Stand-in for the host (Revit API): one layer of a compound structure.

namespace Autodesk.Revit.DB
{
    public class CompoundStructureLayer
    {
        public CompoundStructureLayer() { }

        public CompoundStructureLayer(double width, MaterialFunctionAssignment function, ElementId materialId)
        {
            Width = width;
            Function = function;
            MaterialId = materialId;
        }

        public MaterialFunctionAssignment Function { get; set; }

        public MaterialFunctionAssignment LayerFunction => Function;

        public int LayerId { get; internal set; }

        public ElementId MaterialId { get; set; } = ElementId.InvalidElementId;

        public double Width { get; set; }
    }
}
