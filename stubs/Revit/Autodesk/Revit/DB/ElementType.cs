// Stand-in for the host (Revit API): a type of elements (a family type, a wall type, ...).
namespace Autodesk.Revit.DB
{
    public class ElementType : Element
    {
        public string FamilyName { get; set; } = string.Empty;
    }
}
