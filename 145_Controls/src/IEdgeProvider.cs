using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// ResetEdges is per document, while GetEdgesOfSurface is keyed only by surface id.
/// </summary>
internal interface IEdgeProvider
{
    void ResetEdges(Document doc);

    IList<PointSample> GetEdgesOfSurface(ElementId surfaceId);
}
