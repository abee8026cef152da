// Stand-in for the host (Revit API): the type of a linked model, held as an element.
namespace Autodesk.Revit.DB
{
    public class RevitLinkType : ElementType
    {
    }
}
