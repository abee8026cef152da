/*
 * Backs an elevation curve settings panel in a Revit edit mode: it lists elevation bases and
 * associated curve types, tracks the chosen curve type, and pushes curve settings onto the control
 * points selected in the edit mode's controller. Choosing a curve type runs ApplyCurveType, which
 * fills the shared curveSettings from point data and hands each selected point to
 * ApplyCurveSettings. EditCurveSettings instead takes the values from a modal dialog before the
 * same per-point step. Both paths stop when the selected shape is invalid, nothing is selected, or
 * any selected point is a boundary, and both disable the window while points are updated.
 * isUpdateEnabled is cleared around selection changes made in code, so that setting
 * SelectedAssociatedCurveType does not reapply geometry.
 */
using CurveSettingsData = AlignmentCreator.Common.Data.Entities.CurveSettingsData;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows.Data;
using AlignmentCreator.Common.Data.Entities;
using AlignmentCreator.Common.Data.Enums;
using AlignmentCreator.Common.Modes.EditMode.Data.Trajectory;
using AlignmentCreator.Common.Modes.EditMode.Management;
using AlignmentCreator.Common.UIController;
using AlignmentCreator.MVVM.ViewModels.CurveSettings;
using AlignmentCreator.MVVM.ViewModels.EditModeViewModels;
using AlignmentCreator.MVVM.Views.UserControls.Windows;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

internal sealed class ElevationCurveSettingsViewModel : INotifyPropertyChanged
{
    /// <summary>
    /// Backing delegate for PropertyChanged; the add and remove accessors swap it atomically, and
    /// OnPropertyChanged reads it.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private PropertyChangedEventHandler propertyChanged;

    private readonly Document document;

    // Здесь ожидается ссылка на управляющий элемент.
    // Т.е. тот к которому привязанно все остальное.
    private readonly EditMode editMode;

    /// <summary>
    /// Working settings shared by ApplyCurveType, EditCurveSettings and ApplyCurveSettings; each
    /// path overwrites its fields before applying it to points, and EditCurveSettings may replace
    /// the whole object with the dialog's result.
    /// </summary>
    private CurveSettings curveSettings;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private ObservableCollection<ElevationBase> elevationBases = new ObservableCollection<ElevationBase>();

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private ObservableCollection<CurveSettingsData.AssociatedCurveTypeItem> associatedCurveTypes = new ObservableCollection<CurveSettingsData.AssociatedCurveTypeItem>();

    /// <summary>
    /// When true, ApplyCurveType marks the last selected point so it is updated with MoveTransition
    /// rather than ChangeAssociatedCurve; when false, every point gets ChangeAssociatedCurve.
    /// EditCurveSettings does not read it.
    /// </summary>
    public bool matchLastGuid = true;

    /// <summary>
    /// Guards SelectedAssociatedCurveType against re-entry: it is false while FilteredItems
    /// refreshes, so any selection assignment raised by the refresh is dropped and the stored value
    /// stays as it was.
    /// </summary>
    private bool canRefreshSelection = true;

    /// <summary>
    /// When false, setting SelectedAssociatedCurveType only updates panel state and does not call
    /// ApplyCurveType.
    /// </summary>
    public bool isUpdateEnabled = true;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private ICollectionView filteredItems;

    private ElevationBase selectedElevationBase;

    private bool isClothoidSettingsVisible = false;
    private bool isBoundaryControlPoint = false;
    private bool isEnabledCurveSettings = false;
    private CurveSettingsData.AssociatedCurveTypeItem selectedAssociatedCurveType;

