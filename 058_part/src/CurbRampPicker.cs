/*
 * Drives an interactive pick loop in the active Revit document that collects a curb ramp outline.
 * Each pass picks a point on an element through one shared selection filter and passes the
 * reference to the data store according to the filter's current pick mode. It then switches the
 * filter toward its next mode. The loop ends when a pick fails or is cancelled, when the selection
 * region reports exit, or when the stored outline holds four points. SetUpSelectionTool must run
 * first, since it binds the document, UI document and filter that every pick uses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using CurbRampCreator.Entities;
using CurbRampCreator.Handlers.ApplicationSettings;
using CurbRampCreator.Main.Selection;
using VelveRa.Entities.FiltersFactory.SelectionFilters;
using VelveRa.SelectionRegionProviderNS;

internal sealed class CurbRampPicker : PickHandlerBase
{
    #region Fields

    private readonly FilterFactory _filterFactory;
    private readonly DataStore _dataStore;
    private readonly StateStore _stateStore;
    private readonly TransactionCommitter _transactionCommitter;

    private Autodesk.Revit.DB.Document _document;
    /// <summary>
    /// Built per run by the filter factory, and cast to SelectionFilter wherever its pick modes are
    /// read or switched.
    /// </summary>
    private ISelectionFilter _filters;

    private UIDocument _uiDocument;

    #endregion

    #region Constructors

    public CurbRampPicker(FilterFactory filterFactory,
        DataStore dataStore, StateStore stateStore,
        TransactionCommitter transactionCommitter)
    {
        _filterFactory = filterFactory;
        _dataStore = dataStore;
        _stateStore = stateStore;
        _transactionCommitter = transactionCommitter;
    }

    #endregion

    #region Methods

    /// <summary>
    /// Returns the data store's selection data after the loop, or null when the pick state flag is
    /// not None at that moment.
    /// </summary>
    public DataFromSelection PickCurbRamp(UIApplication uiApplication,
        SelectionManager selectionManager)
    {
        SetUpSelectionTool(uiApplication);
        bool continueSelection;
        do
        {
            // Because && short-circuits, the point count is read only when the pass did not ask to
            // exit; for example, three stored points keep the loop going and a fourth ends it.
            continueSelection = !SelectPolyLineOrCancel(selectionManager)
                                && GetDataFromSelection().Points.Count < 4;
        } while (continueSelection);

        var dataFromSelection = GetDataFromSelection();

        return dataFromSelection;
    }

    private DataFromSelection GetDataFromSelection()
    {
        // The flag is reset to None at the start of each pass, so a null result means something
        // during that pass set another pick state.
        var getFlag = _stateStore.GetFlag();
        if (!getFlag.Equals(PickState.None))
            return null;
        return _dataStore.GetDataFromSelection();
    }

    private bool SelectPolyLineOrCancel(SelectionManager selectionManager)
    {
        bool exitRegionSelection;
        try
        {
            // Reset here so the null check in GetDataFromSelection reflects only this pass.
            _stateStore.SetFlag(PickState.None);
            Reference polyLineReference = null;
            // PickObject throws when the user cancels the pick, which lands in the catch below and
            // ends the loop.
            polyLineReference = GetPolyLineReference();
            if (polyLineReference != null)
            {
                SetPolyLineForProcess(selectionManager, polyLineReference);
            }

            // Runs even when no reference came back: element picking turns on point picking,
            // otherwise point picking turns on face picking.
            SetPolyLineCornersFilter();
            DataFromSelection polylineData = GetDataFromSelection();
            // The corner reorder applies only once the outline holds exactly four points.
            if (polylineData.Points.Count == 4)
            {
                SwapPointsIfNeeded(polylineData);
            }
            exitRegionSelection = SelectionProvider.ExitSelectionRegion;
        }
        catch (Exception)
        {
            // Any failure, a cancelled pick included, is treated as a request to stop selecting.
            exitRegionSelection = true;
        }

        return exitRegionSelection;
    }

    private void SetPolyLineCornersFilter()
    {
        var selectionFilter = (SelectionFilter)_filters;
        if (selectionFilter.GetPickElements())
        {
            selectionFilter.SetPickPoints(true);
        }
        else if (selectionFilter.GetPickPoints())
        {
            selectionFilter.SetPickFaces(true);
        }
    }

    private void SetPolyLineForProcess(SelectionManager selectionManager, Reference reference)
    {
        var selectionFilter = (SelectionFilter)_filters;

        // Element mode takes the curve from the picked reference, point mode merges the filter's
        // temp data and rebuilds the polyline, and any other mode appends a point from the temp
        // data.
        if (selectionFilter.GetPickElements())
        {
            _dataStore.SetCurveFromReference(selectionManager, reference);
        }
        else if (selectionFilter.GetPickPoints())
        {
            _dataStore.GetDataFromSelection().UpdateDataFromTemp(selectionFilter.GetTempData());
            _dataStore.UpdatePolyline();
        }
        else
        {
            selectionFilter.SetAddNextPoint(true);
            _dataStore.SetDataFromTemp(selectionFilter.GetTempData());
            if (selectionFilter.GetUseSnapping())
            {
                // After the first point is added this way, snapping stays off for later picks.
                selectionFilter.SetUseSnapping(false);
            }
        }
    }

    private Reference GetPolyLineReference()
    {
        Reference polyLineReference =
            _uiDocument.Selection.PickObject(ObjectType.PointOnElement,
                _filters,
                VelveRa.Resources.SelectPolyLine
            );

        return polyLineReference;
    }

    private void SwapPointsIfNeeded(DataFromSelection dataFromSelection)
    {
        var isSwapNeeded = _dataStore
            .GetApplicationViewModel().DirectShapeSolidData
            .NeedToSwapPointsAfterPickObject;

        if (isSwapNeeded)
        {
            // Keeps corners 0 and 1 and then takes 3 before 2, so [A,B,C,D] becomes [A,B,D,C].
            var points = new List<XYZ>();
            points.AddRange(dataFromSelection.Points.Take(2));
            points.Add(dataFromSelection.Points[3]);
            points.Add(dataFromSelection.Points[2]);
            dataFromSelection.Points = points;
        }
        
        var specifyRampTarget = CurbRampViewModel.SpecifyRampTarget;

        if (specifyRampTarget)
        {
            CurbHostFilterTarget filterPickObject =
                new CurbHostFilterTarget(dataFromSelection.PickedHostElement);

            Reference defaultReference = null;
            try
            {
                // A cancelled or failed target pick is swallowed and leaves the reference null, so
                // no target solid is taken and the outline is still kept.
                defaultReference = _uiDocument.Selection.PickObject(ObjectType.PointOnElement, filterPickObject,
                    VelveRa.Resources.DefaultRampTarget);
            }
            catch (Exception)
            {
            }

            if (defaultReference != null)
            {
                dataFromSelection.GetSolidForTarget(_document, defaultReference);
            }
        }

        
    }

    private void SetUpSelectionTool(UIApplication uiApplication)
    {
        // Application properties go into the data store before the filter factory receives that
        // store.
        _dataStore.SetApplicationProperties(uiApplication);
        _document = uiApplication.ActiveUIDocument.Document;
        _filters = _filterFactory.GetSelectionFilterHandler(uiApplication.ActiveUIDocument,
            _dataStore);
        _uiDocument = uiApplication.ActiveUIDocument;
    }

    #endregion
}
