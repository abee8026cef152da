// Stand-in for the host (Revit API): a phase of the project, held as an element.
namespace Autodesk.Revit.DB
{
    public class Phase : Element
    {
    }
}
