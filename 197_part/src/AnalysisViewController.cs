/*
 * Bridges the analysis window to a Revit direct-context renderer for a topography triangulation.
 * Attach reads the active document and creates the renderer, and every other call is a no-op until
 * then, because each one goes through a null-conditional on the renderer. Most display calls
 * rebuild the renderer's view caches before changing its state. Point changes reported by the
 * renderer travel back through one private forwarder to whatever handlers are registered here.
 */
#region Namespaces

using System;
using System.Collections.Generic;
using ColorAnalyseCommonSchemas.Entities.RevitWindowsNS.AnalysWindowNS.MVVM.ViewModel;
using ColorAnalyseCommonSchemas.Misc;
using MeshProcessing.CGAL;
using UltimateTopographyEditTool.Common.EnumsNS;
using Autodesk.Revit.DB;
using MeshProcessing.Entities.DirectContextVisualisatorNS;
using Autodesk.Revit.UI;

#endregion

internal sealed class AnalysisViewController : IVisualizationHost
{
    /// <summary>
    /// Supplies the triangle converter that HighlightElement passes to the renderer.
    /// </summary>
    private readonly ModelContext _mainProvider;
    /// <summary>
    /// Null before Attach and after Detach, which is why every use is null-conditional.
    /// </summary>
    private TopographyDirectContextRenderer _directContextRevisualiser;
    private Document _document;
    /// <summary>
    /// Multicast delegate holding the external point-change handlers; it is null when none are
    /// registered.
    /// </summary>
    private Action<IList<XYZ>> _previewWorkingAreasChanged;

    public AnalysisViewController(ModelContext mainProvider)
    {
        _mainProvider = mainProvider;
    }
    

    #region Event

    public void SetPointsCallback(Action<IList<XYZ>> handler)
    {
        // Adds the handler to the multicast list; the same handler added twice is invoked twice.
        _previewWorkingAreasChanged += handler;
    }

    public void RegisterPointsHandler(Action<IList<XYZ>> handler)
    {
        // Removes one registration of the handler; removing a handler that is not registered
        // changes nothing.
        _previewWorkingAreasChanged -= handler;
    }
    

    #endregion Event

    public void Attach(UIApplication application)
    {
        _document = application.ActiveUIDocument.Document;
        _directContextRevisualiser = new TopographyDirectContextRenderer(_document);

        // The renderer holds the private forwarder rather than the delegate field, so handlers
        // added or removed after Attach still take effect, since the field is read at each call.
        _directContextRevisualiser.SubscribePointsChanged(CallPreviewWorkingAreasChanged);
    }

    private void CallPreviewWorkingAreasChanged(IList<XYZ> points)
    {
        // The null-conditional lets the renderer report points when no handler is registered.
        _previewWorkingAreasChanged?.Invoke(points);
    }

    public void Detach()
    {
        // Caches are rebuilt before the buffers are cleared; the renderer is then unsubscribed and
        // dropped, so a later Attach starts with a new renderer.
        RefreshCaches();

        _directContextRevisualiser?.ClearBuffers();
        _directContextRevisualiser?.UnsubscribePointsChanged(CallPreviewWorkingAreasChanged);
        _directContextRevisualiser = null;
    }

    public void ShowTriangulation(ConstrainedDelaunayTriangulation dst)
    {
        RefreshCaches();

        _directContextRevisualiser?.UpdateTriangulation(dst);
    }

    private void RefreshCaches()
    {
        _directContextRevisualiser?.RebuildViewCaches();
    }

    public IList<MultiCachedBuffer> GetCachedBuffers(View view)
    {
        RefreshCaches();

        // Returns null, not an empty list, when Attach has not run.
        return _directContextRevisualiser?.GetBuffersForView(view);
    }

    public void ShowTriangulationWithItems(ConstrainedDelaunayTriangulation dst,
        IList<ValueRange> minMaxAvgZs)
    {
        RefreshCaches();

        _directContextRevisualiser?.UpdateTriangulation(dst, minMaxAvgZs);
    }

    public void SetVisible(bool toVisualise)
    {
        RefreshCaches();

        _directContextRevisualiser?.SetShowOverlay(toVisualise);
    }

    public void SetBufferType(BufferType bufferType)
    {
        RefreshCaches();

        _directContextRevisualiser?.MarkBufferDirty(bufferType);
    }

    public void SetBufferVisibility(BufferType bufferType, bool value)
    {
        RefreshCaches();

        _directContextRevisualiser?.SetBufferEnabled(bufferType, value);
    }

    /// <summary>
    /// Unlike most display calls, this one and the two below do not rebuild the view caches first.
    /// </summary>
    public void HighlightElement(ElementId elementId)
    {
        _directContextRevisualiser?.SetOwnerElementIds(elementId, _mainProvider.GetTriangleConverter());
    }

    public void SetAnalysisType(AnalysType type)
    {
        _directContextRevisualiser?.SetAnalysisType(type);
    }

    public void SetRange(EnvRangeSchema dataPoints)
    {
        _directContextRevisualiser?.ApplyRangeSchema(dataPoints);
    }
}
