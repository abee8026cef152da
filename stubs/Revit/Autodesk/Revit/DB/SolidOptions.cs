// Stand-in for the host (Revit API): the material and style a created solid gets.
namespace Autodesk.Revit.DB
{
    public class SolidOptions
    {
        public SolidOptions(ElementId materialId, ElementId graphicsStyleId)
        {
            MaterialId = materialId;
            GraphicsStyleId = graphicsStyleId;
        }
        public ElementId GraphicsStyleId { get; }
        public ElementId MaterialId { get; }
    }
}