    public ElevationCurveSettingsViewModel(Document document, EditMode editMode)
    {
        this.document = document;
        this.editMode = editMode;
        // Elevation bases come from the document, and the BySelection base is preselected; if
        // there is none, the selection is null.
        var bases = ElevationBase.Get(document);
        bases.ForEach(AddElevationBase);
        SelectedElevationBase = ElevationBases.FirstOrDefault(z => z is BySelection);
        AssociatedCurveTypes = new ObservableCollection<CurveSettingsData.AssociatedCurveTypeItem>(CurveSettingsData.AllAssociatedCurveTypes.CurveTypes);
        // The default view over the curve type list hides items whose IsVisible is false; this is
        // how the Various entry is shown or hidden.
        FilteredItems = CollectionViewSource.GetDefaultView(AssociatedCurveTypes);
        FilteredItems.Filter = z => ((CurveSettingsData.AssociatedCurveTypeItem)z).IsVisible;
        // The first type is selected with updates off, so the panel is initialised without
        // touching any point; curveSettings is not read on this path, which is why it can be
        // created afterwards.
        isUpdateEnabled = false;
        SelectedAssociatedCurveType = AssociatedCurveTypes?.FirstOrDefault();
        isUpdateEnabled = true;
        curveSettings = new CurveSettings();
    }

    public event PropertyChangedEventHandler PropertyChanged
    {
        // Lock-free subscribe: combine the handler with the delegate just read and retry
        // CompareExchange until no other thread changed the field in between.
        add
        {
            var previous = propertyChanged; PropertyChangedEventHandler current;
            do
            {
                current = previous; var combined = (PropertyChangedEventHandler)Delegate.Combine(current, value); previous = System.Threading.Interlocked.CompareExchange(ref propertyChanged, combined, current);
            } while ((object)previous != (object)current);
        }
        // Same retry loop as add, removing the handler instead.
        remove
        {
            var previous = propertyChanged; PropertyChangedEventHandler current;
            do
            {
                current = previous; var remaining = (PropertyChangedEventHandler)Delegate.Remove(current, value); previous = System.Threading.Interlocked.CompareExchange(ref propertyChanged, remaining, current);
            } while ((object)previous != (object)current);
        }
    }

    protected void OnPropertyChanged(string propertyName) => propertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

    public ObservableCollection<ElevationBase> ElevationBases { get => elevationBases; set => elevationBases = value; }

    public ObservableCollection<CurveSettingsData.AssociatedCurveTypeItem> AssociatedCurveTypes { get => associatedCurveTypes; set => associatedCurveTypes = value; }

    public ICollectionView FilteredItems { get => filteredItems; set => filteredItems = value; }

    /// <summary>
    /// Besides notifying, the setter asks the multi control point panel, if present, to refresh its
    /// elevation field from the controller's ControlPointElevation.
    /// </summary>
    public ElevationBase SelectedElevationBase { get => selectedElevationBase; set { selectedElevationBase = value; OnPropertyChanged(ResourceStrings.rg(102803030)); editMode._editModeMultiControlPointPanel?.UpdateElevationField(editMode._controller.ControlPointElevation.ToString(), false); } }

    public bool IsClothoidSettingsVisible { get => isClothoidSettingsVisible; set { isClothoidSettingsVisible = value; OnPropertyChanged(ResourceStrings.rg(102803002)); } }
    public bool IsBoundaryControlPoint { get => isBoundaryControlPoint; set { isBoundaryControlPoint = value; OnPropertyChanged(ResourceStrings.rg(102802970)); } }
    public bool IsEnabledCurveSettings { get => isEnabledCurveSettings; set { isEnabledCurveSettings = value; OnPropertyChanged(ResourceStrings.rg(102803419)); } }

    /// <summary>
    /// Order matters: the Various item is made visible only when Various itself is selected, and
    /// the view is refreshed with canRefreshSelection off so the refresh cannot re-enter this
    /// setter. Then the value is stored, and clothoid settings are shown for every type except Arc.
    /// ApplyCurveType runs only when isUpdateEnabled is set. Example: choosing Arc hides both
    /// Various and the clothoid settings; choosing Various shows both, and ApplyCurveType returns
    /// at once.
    /// </summary>
    public CurveSettingsData.AssociatedCurveTypeItem SelectedAssociatedCurveType { get => selectedAssociatedCurveType; set { if (canRefreshSelection) { var variousItem = AssociatedCurveTypes.FirstOrDefault(z => z.CurveType.Equals(AssociatedSpiralType.Various)); if (variousItem != null) { variousItem.IsVisible = value.CurveType.Equals(AssociatedSpiralType.Various); canRefreshSelection = false; FilteredItems?.Refresh(); canRefreshSelection = true; } selectedAssociatedCurveType = value; IsClothoidSettingsVisible = !selectedAssociatedCurveType.CurveType.Equals(AssociatedSpiralType.Arc); OnPropertyChanged(ResourceStrings.rg(102803449)); if (isUpdateEnabled) ApplyCurveType(value.CurveType); } } }

