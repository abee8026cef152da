using Autodesk.Revit.DB;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.TriangulationColorDefinerNS
{
    /// <summary>
    /// The triangulation is drawn in the line colour the view gives the element: the initial
    /// element's own override, else the view's override of the category (of the new type, else of
    /// the initial element), else the category's line colour; black when none is set.
    /// </summary>
    internal class TriangulationColorDefiner : ITriangulationColorDefiner
    {
        public Color GetTriangulationColor(Document doc, ElementId viewId, ElementId newTypeId, ElementId initialElementId)
        {
            var view = doc.GetElement(viewId) as View;
            var initialElement = doc.GetElement(initialElementId);
            var category = doc.GetElement(newTypeId)?.Category ?? initialElement?.Category;

            if (view != null && initialElement != null)
            {
                var elementColor = view.GetElementOverrides(initialElementId).ProjectionLineColor;
                if (elementColor.IsValid) return elementColor;
            }

            if (view != null && category != null)
            {
                var categoryColor = view.GetCategoryOverrides(category.Id).ProjectionLineColor;
                if (categoryColor.IsValid) return categoryColor;
            }

            if (category?.LineColor != null && category.LineColor.IsValid) return category.LineColor;
            return new Color(0, 0, 0);
        }
    }
}
