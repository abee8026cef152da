/*
 * Moves dimension data between Revit elements through the dimension manager. CopyDimensions reads
 * the dimension data of one source element and recreates it on a new element at once. For batches,
 * CacheDimensions stores the data per element id. GroupElements later recreates it for each
 * requested id found in that cache, and ClearDimensions empties the cache between runs.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class DimensionCopier : IElementLinker2
{
    private Dictionary<ElementId, List<object>> _elIdsAndDimensions = new Dictionary<ElementId, List<object>>();
    
    public void CopyDimensions(Element sourceElement,Element newElement)
    {
        var dims = EnvDimensionManager.DimensionManager.GetAllDimensionsDataFromElements(sourceElement.Document, new List<ElementId>() { sourceElement.Id });
        EnvDimensionManager.DimensionManager.CreateAllDimensionsIfPossibleOrReturnIds(
            newElement.Document, newElement, dims, false, 100d);
    }
    
    public void ClearDimensions()
    {
        _elIdsAndDimensions = new Dictionary<ElementId, List<object>>();
    }

    public void CacheDimensions(Document doc, IList<ElementId> idsInView)
    {
        foreach (var valId in idsInView)
        {
            var allDims = EnvDimensionManager.DimensionManager.GetAllDimensionsDataFromElements(
                doc,
                valId);
            // Dictionary.Add throws on an id that is already cached, so ClearDimensions must run
            // before the same ids are cached again.
            _elIdsAndDimensions.Add(valId, allDims);
        }
    }

    public void GroupElements(Document doc, IList<ElementId> idsToRedimension)
    {
        foreach (var elIdstoDim in idsToRedimension)
        {
            if(_elIdsAndDimensions.ContainsKey(elIdstoDim))
            {
                var allDims = _elIdsAndDimensions[elIdstoDim];
                // Any failure for one element is swallowed, so the remaining ids are still
                // processed and that element simply gets no recreated dimensions.
                try
                {
                    EnvDimensionManager.DimensionManager.CreateAllDimensionsIfPossibleOrReturnIds(
                        doc, doc.GetElement(elIdstoDim), allDims, false, 100d);
                }
                catch
                {
                    
                }
            }
        }
    }
}