    private void ApplyCurveType(AssociatedSpiralType curveType)
    {
        // Various is never applied to points; selecting it only changes what the panel shows.
        if (curveType.Equals(AssociatedSpiralType.Various))
            return;

        // A null editMode, controller or shape, or an invalid shape, all end the call through the
        // ?? true.
        if (!editMode?._controller?.SelectedDirectShape?.IsValidObject ?? true)
            return;

        var selectedPoints = editMode?.GetEnvAlignment().Structure.ControlPoints.Where(IsSelectedControlPoint).ToList();
        // The whole selection is rejected if it is empty or holds any boundary point; boundary
        // points are not skipped one by one.
        var isNotApplicable = !CollectionUtilities.AnyItems(selectedPoints) || selectedPoints.Any(z => z.IsBoundary);
        if (isNotApplicable)
            return;

        UIControlHandler.Window?.Disable();
        var isArc = curveType.Equals(AssociatedSpiralType.Arc);

        // For Arc, each point keeps its own radius and spiral lengths, which are copied into
        // curveSettings just before that point is updated, with spiral values zeroed. Afterwards
        // the controller's arc radius field is refreshed for the selection.
        if (isArc)
        {
            foreach (ControlPoint point in selectedPoints)
            {
                curveSettings.CurveType = curveType;
                curveSettings.CurveRadius = point.CurveParameters.TransitionCreationOptions.Radius;
                curveSettings.SpiralInLength = point.CurveParameters.TransitionCreationOptions.SpiralLengthIn;
                curveSettings.SpiralOutLength = point.CurveParameters.TransitionCreationOptions.SpiralLengthOut;
                curveSettings.SpiralInValue = 0;
                curveSettings.SpiralOutValue = 0;
                var currentPoint = point;
                // A point counts as last only when its Guid equals the last selected point's Guid
                // and matchLastGuid is true.
                var isLast = matchLastGuid && selectedPoints.Last().Guid.Equals(point.Guid);
                ApplyCurveSettings(currentPoint, isLast);
            }

            editMode?._controller?.UpdateArcRadiusFieldValue(selectedPoints);
        }
        else
        {
            curveSettings.CurveType = curveType;
            curveSettings.CurveRadius = selectedPoints.Last().CurveParameters.TransitionCreationOptions.Radius;
            curveSettings.SpiralInLength = selectedPoints.Last().CurveParameters.TransitionCreationOptions.SpiralLengthIn;
            curveSettings.SpiralOutLength = selectedPoints.Last().CurveParameters.TransitionCreationOptions.SpiralLengthOut;
            curveSettings.SpiralInValue = 0;
            curveSettings.SpiralOutValue = 0;

            foreach (ControlPoint point in selectedPoints)
            {
                var currentPoint = point;
                var isLast = matchLastGuid && selectedPoints.Last().Guid.Equals(point.Guid);
                ApplyCurveSettings(currentPoint, isLast);
            }
        }

        // Runs once after the whole selection is updated, not once per point.
        editMode?.chx?.egh();
        UIControlHandler.Window?.Enable();
    }

    /// <summary>
    /// Writes curveSettings onto one point and asks the edit mode to rebuild the alignment around
    /// it; exceptions are swallowed, so a failing point does not stop the callers' loops.
    /// </summary>
    private void ApplyCurveSettings(ControlPoint point, bool isLast)
    {
        try
        {
            if (point?.IsBoundary ?? false)
                return;

            point.CurveParameters.CurveType = curveSettings.CurveType;
            point.CurveParameters.TransitionCreationOptions = curveSettings?.ToTransitionCreationOptions();

            // The point marked last is updated with MoveTransition and the rest with
            // ChangeAssociatedCurve.
            var operation = isLast ? AlignmentGeometryOperations.MoveTransition : AlignmentGeometryOperations.ChangeAssociatedCurve;
            editMode?.Update(editMode?.GetEnvAlignment(), point.Position, point, operation, false, false, true, true);
            // The flag reflects the last processed point: it is true only when that point used
            // ChangeAssociatedCurve and the type is not Arc. With matchLastGuid on, the last point
            // uses MoveTransition, so the flag ends false.
            IsEnabledCurveSettings = operation.Equals(AlignmentGeometryOperations.ChangeAssociatedCurve) && !curveSettings.CurveType.Equals(AssociatedSpiralType.Arc);
        }
        catch {}
    }

