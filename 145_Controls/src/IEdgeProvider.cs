using Autodesk.Revit.DB;

/// <summary>
/// ResetEdges is per document, while GetEdgesOfSurface is keyed only by surface id.
/// </summary>
internal interface IEdgeProvider
{
    void ResetEdges(Document doc);

    IList<PointSample> GetEdgesOfSurface(ElementId surfaceId);
}
