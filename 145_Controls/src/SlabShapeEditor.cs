using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// Toposolid handler; the document field is not set by the constructor.
/// </summary>
internal sealed class SlabShapeEditor : IToposolidHandler
{
    private readonly IElementProcessor _ElementProcessor;   
    private readonly IToposolidResolver _ToposolidResolver;
    private readonly ElementResolver _ElementResolver;
    private Document _Doc;
    public SlabShapeEditor(IElementProcessor elementProcessor, IToposolidResolver toposolidResolver, ElementResolver elementResolver)
    {                   
        _ElementProcessor = elementProcessor;     
        _ToposolidResolver = toposolidResolver;
        _ElementResolver = elementResolver;
    }
}
