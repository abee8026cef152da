/*
 * Lets the user pick a straight line or arc as an alignment reference, then repeatedly pick curve
 * elements to align to it, each alignment in its own transaction. Consume calls SelectAlignLine
 * first, which wires a mouse hook, a Tab-key input session, selection-filter cursor handlers and a
 * live preview callback. It then asks Revit to pick a point on an element, reduces the registry's
 * curves to a single line or arc, and unwires everything in its finally block. Each later pass
 * shows that reference as a guide, picks a target, and has Align transform the affected
 * DirectShapes, remove reported elements and raise a change event. The _isIner flag is shared
 * between the mouse hook's Finished handler and SelectAlignLine's catch, so an interrupted pick
 * can still yield a reference.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;

using CurveDrawerNS.Entities.CurveElementManagerNS;
using CurveDrawerNS.Entities.MultilangManagerNS;
using CurveDrawerNS.Entities.SelectionProviderNS;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

internal sealed class CurveAlignCommand : IReferenceConsumer
{
    /// <summary>
    /// Takes the document and the selection from the application and the services from the
    /// drawer's container.
    /// </summary>
    public CurveAlignCommand(UIApplication uiApplication)
    {
        // The active document, UI document and selection are read once here, so the command stays
        // bound to whichever document was active when it was built.
        this._uiapp = uiApplication;
        this._pluginHost = ServiceLocator.Get<IPluginHost>();
        this._uiDocSelector = uiApplication.ActiveUIDocument.Selection;
        this._drawingContextServer = ServiceLocator.Get<IDrawingContextServer>();
        this._selectionController = ServiceLocator.Get<SelectionFilterFactory>();
        this._overlayController = ServiceLocator.Get<OverlayController>();
        this._curveEventRegistry = ServiceLocator.Get<ICurveEventRegistry>();
        this._inputHandler = ServiceLocator.Get<IInputHandler>();
        this._mouseHookService = ServiceLocator.Get<MouseHookService>();
        this._policyManager = ServiceLocator.Get<ICurveTypeSelector>();
        this._workflow = ServiceLocator.Get<IWorkflow>();
        this._uiDoc = uiApplication.ActiveUIDocument;
        this._doc = uiApplication.ActiveUIDocument.Document;
        this._directShapeManager = ServiceLocator.Get<IDirectShapeManager>();
        this._elementRemover = ServiceLocator.Get<IElementRemover>();
        this._toolConfigurator = ServiceLocator.Get<IToolConfigurator>();
        this._changeNotifier = ServiceLocator.Get<ChangeNotifier>();
        this._alignTransformCalculator = ServiceLocator.Get<AlignTransformCalculator>();
        this._localizedStrings = ServiceLocator.Get<ILocalizedStrings>();
        this._translator = ServiceLocator.Get<IMultiLangTranslator>();
    }

    private readonly UIApplication _uiapp;
    private readonly IPluginHost _pluginHost;
    private readonly Autodesk.Revit.UI.Selection.Selection _uiDocSelector;
    private readonly IDrawingContextServer _drawingContextServer;
    private readonly SelectionFilterFactory _selectionController;
    private readonly OverlayController _overlayController;
    private readonly ICurveEventRegistry _curveEventRegistry;
    private readonly IInputHandler _inputHandler;
    private readonly MouseHookService _mouseHookService;
    /// <summary>
    /// Set true only by TakeAlignCurvePreSelection and cleared before each reference pick; when
    /// true, an exception ending the pick still returns the registry's curve instead of null.
    /// </summary>
    private bool _isIner;
    private readonly ICurveTypeSelector _policyManager;
    private readonly IWorkflow _workflow;
    private readonly UIDocument _uiDoc;
    private readonly Document _doc;
    private readonly IDirectShapeManager _directShapeManager;
    private readonly IElementRemover _elementRemover;
    private readonly IToolConfigurator _toolConfigurator;
    private readonly ChangeNotifier _changeNotifier;
    private readonly AlignTransformCalculator _alignTransformCalculator;
    private readonly ILocalizedStrings _localizedStrings;
    private readonly IMultiLangTranslator _translator;

    public void Consume(IList<Reference> referenceList)
    {
        var alignLine = SelectAlignLine();

        if (alignLine == null)
            return;

        // The same reference line is reused on every pass. The loop ends when the target pick
        // returns null (cancel, error or a reference that is neither line nor arc) or once the
        // plugin host reports it is no longer running.
        while (true)
        {
            var alignTarget = SelectAlignTarget(alignLine);

            if (alignTarget == null)
                break;

            Align(alignLine, alignTarget);

            if (!_pluginHost.IsRunning())
            {
                break;
            }
        }
    }

    /// <summary>
    /// The transform comes from the reference curve and the target's curve. The batch builder then
    /// yields primary and secondary (element, new curve) pairs, and each DirectShape is rewritten
    /// with its new curve. Complete and the change event run only after a successful commit.
    /// </summary>
    void Align(Curve alignLine, Reference reference)
    {
        var transform = _alignTransformCalculator.GetTMatr(_doc, alignLine, _directShapeManager.FindCurve(reference));

        var curveArgsList = new List<CurvesChangedArgs>();

        using (Transaction tx = new Transaction(_doc))
        {
            tx.Start(CurveDrawerNS.Langs.MultiLang.GetMsg(MultiLangKey.MsgModifyCurve));

            var collectEnvCurveResult = new CurveBatchBuilder(_doc, new List<Reference>() { reference }).CollectEnvCurve(transform);

            List<(Element, Curve)> editCurveList =
                collectEnvCurveResult.GetPrimaryPairs().Concat(collectEnvCurveResult.GetSecondaryPairs()).ToList();

            foreach (var item in editCurveList)
            {
                var element = item.Item1;
                var editedCurve = item.Item2;

                EnvCurveElement curveElement = _directShapeManager.FindElement(new Reference(element));

                // Read before UpdateShape so the change event carries the curve as it was before
                // this edit.
                var originalCurve = curveElement.OriginalCurve;

                _directShapeManager.UpdateShape(element as DirectShape, editedCurve);

                curveArgsList.Add(new CurvesChangedArgs(curveElement, originalCurve, editedCurve));
            }

            // Elements the batch reports for removal are deleted inside the same transaction as
            // the shape edits, so both are committed together.
            IList<ElementId> removedElementIds = collectEnvCurveResult.GetElementIds();

            if (removedElementIds.Any())
            {
                _elementRemover.RemoveElements(_doc, removedElementIds);
            }

            // A failed commit returns before Complete and RaiseCurvesChanged, so listeners receive
            // no change for this pass.
            if (tx.Commit() != TransactionStatus.Committed)
                return;
        }

        _toolConfigurator.Complete();
        _changeNotifier.RaiseCurvesChanged(curveArgsList);
    }

    /// <summary>
    /// Returns null when the reference cannot be adjusted or the pick ends in an exception. The
    /// guide shows the extended line or full circle in dimension style while the user picks, and
    /// the finally block hides it and clears the strings on every exit path.
    /// </summary>
    private Reference SelectAlignTarget(Curve alignLine)
    {
        Curve adjustedCurve = AdjustAlignLine(alignLine);

        if (adjustedCurve == null)
            return null;

        CurveShape guideShape = new CurveShape(_uiapp);

        try
        {
            _localizedStrings.Reset();

            guideShape.ApplyLineStyle(CurveDrawerNS.Misc.LineStyle.Dimension, true);
            guideShape.Regenerate(new List<Curve>() { adjustedCurve }, null);
            guideShape.Activate();

            ISelectionFilter selectFilter = _selectionController.CreateCurveFilter(_uiapp, alignLine);
            string prompt = _translator.Translate2(MultiLangKey.MsgSelectEntityToAlign);

            return _uiDocSelector.PickObject(ObjectType.Element, selectFilter, prompt);
        }
        catch
        {
            // Any exception from PickObject, including a user cancel, is treated as no target,
            // which ends the loop in Consume.
            return null;
        }
        finally
        {
            _localizedStrings.Clear();
            guideShape.Deactivate();
        }
    }

    /// <summary>
    /// Only Line and Arc are handled; any other curve type gives null, which SelectAlignTarget
    /// turns into a null target.
    /// </summary>
    private Curve AdjustAlignLine(Curve selectedCur)
    {
        if (selectedCur as Line != null)
        {
            return ExtendLine(selectedCur as Line);
        }
        else if (selectedCur as Arc != null)
        {
            return UnboundArc(selectedCur as Arc);
        }

        return null;
    }

    /// <summary>
    /// Works on a clone so the caller's arc stays bound; the unbound copy represents the whole
    /// circle the arc lies on.
    /// </summary>
    private Curve UnboundArc(Arc selectedArc)
    {
        Curve adjustedCurve = selectedArc.Clone();
        adjustedCurve.MakeUnbound();

        return adjustedCurve;
    }

    /// <summary>
    /// Pushes each end 1000 internal units outward along the unit direction. For example, a line
    /// from (0,0,0) to (10,0,0) becomes one from (-1000,0,0) to (1010,0,0).
    /// </summary>
    private Curve ExtendLine(Line selectedLine)
    {
        XYZ result1 = selectedLine.GetEndPoint(0) - (selectedLine.Direction * 1000);
        XYZ result2 = selectedLine.GetEndPoint(1) + (selectedLine.Direction * 1000);

        Curve adjustedCurve = Line.CreateBound(result1, result2);

        return adjustedCurve;
    }

    /// <summary>
    /// 정렬 기준이 될 곡선을 선정하는 함수
    /// </summary>
    /// <returns></returns>
    private Curve SelectAlignLine()
    {
        // The filter is built inverted, so planting and site elements fail the predicate and
        // cannot be picked as the reference.
        var categoryFilter = new ElementMulticategoryFilter(
            new List<BuiltInCategory>() { BuiltInCategory.OST_Planting, BuiltInCategory.OST_Site }, true);

        Func<Element, bool> elementPredicate = element => categoryFilter.PassesFilter(element);

        ElementSelectionFilter selectFilter = _selectionController.CreateElementSelectionFilter(_uiapp, elementPredicate, true);

        InputSession inputSession = new InputSession(new List<ArrowKey>() { ArrowKey.Tab }, _uiapp.MainWindowHandle.ToInt64());

        // Setup order: register the registry, start the input session, turn rendering on, hook
        // mouse moves and cursor handlers, activate the hook, show the overlay, then block in
        // PickObject. The finally block undoes these steps.
        try
        {
            _curveEventRegistry.Register(true);
            _curveEventRegistry.Configure(false);

            inputSession.Begin();
            inputSession.Attach(new Action(_curveEventRegistry.ConfirmOffset));

            _drawingContextServer.Render(true);
            _drawingContextServer.SetDisplayOn();

            _inputHandler.HandleInput();

            _mouseHookService.PointChanged += new Action<System.Drawing.Point>(_inputHandler.HandleInput);
            _mouseHookService.Finished += new Action(TakeAlignCurvePreSelection);

            selectFilter.AddCursorHandler(new Action<Reference>(_curveEventRegistry.Configure));
            selectFilter.AddCursorHandler(new Action(_inputHandler.SetCallback));

            _inputHandler.HandleInput(new Action(_curveEventRegistry.Reset));
            _inputHandler.HandleInput(new Action(selectFilter.ResetState));

            _curveEventRegistry.Configure(new Action<IList<Curve>, double?>(DrawAlignLinePreview));

            _mouseHookService.Activate();

            inputSession.Attach();

            // Cleared before the pick so a true left from an earlier run cannot make the catch
            // return a stale curve.
            _isIner = false;

            _overlayController.Show();

            _localizedStrings.Reset();

            string prompt = _translator.Translate2(MultiLangKey.MsgSelectReferenceToAlign);

            // The picked reference itself is discarded; the reference line is taken from the
            // curves the registry holds when the pick ends.
            _uiDocSelector.PickObject(ObjectType.PointOnElement, selectFilter, prompt);

            var selectedCurveList = _curveEventRegistry.OrderedUpdatedRevitDashed();

            return SelectProperAlignLine(selectedCurveList);
        }
        catch
        {
            // If the mouse hook took a pre-selection, the exception that ended the pick still
            // yields a curve. Otherwise, when the policy is in Modify mode with the Align type, it
            // is switched back to CurveSelection before returning null.
            if (_isIner)
            {
                var selectedCurveList = _curveEventRegistry.OrderedUpdatedRevitDashed();
                return SelectProperAlignLine(selectedCurveList);
            }

            if (_policyManager.GetModifyMode().Equals(ModifyMode.Modify) && _policyManager.GetModifyType().Equals(CurveDrawerNS.Misc.ModifyType.Align))
            {
                _policyManager.Apply(ModifyMode.CurveSelection);
            }

            return null;
        }
        finally
        {
            _drawingContextServer.Render(false);
            _curveEventRegistry.Register(false);

            _localizedStrings.Clear();

            _overlayController.Hide();

            // Unsubscribing with new delegate instances works because C# delegate equality
            // compares target and method, not the instance.
            _mouseHookService.Finished -= new Action(TakeAlignCurvePreSelection);

            inputSession.Detach();
            inputSession.End();
            inputSession.Detach(new Action(_curveEventRegistry.ConfirmOffset));

            _drawingContextServer.Deactivate();
            _drawingContextServer.Render(new List<Curve>());

            _mouseHookService.Deactivate();

            _curveEventRegistry.Register(new Action<IList<Curve>, double?>(DrawAlignLinePreview));

            _mouseHookService.PointChanged -= new Action<System.Drawing.Point>(_inputHandler.HandleInput);

            selectFilter.RemoveCursorHandler(new Action(_inputHandler.SetCallback));

            _inputHandler.SetCallback(new Action(_curveEventRegistry.Reset));

            selectFilter.RemoveCursorHandler(new Action<Reference>(_curveEventRegistry.Configure));

            _uiDoc.UpdateAllOpenViews();
        }
    }

    /// <summary>
    /// Registry callback for hovered curves. It draws the registry's dashed curves only when the
    /// hover resolves to exactly one line or arc; otherwise it renders an empty list, which clears
    /// the preview.
    /// </summary>
    private void DrawAlignLinePreview(IList<Curve> curveList, double? scale)
    {
        Curve alignLine = SelectProperAlignLine(curveList);

        IList<Curve> previewCurves = alignLine == null
            ? new List<Curve>()
            : _curveEventRegistry.OrderedUpdatedDashed();

        _drawingContextServer.Render(previewCurves);
    }

    private Curve SelectProperAlignLine(IList<Curve> curveList)
    {
        // Exactly one curve is required: an empty list or, say, two curves under the cursor gives
        // null and no preview.
        if (curveList.Count != 1)
            return null;

        Curve result = curveList.FirstOrDefault();

        if (result as Line != null || result as Arc != null)
        {
            return result;
        }

        return null;
    }

    /// <summary>
    /// Runs when the mouse hook raises Finished. It exits if the host's Configure returns true for
    /// the cursor position or the registry has no curves; otherwise it marks a pre-selection and
    /// starts the workflow.
    /// </summary>
    void TakeAlignCurvePreSelection()
    {
        if (_pluginHost.Configure(System.Windows.Forms.Cursor.Position))
            return;

        var curveList = _curveEventRegistry.OrderedUpdatedRevitDashed();

        if (!curveList.Any())
        {
            return;
        }

        _isIner = true;
        _workflow.Start();
    }
}
