// Stand-in for the host (Revit API): a dimension, held as an element, with the references it measures between.
namespace Autodesk.Revit.DB
{
    public class Dimension : Element
    {
        public ReferenceArray References { get; set; } = new ReferenceArray();
    }
}
