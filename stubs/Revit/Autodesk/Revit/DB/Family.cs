// Stand-in for the host (Revit API): a loaded family, the element its types belong to.
namespace Autodesk.Revit.DB
{
    public class Family : Element
    {
    }
}
