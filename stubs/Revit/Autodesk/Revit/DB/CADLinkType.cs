// Stand-in for the host (Revit API): the type of a linked or imported CAD drawing, held as an element.
namespace Autodesk.Revit.DB
{
    public class CADLinkType : ElementType
    {
    }
}
