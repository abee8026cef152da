// Stand-in for the host (Revit API): an instance of a family type placed in a document.
namespace Autodesk.Revit.DB
{
    public class FamilyInstance : Element
    {
        public Element Host { get; set; }

        public FamilySymbol Symbol { get; set; }
    }
}
