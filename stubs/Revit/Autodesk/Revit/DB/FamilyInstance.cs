// Stand-in for the host (Revit API): an instance of a family type, held as an element, standing on its host if it has one.
using Autodesk.Revit.DB.Structure;

namespace Autodesk.Revit.DB
{
    public class FamilyInstance : Instance
    {
        public Element Host { get; set; }

        public ElementId LevelId { get; set; } = ElementId.InvalidElementId;

        public StructuralType StructuralType { get; set; }

        public FamilySymbol Symbol { get; set; }
    }
}
