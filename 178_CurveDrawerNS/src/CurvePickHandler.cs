/*
 * Runs an interactive pick session over Revit elements and reports which curve elements lie under
 * the cursor during it. Configure(Document) has to come first, because it stores the document and
 * the reference filter that every run uses. Each call to Configure(references, usePickObject)
 * builds a new PickProcessor. That processor forwards selection changes to EditingCurvesChanged
 * subscribers and to the reference executor. At the end of the run, the offset, modify options,
 * sample point and draw options are copied from the executor into the fields the getters read.
 * Settings from Configure(CurveDrawerManagerOptions) apply only to runs started after that call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using CurveDrawerNS.Misc;
using CurveDrawerNS.PublicClassesNS;
using Autodesk.Revit.UI.Selection;
using CurveDrawerNS.Entities.CurveElementManagerNS;
using WizardPickObjects.MultiPickObject;
using WizardPickObjects.MultiPickObject.Entities;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

/// <summary>
/// Provides methods for analysis
/// of elements under the cursor
/// </summary>
internal sealed class CurvePickHandler : IElementReferenceManager
{
    private readonly SelectionFilterFactory _selectionFilterFactory;
    private readonly IReferenceExecutor _referenceExecutor;
    private readonly ILineDrawer _lineDrawer;
    private readonly IDirectShapeManager _directShapeManager;

    private PickProcessor _pickProcessor;
    private double? _boundingBoxHeight;
    private CurveModifyOptions _curveModifyOptions;
    private XYZ _sample;
    private DrawOptions _drawOptions;
    private ISelectionFilter _elementSelectionFilter;
    private Document _doc;
    /// <summary>
    /// Holds the last list published to EditingCurvesChanged. It starts empty, so an empty first
    /// selection raises nothing.
    /// </summary>
    private IList<EnvCurveElement> _editingCurvesElements = new List<EnvCurveElement>();
    private CurveDrawerManagerOptions _curveDrawerManagerOptions;

    public CurvePickHandler(
        SelectionFilterFactory selectionFilterFactory,
        IReferenceExecutor referenceExecutor,
        ILineDrawer lineDrawer,
        IDirectShapeManager directShapeManager)
    {
        _selectionFilterFactory = selectionFilterFactory;
        _referenceExecutor = referenceExecutor;
        _lineDrawer = lineDrawer;
        _directShapeManager = directShapeManager;
    }

    public event Action<IList<EnvCurveElement>> EditingCurvesChanged;

    public void Configure(Document doc)
    {
        _doc = doc;

        _elementSelectionFilter = _selectionFilterFactory.CreateReferenceFilter();
    }

    private void CursorSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        // Each reference is mapped to its curve element before subscribers are told, and only
        // after that is the raw list passed to the executor.
        var editingElements = e.References.Select(CollectRefElement).ToList();
        OnCursorSelectionChanged(editingElements);
        _referenceExecutor.Execute(e.References);
    }

    private void OnCursorSelectionChanged(List<EnvCurveElement> editingElements)
    {
        // The event fires unless the previous list is empty and the new one has no items. Repeated
        // empty selections stay silent, but clearing after a non-empty selection is still
        // reported.
        var needUpdate = _editingCurvesElements.Any() || ListHelper.HasItems(editingElements);
        if (!needUpdate) return;
        _editingCurvesElements = editingElements;
        EditingCurvesChanged?.Invoke(editingElements);
    }

    public IList<Reference> Configure(IList<Reference> reference, bool usePickObject)
    {
        _referenceExecutor.Execute(usePickObject);  
        // The previous run's results are cleared first; if building or starting the processor
        // throws, the getters keep these defaults.
        _boundingBoxHeight = default;
        _sample = default;
        _drawOptions = DrawOptions.OneByOne;

        CacheElementSelectionFilter();

        _pickProcessor.Start(reference);
        
        // The finally block runs whether the selection returns or throws. It reads the chosen
        // values from the executor, cancels the guide curve and publishes an empty list, so
        // subscribers are cleared after every run.
        try
        {
            return _pickProcessor.GetSelectedElements();
        }
        finally
        {
            (_boundingBoxHeight, _curveModifyOptions) = _referenceExecutor.GetDiameterAndPlacement();
            _sample = _referenceExecutor.GetSelectedPoint();
            _drawOptions = _referenceExecutor.GetSelectedOption();
            _referenceExecutor.CancelHllGuideCurve();
            OnCursorSelectionChanged(new List<EnvCurveElement>());
        }
    }

    private void CacheElementSelectionFilter()
    {
        // The old processor is unsubscribed before it is replaced, so a discarded processor can no
        // longer call CursorSelectionChanged.
        if (_pickProcessor is not null)
        {
            _pickProcessor.SelectionChanged -= CursorSelectionChanged;
        }
        // Changes are rolled back after selection unless options were supplied with
        // RollbackChangesAfterSelection set to false.
        _pickProcessor = new PickProcessor(_doc,
            new PickProcessorOptions
            {
                PickObjectSelectionFilter = _elementSelectionFilter,
                RectangleSelectionFilter = _elementSelectionFilter,
                CloseAfterPickObjectSelection = PickProcessorOptions.ActionAfterSelection.StayActive,
                CloseAfterRectangleSelection = PickProcessorOptions.ActionAfterSelection.StayActive,
                UseDirectShapeCurvesIterating = true,
                IteratingOverElementsByTab = true,
                ObjectType = ObjectType.PointOnElement,
                UseSubTransactions = true,
                DefaultCurvesGraphicStyleId = _lineDrawer.ResolveStyle(LineStyle.Preview),
                RollbackChangesAfterSelection = _curveDrawerManagerOptions is null || _curveDrawerManagerOptions.RollbackChangesAfterSelection
            }, SelectionMode.Multiple);

        _pickProcessor.SelectionChanged += CursorSelectionChanged;
    }

    /// <summary>
    /// Returns the value captured at the end of the last run, or null before any run.
    /// </summary>
    public double? GetPendingOffset()
        => _boundingBoxHeight;

    public CurveModifyOptions GetCurveModifyOptions()
        => _curveModifyOptions;

    public XYZ GetSample()
        => _sample;

    public DrawOptions GetDrawOptions()
        => _drawOptions;

    public void Configure(bool value)
    {
        // Sets a static option on WizardPickObjectOptions, so it applies beyond this instance.
        WizardPickObjectOptions.SwitchToRectangleSelection = value;
    }

    public void Configure(Action<IList<EnvCurveElement>> handler)
    {
        EditingCurvesChanged += handler;
    }

    public void SubscribeElements(Action<IList<EnvCurveElement>> handler)
    {
        // Removes a handler that Configure(Action) added to EditingCurvesChanged.
        EditingCurvesChanged -= handler;
    }

    public void Configure(CurveDrawerManagerOptions options)
    {
        _curveDrawerManagerOptions = options;
    }

    private EnvCurveElement CollectRefElement(Reference r)
        => _directShapeManager.FindElement(r);
}    