    /// <summary>
    /// Opens the curve settings dialog seeded from the last selected point and, if the user
    /// confirms a changed result, applies it to every selected point.
    /// </summary>
    public void EditCurveSettings()
    {
        if (!editMode?._controller?.SelectedDirectShape?.IsValidObject ?? true)
            return;

        var selectedPoints = editMode?.GetEnvAlignment().Structure.ControlPoints.Where(IsSelectedPoint).ToList();
        var isNotApplicable = !CollectionUtilities.AnyItems(selectedPoints) || selectedPoints.Any(z => z.IsBoundary);

        if (isNotApplicable)
            return;

        try
        {
            UIControlHandler.Window?.Disable();

            // Мы адаптируем значения, исходя из последней замены трансормации.
            // В остальном, берем новые значения.
            var lastPoint = selectedPoints.LastOrDefault();

            // Type, radius and spiral lengths come from the last selected point; spiral values
            // keep whatever curveSettings already held.
            curveSettings.CurveType = lastPoint.CurveParameters.TransitionCreationOptions.SpiralType;
            curveSettings.SpiralInLength = lastPoint.CurveParameters.TransitionCreationOptions.SpiralLengthIn;
            curveSettings.CurveRadius = lastPoint.CurveParameters.TransitionCreationOptions.Radius;
            curveSettings.SpiralOutLength = lastPoint.CurveParameters.TransitionCreationOptions.SpiralLengthOut;

            // The clone is taken before the dialog runs, so the later comparison measures against
            // the values the dialog started from.
            var previousSettings = curveSettings?.Clone();

            var window = new CurveSettingsWindow(new UIDocument(document).Application);
            var viewModel = new CurveSettingsViewModel(document, window);

            viewModel.CurrentCurveSettings = curveSettings;

            window.DataContext = viewModel;
            window.ShowDialog();

            // Cancel, or a result equal to the starting values, ends the call without touching any
            // point; the finally block still re-enables the window.
            var isCancelled = !window.IsOk;

            if (isCancelled)
                return;

            curveSettings = viewModel.GetCurveSettings();

            var isUnchanged = previousSettings.Equals(curveSettings);

            if (isUnchanged)
                return;

            // Here the last point is marked last whatever matchLastGuid holds.
            foreach (ControlPoint point in selectedPoints)
            {
                ApplyCurveSettings(point, selectedPoints.Last().Guid.Equals(point.Guid));
            }

            // The panel's selection is synced to the new curve type with updates off, so the
            // setter does not apply it a second time.
            isUpdateEnabled = false;
            SelectedAssociatedCurveType = AssociatedCurveTypes.FirstOrDefault(MatchesCurveType);
            isUpdateEnabled = true;

            editMode?.chx?.egh();
        }
        catch {}
        finally
        {
            UIControlHandler.Window?.Enable();
        }
    }

    private void AddElevationBase(ElevationBase elevationBase)
    {
        ElevationBases.Add(elevationBase);
    }

    /// <summary>
    /// Both predicates test whether a point's Id appears among the controller's selected control
    /// points; ApplyCurveType uses this one and EditCurveSettings the next.
    /// </summary>
    private bool IsSelectedControlPoint(ControlPoint point) => editMode._controller.ElementsAfterSelection.OfType<ControlPoint>().Any(selected => selected.Id.Equals(point.Id));
    private bool IsSelectedPoint(ControlPoint point) => editMode._controller.ElementsAfterSelection.OfType<ControlPoint>().Any(selected => selected.Id.Equals(point.Id));
    /// <summary>
    /// Finds the list item for curveSettings.CurveType after the dialog closes.
    /// </summary>
    private bool MatchesCurveType(CurveSettingsData.AssociatedCurveTypeItem item) => item.CurveType.Equals(curveSettings.CurveType);

}
