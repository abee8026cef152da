using Autodesk.Revit.DB;

namespace FenriTro.Refactoring.UI
{
    /// <summary>
    /// Which elements the terrain tools take ground points beside.
    /// </summary>
    public static class ElementEarthExtensions
    {
        /// <summary>
        /// The element's id when its box meets the box of the search solid; null otherwise (no box,
        /// no solid).
        /// </summary>
        public static ElementId ElementIsValidToGetEarthPoints(this Element element, Solid solidForSearch)
        {
            var elementBox = element.get_BoundingBox(null);
            var searchBox = solidForSearch?.GetBoundingBox();
            if (elementBox == null || searchBox == null)
                return null;
            var searchOutline = new Outline(searchBox.Transform.OfPoint(searchBox.Min), searchBox.Transform.OfPoint(searchBox.Max));
            return new Outline(elementBox.Min, elementBox.Max).Intersects(searchOutline, 1e-9) ? element.Id : null;
        }
    }
}
