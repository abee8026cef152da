// Stand-in for the host (Revit API): the base of every piece of geometry.
namespace Autodesk.Revit.DB
{
    public abstract class GeometryObject
    {
        public ElementId GraphicsStyleId { get; set; } = ElementId.InvalidElementId;

        public int Id { get; set; } = -1;

        public bool IsElementGeometry { get; set; }

        public bool IsValidObject => true;
    }
}
