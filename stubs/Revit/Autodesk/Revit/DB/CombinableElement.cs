// Stand-in for the host (Revit API): an element of a conceptual form that can be combined with others.
namespace Autodesk.Revit.DB
{
    public class CombinableElement : Element { }
}
