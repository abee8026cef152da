// Stand-in for the host (Revit API): a parameter of a family document.
namespace Autodesk.Revit.DB
{
    public class FamilyParameter
    {
    }
}
