/*
 * Holds what a view edit tool draws on: sketch and segment editing, selection filters, a slab
 * shape splitter, the tool host, history tracking, a tool initializer, text resolution and the app
 * lifecycle. All nine are injected through the constructor and stored read-only. The topography
 * element wrapper and the three Revit handles are mutable working state.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class ViewEditTool : IPointGenerator
{
    readonly ISketchEditor sketchEditor;
    readonly ISelectionFilterFactory selectionFilterFactory;
    readonly ISlabShapeSplitter slabShapeSplitter;
    readonly IToolHost toolHost;
    readonly IHistoryTracker historyTracker;
    readonly IToolInitializer toolInitializer;
    readonly ITextResolver textResolver;
    readonly IAppLifecycle appLifecycle;
    readonly ISegmentEditor segmentEditor;
    /// <summary>
    /// Not assigned by the constructor; this field and the application, document and UI document
    /// handles below all start null.
    /// </summary>
    ITopoElementWrapper topoElement;
    UIApplication uiApplication;
    Document document;
    UIDocument uiDocument;

    /// <summary>
    /// Only stores the nine references and validates none of them.
    /// </summary>
    public ViewEditTool(ISketchEditor editor, ISelectionFilterFactory filterFactory, ISlabShapeSplitter splitter, IToolHost host, IHistoryTracker tracker, IToolInitializer initializer, ITextResolver resolver, IAppLifecycle lifecycle, ISegmentEditor segments) : base()
    {
        sketchEditor = editor;
        selectionFilterFactory = filterFactory;
        slabShapeSplitter = splitter;
        toolHost = host;
        historyTracker = tracker;
        toolInitializer = initializer;
        textResolver = resolver;
        appLifecycle = lifecycle;
        segmentEditor = segments;
    }
}
