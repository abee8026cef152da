// Stand-in for the host (Revit API): a family type.
namespace Autodesk.Revit.DB
{
    public class FamilySymbol : ElementType
    {
    }
}
