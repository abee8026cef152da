using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// Handles one step of a slab edit preview for a Toposolid.
/// </summary>
internal sealed class SlabEditPreview : IStepHandler
{
    private readonly IElementProcessor elementProcessor;
    private readonly ContourStorage contourStorage;
    private readonly ElementResolver elementResolver;
    /// <summary>
    /// elementId, document and toposolid are null until a step sets them.
    /// </summary>
    private ElementId elementId;
    private Document document;
    private Toposolid toposolid;

    public SlabEditPreview(IElementProcessor elementProcessor, ContourStorage contourStorage, ElementResolver elementResolver)
    {
        this.elementProcessor = elementProcessor;
        this.contourStorage = contourStorage;
        this.elementResolver = elementResolver;
    }
}
