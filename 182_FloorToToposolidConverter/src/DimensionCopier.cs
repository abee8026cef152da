/*
 * Reads the dimension data attached to the source element and recreates those dimensions on the
 * receiver element in its document.
 */
using Autodesk.Revit.DB;
using EnvDimensionManager;

internal sealed class DimensionCopier : DimensionCopierBase
{
    public void CopyDimensions(Element source, Element receiver)
    {
        try
        {
            var dimensionsData = DimensionManager.GetAllDimensionsDataFromElements(source.Document,
                new System.Collections.Generic.List<ElementId> { source.Id });
            DimensionManager.CreateAllDimensionsIfPossibleOrReturnIds(receiver.Document, receiver, dimensionsData,
                false, 0);
        }
        catch 
        {
            // Any failure while reading or recreating ends the copy silently and leaves the
            // receiver as it is.
            return;
        }
      
    }
}
