/*
 * Gathers the services a selection run draws on: selection filters, face lookup and analysis, an
 * R-tree index, sketch editing, tool hosting, events, an element cache and highlighting. Each one
 * is injected through the constructor and stored read-only. The UI document and document fields
 * are mutable working state that the constructor does not set.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class SelectionPipeline : IUIRunner
{
    readonly ISelectionFilterFactory selectionFilterFactory;
    readonly IFaceProvider faceProvider;
    readonly IRTreeIndexer treeIndexer;
    readonly ISketchEditor sketchEditor;
    readonly IFaceAnalyzer faceAnalyzer;
    readonly IToolHost toolHost;
    readonly EventService eventService;
    readonly ElementCache elementCache;
    readonly IElementHighlighter elementHighlighter;
    /// <summary>
    /// Not assigned by the constructor; both start null.
    /// </summary>
    UIDocument uiDocument;
    Document document;

    /// <summary>
    /// Only stores the nine references; it checks none for null and calls none of them.
    /// </summary>
    public SelectionPipeline(ISelectionFilterFactory filterFactory, IFaceProvider provider, IRTreeIndexer indexer, ISketchEditor editor, IFaceAnalyzer analyzer, IToolHost host, EventService events, ElementCache cache, IElementHighlighter highlighter) : base()
    {
        selectionFilterFactory = filterFactory;
        faceProvider = provider;
        treeIndexer = indexer;
        sketchEditor = editor;
        faceAnalyzer = analyzer;
        toolHost = host;
        eventService = events;
        elementCache = cache;
        elementHighlighter = highlighter;
    }
}
