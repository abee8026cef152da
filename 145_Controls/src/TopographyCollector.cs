using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// Collects topography faces using the sketch editor, spatial index, element marker and cache it is
/// given.
/// </summary>
internal sealed class TopographyCollector : IFaceSelector
{
    readonly ISketchEditor sketchEditor;
    readonly IRTreeIndexer treeIndexer;
    readonly IElementMarker elementMarker;
    readonly ElementCache elementCache;
    /// <summary>
    /// The document handles are not set by the constructor and stay null until assigned later.
    /// </summary>
    UIDocument uiDocument;
    Document document;

    public TopographyCollector(ISketchEditor editor, IRTreeIndexer indexer, IElementMarker marker, ElementCache cache) : base()
    {
        sketchEditor = editor;
        treeIndexer = indexer;
        elementMarker = marker;
        elementCache = cache;
    }
}
