// Stand-in for the host (Revit API): a loaded family.
namespace Autodesk.Revit.DB
{
    public class Family : Element
    {
    }
}
