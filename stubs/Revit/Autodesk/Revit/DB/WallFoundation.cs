// Stand-in for the host (Revit API): a wall foundation (continuous footing) under one wall, held as an element.
namespace Autodesk.Revit.DB
{
    public class WallFoundation : Element
    {
        public WallFoundation()
        {
            Category = new Category(BuiltInCategory.OST_StructuralFoundation);
        }

        /// <summary>The wall the foundation carries.</summary>
        public ElementId WallId { get; set; } = ElementId.InvalidElementId;
    }
}
