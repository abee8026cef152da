using Autodesk.Revit.DB;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.TriangulationColorDefinerNS
{
    /// <summary>
    /// The colour the triangulation preview is drawn in: the view's line override of the initial
    /// element when it has one, else the line colour of the new type's category, else black.
    /// </summary>
    internal class TriangulationColorDefiner : ITriangulationColorDefiner
    {
        public Color GetTriangulationColor(Document doc, ElementId viewId, ElementId newTypeId, ElementId initialElementId)
        {
            if (doc.GetElement(viewId) is View view && initialElementId != null && initialElementId != ElementId.InvalidElementId)
            {
                var overrideColor = view.GetElementOverrides(initialElementId).ProjectionLineColor;
                if (overrideColor.IsValid)
                {
                    return overrideColor;
                }
            }

            var categoryColor = doc.GetElement(newTypeId)?.Category?.LineColor;
            if (categoryColor != null && categoryColor.IsValid)
            {
                return categoryColor;
            }

            return new Color(0, 0, 0);
        }
    }
}
