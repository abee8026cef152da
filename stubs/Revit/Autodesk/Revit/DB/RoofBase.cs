// Stand-in for the host (Revit API): a roof, held as an element, with its type and its slab shape.
namespace Autodesk.Revit.DB
{
    public class RoofBase : HostObject
    {
        public RoofType RoofType => Document?.GetElement(GetTypeId()) as RoofType;

        public SlabShapeEditor SlabShapeEditor => GetSlabShapeEditorOfHost();
    }
}
