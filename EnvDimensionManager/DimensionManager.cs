using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace EnvDimensionManager
{
    /// <summary>
    /// The maker's dimension keeper: reads the dimensions that measure an element, and puts back on
    /// an element those of them that an edit has deleted.
    /// </summary>
    public static class DimensionManager
    {
        /// <summary>
        /// Puts back, measuring the element, each kept dimension that is no longer in the document;
        /// returns the ids of the dimensions made.
        /// </summary>
        public static List<ElementId> CreateAllDimensionsIfPossibleOrReturnIds(Document doc, Element element, List<object> dimensionsData, bool isOnlyReturnIds, double maxDistance)
        {
            var ids = new List<ElementId>();
            foreach (Dimension kept in dimensionsData.OfType<Dimension>().Where(d => !d.IsValidObject))
            {
                var references = new ReferenceArray();
                references.AddRange(kept.References.Select(r => r.ElementId == kept.References.First().ElementId ? new Reference(element) : r));
                Dimension made = isOnlyReturnIds ? kept : doc.AddElement(new Dimension { References = references });
                ids.Add(made.Id);
            }
            return ids;
        }

        /// <summary>
        /// The dimensions of the document that measure the element.
        /// </summary>
        public static List<object> GetAllDimensionsDataFromElements(Document doc, ElementId id) =>
            doc.Elements.OfType<Dimension>().Where(d => d.References.Any(r => r.ElementId == id)).Cast<object>().ToList();
    }
}
