// Stand-in for the host (Revit API): an instance of a family type, held as an element.
using Autodesk.Revit.DB.Structure;

namespace Autodesk.Revit.DB
{
    public class FamilyInstance : Element
    {

        public StructuralType StructuralType { get; set; }

        public FamilySymbol Symbol { get; set; }
    }
}
