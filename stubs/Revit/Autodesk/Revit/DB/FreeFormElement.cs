// Stand-in for the host (Revit API): a free-form element of a family document.
namespace Autodesk.Revit.DB
{
    public class FreeFormElement : Element
    {
    }
}
