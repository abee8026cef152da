// Stand-in for the host (Revit API): a tag of an element, placed in a view.
namespace Autodesk.Revit.DB
{
    public class IndependentTag : Element
    {
    }
}
