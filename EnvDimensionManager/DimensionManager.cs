// The maker's dimension library: reads the dimensions that measure elements and redraws them on a replacing element.
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace EnvDimensionManager
{
    public static class DimensionManager
    {
        /// <summary>
        /// Draws each read dimension again with the receiver in place of the elements it measured.
        /// Returns the ids of the new dimensions.
        /// </summary>
        public static List<ElementId> CreateAllDimensionsIfPossibleOrReturnIds(Document document, Element receiver, List<object> dimensionsData, bool deleteOld, double tolerance)
        {
            var ids = new List<ElementId>();
            foreach (var (dimension, measured) in dimensionsData.OfType<(Dimension, List<ElementId>)>().Where(d => d.Item1.IsValidObject))
            {
                var references = new ReferenceArray();
                foreach (Reference reference in dimension.References)
                    references.Append(measured.Contains(reference.ElementId) ? new Reference(receiver) : reference);
                ids.Add(document.AddElement(new Dimension(dimension.View, (Line)dimension.Curve, references)).Id);
                if (deleteOld)
                    document.Delete(dimension.Id);
            }
            return ids;
        }

        public static List<object> GetAllDimensionsDataFromElements(Document document, ElementId elementId) =>
            GetAllDimensionsDataFromElements(document, new List<ElementId> { elementId });

        /// <summary>Each dimension of the document that measures any of the elements, with those elements.</summary>
        public static List<object> GetAllDimensionsDataFromElements(Document document, List<ElementId> elementIds) =>
            new FilteredElementCollector(document).OfClass(typeof(Dimension)).Cast<Dimension>()
                .Where(d => d.References.Cast<Reference>().Any(r => elementIds.Contains(r.ElementId)))
                .Select(d => (object)(d, elementIds.ToList())).ToList();
    }
}
