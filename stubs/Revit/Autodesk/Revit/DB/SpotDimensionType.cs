// Stand-in for the host (Revit API): a type of spot dimensions; its style tells elevations from the other kinds.
namespace Autodesk.Revit.DB
{
    public class SpotDimensionType : ElementType
    {
        public DimensionStyleType StyleType { get; set; }
    }
}
