// Stand-in for the host (Revit API): the element a 2D export is at.
namespace Autodesk.Revit.DB
{
    public class ElementNode
    {
        internal ElementNode(ElementId elementId)
        {
            ElementId = elementId;
        }

        public ElementId ElementId { get; }
    }
}
