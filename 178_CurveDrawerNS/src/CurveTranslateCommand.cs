/*
 * Moves a set of curve elements by a vector the user picks with the mouse, previewing the move
 * live. SelectReferences stores the document and selection, pauses and resets the session manager,
 * gets the vector and then applies it. The vector is picked inside a transaction that is always
 * rolled back; it exists only so the source elements can be hidden in the active view while
 * previews are shown. On each mouse move, DrawMovedCurveList translates from the start point to
 * the cursor through CurveBatchBuilder and redraws two previews. MoveMultiSelection then repeats
 * the collection in a real transaction and raises change notifications only after the commit.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;

using CurveDrawerNS.Entities.Common.ViewNavigatorNS;
using CurveDrawerNS.Entities.MultilangManagerNS;
using CurveDrawerNS.Entities.SelectionProviderNS;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

internal sealed class CurveTranslateCommand : IReferenceSelector
{
    private readonly SessionManager2 _sessionManager;
    private readonly IPointConverter _pointConverter;
    private readonly IViewProjector _viewProjector;
    private readonly IDirectShapeManager _directShapeManager;
    private readonly IReferenceExecutor _referenceExecutor;
    private readonly MouseHookService _mouseHookService;
    private readonly IViewNavigator _viewNavigator;
    private readonly IElementRemover _elementRemover;
    private readonly IToolConfigurator _toolConfigurator;
    private readonly IPluginHost _pluginHost;
    private readonly ChangeNotifier _changeNotifier;

    /// <summary>
    /// Assigned by InitializeDocument on every SelectReferences call rather than in the
    /// constructor, so members using them depend on that call running first.
    /// </summary>
    private Document _doc;
    private Autodesk.Revit.UI.Selection.Selection _uiSelection;
    private UIApplication _uiapp;
    private UIDocument _uiDoc;

    public CurveTranslateCommand(
        SessionManager2 sessionManager,
        IPointConverter pointConverter,
        IViewProjector viewProjector,
        IDirectShapeManager directShapeManager,
        IReferenceExecutor referenceExecutor,
        MouseHookService mouseHookService,
        IViewNavigator viewNavigator,
        IElementRemover elementRemover,
        IToolConfigurator toolConfigurator,
        IPluginHost pluginHost,
        ChangeNotifier changeNotifier)
    {
        _sessionManager = sessionManager;
        _pointConverter = pointConverter;
        _viewProjector = viewProjector;
        _directShapeManager = directShapeManager;
        _referenceExecutor = referenceExecutor;
        _mouseHookService = mouseHookService;
        _viewNavigator = viewNavigator;
        _elementRemover = elementRemover;
        _toolConfigurator = toolConfigurator;
        _pluginHost = pluginHost;
        _changeNotifier = changeNotifier;
    }

    public void SelectReferences(UIApplication uiapp, IList<Reference> referenceList)
    {
        InitializeDocument(uiapp);

        // An empty list returns before the session manager is paused, leaving its state untouched.
        if (!referenceList.Any())
            return;

        SetDisable();

        XYZ moveDistanceVector = SelectMoveMultiSelectionDistanceVector(referenceList);

        // Null means the start point or source preview could not be built or the pick ended in an
        // exception; nothing is moved.
        if (moveDistanceVector == null)
            return;

        MoveMultiSelection(referenceList, moveDistanceVector);
    }

    /// <summary>
    /// Unlike alignment, secondary pairs come before primary ones. Each change record takes the
    /// current curve from GetCurve before UpdateShape overwrites it, so the event holds before and
    /// after curves.
    /// </summary>
    private void MoveMultiSelection(IList<Reference> referenceList, XYZ moveDistanceVector)
    {
        Transform transform = Transform.CreateTranslation(moveDistanceVector);

        var curveArgsList = new List<CurvesChangedArgs>();

        using (Transaction tx = new Transaction(_doc))
        {
            tx.Start(CurveDrawerNS.Langs.MultiLang.GetMsg(MultiLangKey.MsgModifyCurve));

            var collectEnvCurveResult = new CurveBatchBuilder(_doc, referenceList).CollectEnvCurve(transform);

            List<(Element, Curve)> editCurveList =
                collectEnvCurveResult.GetSecondaryPairs().Concat(collectEnvCurveResult.GetPrimaryPairs()).ToList();

            foreach (var item in editCurveList)
            {
                curveArgsList.Add(new CurvesChangedArgs(
                    _directShapeManager.FindElement(new Reference(item.Item1)),
                    _directShapeManager.GetCurve(item.Item1.Id),
                    item.Item2));

                _directShapeManager.UpdateShape(item.Item1 as DirectShape, item.Item2);
            }

            IList<ElementId> removedElementIds = collectEnvCurveResult.GetElementIds();

            if (removedElementIds.Any())
            {
                _elementRemover.RemoveElements(_doc, removedElementIds);
            }

            if (tx.Commit() == TransactionStatus.Committed)
            {
                _toolConfigurator.Complete();

                // The change event is raised only when at least one pair was edited.
                if (ListHelper.HasAny(curveArgsList))
                {
                    _changeNotifier.RaiseCurvesChanged(curveArgsList);
                }
            }
            else
            {
                _directShapeManager.DeleteElements(removedElementIds);
            }
        }
    }

    private XYZ SelectMoveMultiSelectionDistanceVector(IList<Reference> referenceList)
    {
        // Only lets the source elements be hidden during the pick; RollBack undoes the hiding. The
        // view state is saved while the hide is still in effect and restored after the rollback.
        Transaction tx = new Transaction(_doc);

        try
        {
            tx.Start(CurveDrawerNS.Langs.MultiLang.GetMsg(MultiLangKey.MsgModifyCurve));

            CurveBatchBuilder curveBatchBuilder = new CurveBatchBuilder(_doc, referenceList);

            HideReferenceListElements(curveBatchBuilder.GetSourceElementIds());

            XYZ result = SelectMoveMultiSelectionDistanceVectorCore(referenceList, curveBatchBuilder);

            _viewNavigator.Save(_uiapp.ActiveUIDocument);

            tx.RollBack();

            _viewNavigator.Restore();

            return result;
        }
        finally
        {
            tx.Dispose();
        }
    }

    private void HideReferenceListElements(IList<ElementId> elementIdList)
    {
        if (!elementIdList.Any())
            return;

        // Regenerate and refresh make the hide visible before the interactive pick starts.
        _uiDoc.ActiveGraphicalView.HideElements(elementIdList);

        _doc.Regenerate();

        _uiDoc.RefreshActiveView();
    }

    private XYZ SelectMoveMultiSelectionDistanceVectorCore(IList<Reference> referenceList, CurveBatchBuilder curveBatchBuilder)
    {
        // The start is the cursor position when the command runs, not a picked point, so the move
        // is measured from where the mouse was at invocation.
        XYZ startPoint = GetCursorPositionInDoc(System.Windows.Forms.Cursor.Position);

        if (startPoint == null)
            return null;

        CurveShape sourcePreview = _referenceExecutor.Execute(referenceList);

        if (sourcePreview == null)
            return null;

        sourcePreview.SetModelVisible(true);
        sourcePreview.ApplyLineStyle(CurveDrawerNS.Misc.LineStyle.Preview, false);
        sourcePreview.SetDetailLevel(0);
        sourcePreview.SetToolVisible(false);

        var targetPreview = GetOverlay();

        targetPreview.Activate();

        // The lambda captures the start point and batch builder so every mouse move recomputes
        // from the same origin. It is held in a variable so the exact instance can be unsubscribed
        // in finally.
        Action<System.Drawing.Point> handler = arg => DrawMovedCurveList(arg, targetPreview, sourcePreview, startPoint, curveBatchBuilder);

        try
        {
            _mouseHookService.Activate();
            _mouseHookService.PointChanged += handler;

            XYZ moveDistanceVector = _uiSelection.PickPoint(ObjectSnapTypes.None);
            // The picked point minus the start gives the move vector. For example, start (2,3,0)
            // and pick (5,3,0) give (3,0,0).
            XYZ result = moveDistanceVector - startPoint;
            return result;
        }
        catch
        {
            return null;
        }
        finally
        {
            sourcePreview.Deactivate();
            targetPreview.Deactivate();

            _mouseHookService.PointChanged -= handler;
            _mouseHookService.Deactivate();
        }
    }

    private CurveShape GetOverlay()
    {
        CurveShape overlay = new CurveShape(_uiapp);

        return overlay;
    }

    private void DrawMovedCurveList(System.Drawing.Point mousePositionInWindow, CurveShape targetPreview, CurveShape sourcePreview, XYZ startPoint, CurveBatchBuilder curveBatchBuilder)
    {
        XYZ currentPoint = GetCursorPositionInDoc(mousePositionInWindow);

        if (currentPoint == null)
            return;

        // The translation is always measured from the fixed start point, not from the previous
        // mouse position, so the preview cannot accumulate drift.
        Transform transform = Transform.CreateTranslation(currentPoint - startPoint);

        CurveRecordStore movedCurves = curveBatchBuilder.CollectEnvCurve(transform);

        // Primary pairs are drawn on the target overlay and secondary pairs on the source preview
        // shape.
        targetPreview.Regenerate(movedCurves.GetPrimaryPairs().Select(x => x.Item2).ToList(), null);

        sourcePreview.Regenerate(movedCurves.GetSecondaryPairs().Select(x => x.Item2).ToList(), null);
    }

    /// <summary>
    /// Returns null when the host's Configure returns true for the point or the conversion fails.
    /// Otherwise it casts an unbound line through the converted point along the view direction and
    /// returns what Project5 gives for it.
    /// </summary>
    private XYZ GetCursorPositionInDoc(System.Drawing.Point mousePositionInWindow)
    {
        if (_pluginHost.Configure(mousePositionInWindow))
            return null;

        XYZ cursorXYZ = _pointConverter.ConvertPoint(mousePositionInWindow);

        if (cursorXYZ == null)
            return null;

        Line line = Line.CreateUnbound(cursorXYZ, _uiapp.ActiveUIDocument.ActiveGraphicalView.ViewDirection);

        XYZ startXYZ = _viewProjector.Project5(line);

        return startXYZ;
    }

    private void SetDisable()
    {
        _sessionManager.Pause();
        // Pauses and then resets the session manager before the interactive move begins.
        _sessionManager.Reset();
    }

    private void InitializeDocument(UIApplication uiapp)
    {
        _doc = uiapp.ActiveUIDocument.Document;
        _uiSelection = uiapp.ActiveUIDocument.Selection;
        _uiapp = uiapp;
        _uiDoc = uiapp.ActiveUIDocument;
    }
}
