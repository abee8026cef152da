/*
 * Limits interactive picking to floors and topography surfaces.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;

namespace Terracing.Entities.Selections
{
    class SelectionFilters
    {
        public SelectionFilters() { }
        
        public class SourceElementsSelectionFilter : ISelectionFilter
        {
            public bool AllowElement(Element element)
            {
                bool floorsCatFilter = element is Floor;
                // TopographySurface is matched by type, not by category.
                bool topographySurfaceCatFilter = (element is Autodesk.Revit.DB.Architecture.TopographySurface);
                return floorsCatFilter || topographySurfaceCatFilter;
            }
            /// <summary>
            /// Returning false rejects every reference, so faces, edges and points cannot be
            /// picked, only whole elements.
            /// </summary>
            public bool AllowReference(Reference reference, XYZ position) => false;            
        }
    }
}
