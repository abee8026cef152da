// Stand-in for the host (Revit API): a family type that instances are placed from.
namespace Autodesk.Revit.DB
{
    public class FamilySymbol : ElementType
    {
    }
}
