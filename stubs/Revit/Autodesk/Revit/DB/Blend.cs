// Stand-in for the host (Revit API): a blend form of a family document.
namespace Autodesk.Revit.DB
{
    public class Blend : Element
    {
    }
}
