// Stand-in for the host (Revit API): a view of the model, held as an element.
namespace Autodesk.Revit.DB
{
    public class View : Element
    {
        public BoundingBoxXYZ CropBox { get; set; } = new BoundingBoxXYZ();

        public bool IsTemplate { get; set; }

        public XYZ Origin { get; set; } = XYZ.Zero;

        public XYZ RightDirection { get; set; } = XYZ.BasisX;

        public int Scale { get; set; } = 100;

        public SketchPlane SketchPlane { get; set; }

        public XYZ UpDirection { get; set; } = XYZ.BasisY;

        public XYZ ViewDirection { get; set; } = XYZ.BasisZ;

        public ViewType ViewType { get; set; } = ViewType.FloorPlan;
    }
}
