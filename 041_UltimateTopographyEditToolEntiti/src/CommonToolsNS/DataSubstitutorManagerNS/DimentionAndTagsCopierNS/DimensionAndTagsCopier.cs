/*
 * Captures dimension and tag data attached to Revit elements and rebuilds it through
 * DimensionManager, either straight from one element to another or in two steps sharing one
 * dictionary keyed by element id, so GetDimensionFromElements must run before SetDimensionsBack,
 * with ResetDictionary clearing it between rounds.
 */
using Autodesk.Revit.DB;
using EnvDimensionManager;
using System.Collections.Generic;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.DataSubstitutorManagerNS.DimentionAndTagsCopierNS
{
    internal class DimensionAndTagsCopier:IDimensionAndTagsCopier
    {
        private Dictionary<ElementId, List<object>> _dict = new Dictionary<ElementId, List<object>>();

        public void Copy(Element sourceElem, Element destinationElem)
        {
            var dims = DimensionManager.GetAllDimensionsDataFromElements(sourceElem.Document,new List<ElementId>() { sourceElem.Id });

            // Dimensions are rebuilt in the destination element's own document, which may differ
            // from the source's.
            var (dimensions, tags, untaggedIndepTags) = DimensionManager.CreateAllDimensionsIfPossibleOrReturnIds(destinationElem.Document, destinationElem, dims);
        }

        public void ResetDictionary()
        {
            _dict = new Dictionary<ElementId, List<object>>();
        }
        public void GetDimensionFromElements(Document doc, IList<ElementId> ids)
        {
            foreach (var id in ids)
            {
                List<object> dims = DimensionManager.GetAllDimensionsDataFromElements(doc, id);
                // Dictionary.Add throws when an id is gathered twice without a reset.
                _dict.Add(id, dims);
            }
        }

        public void SetDimensionsBack(Document doc, IList<ElementId> ids)
        {
            foreach (var id in ids)
            {
                // Ids never gathered are skipped.
                if (_dict.ContainsKey(id))
                {
                    List<object> dims = _dict[id];
                    // A failure on one element is swallowed so the remaining ids are still
                    // processed.
                    try
                    {
                        var (dimensions, tags, untaggedIndepTags) = DimensionManager.CreateAllDimensionsIfPossibleOrReturnIds(doc, doc.GetElement(id), dims);
                    }
                    catch
                    {
                    }
                }
            }
        }
    }
}
