/*
 * Backs a curve-settings panel for the edit mode. It lists elevation bases and associated curve
 * types. When a curve type is picked or the settings dialog is confirmed, it writes the type,
 * radius and spiral lengths into the selected control points of the edit mode's alignment. Points
 * count as selected by matching Guids against the controller's selection, and a boundary point
 * anywhere in the selection blocks the whole change. Each point goes through the edit mode's
 * Update, and only the last one carries the undoable ChangeAssociatedCurve operation. IsReady and
 * a private re-entry flag let code set the combo box selection without touching the points.
 */
using System.Linq;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Data;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.DB;
using AlignmentCreator.Common.Data.Entities;
using AlignmentCreator.Common.Data.Entities.AlignmentData;
using AlignmentCreator.Common.Data.Entities.CurveSettingsData;
using AlignmentCreator.Common.Data.Enums;
using AlignmentCreator.Common.Modes.EditMode.Data.Profile;
using AlignmentCreator.Common.Modes.EditMode.Data.Trajectory;
using AlignmentCreator.Common.Modes.EditMode.Management;
using AlignmentCreator.MVVM.ViewModels.EditModeViewModels;
using AlignmentCreator.Extensions;
using AlignmentCreator.Common.UIController;
using AlignmentCreator.MVVM.ViewModels.CurveSettings;
using AlignmentCreator.MVVM.Views.UserControls.Windows;

internal sealed partial class CurveSettingsViewModel3 : INotifyPropertyChanged
{
    private Document _document;
    /// <summary>
    /// Edit mode whose controller, selection, alignment and Update every apply path uses; it is set
    /// once in the constructor and must be set before SelectedElevationBase is first assigned,
    /// because that setter reads it.
    /// </summary>
    private EditMode _editMode;

    /// <summary>
    /// Working settings shared by both apply paths: ApplyCurveType overwrites its fields for each
    /// point, and AutoFitHeights replaces the whole object with the dialog's result, so the next
    /// dialog opens with those values.
    /// </summary>
    private CurveSettings _curveSettings;
    public event PropertyChangedEventHandler? PropertyChanged;
    /// <summary>Raises PropertyChanged for the named property.</summary>
    private void OnPropertyChanged(string propertyName) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

    public bool ShowElevations = true;
    /// <summary>
    /// Re-entry guard for SelectedAssociatedCurveType; it is false only while FilteredItems
    /// refreshes, so a selection the view pushes back during that refresh is ignored.
    /// </summary>
    private bool _assocTypeChanged = true;
    /// <summary>
    /// When false, setting SelectedAssociatedCurveType still updates the combo box and the
    /// visibility flag but writes nothing to control points.
    /// </summary>
    public bool IsReady = true;


    /// <summary>
    /// Список Баз отсчета
    /// </summary>
    private ObservableCollection<ElevationBase> _elevationBases = new ObservableCollection<ElevationBase>();

    private ObservableCollection<AssociatedCurveTypeItem> _associatedCurveTypes = new();


    /// <summary>
    /// Default collection view over AssociatedCurveTypes, filtered by each item's IsVisible; it is
    /// refreshed when the Various item is shown or hidden.
    /// </summary>
    private ICollectionView _filteredItems { get; set; }


    public ObservableCollection<ElevationBase> ElevationBases
    {
        get => _elevationBases;
        set
        {
            _elevationBases = value;
        }
    }

    public ObservableCollection<AssociatedCurveTypeItem> AssociatedCurveTypes
    {
        get => _associatedCurveTypes;
        set { _associatedCurveTypes = value; }
    }
    public ICollectionView FilteredItems
    {
        get => _filteredItems;
        set => _filteredItems = value;
    }



    /// Выбранная База отсчета
    private ElevationBase _selectedElevationBase;
    public ElevationBase SelectedElevationBase
    {
        get => _selectedElevationBase;
        set
        {
            _selectedElevationBase = value;
            OnPropertyChanged("SelectedElevationBase");

            // After the base changes, the multi-point panel, when present, is sent the
            // controller's ControlPointElevation as text.
            _editMode._editModeMultiControlPointPanel?.UpdateElevationField(_editMode._controller.ControlPointElevation.ToString(), false);
        }
    }

    /// Видимость настроек Клотоиды
    private bool _clothoidSettingsVisibility = false;
    public bool IsClothoidSettingsVisible
    {
        get => _clothoidSettingsVisibility;
        set
        {
            _clothoidSettingsVisibility = value;
            OnPropertyChanged("IsClothoidSettingsVisible");
        }
    }

    private bool _boundaryControlPoint = false;
    public bool IsBoundaryControlPoint
    {
        get => _boundaryControlPoint;
        set
        {
            _boundaryControlPoint = value;
            OnPropertyChanged("IsBoundaryControlPoint");
        }
    }
    /// <summary>
    /// Backs IsEnabledCurveSettings; ApplyCurveSettings sets it true for every curve type except
    /// Arc.
    /// </summary>
    private bool _enableStructuralComponents = false;
    public bool IsEnabledCurveSettings
    {
        get => _enableStructuralComponents;
        set
        {
            _enableStructuralComponents = value;
            OnPropertyChanged("IsEnabledCurveSettings");
        }
    }

    private AssociatedCurveTypeItem _selectedAssociatedCurveType;
    public AssociatedCurveTypeItem SelectedAssociatedCurveType
    {
        get => _selectedAssociatedCurveType;
        set
        {
            // Ignores the nested set that can arrive while FilteredItems refreshes below, because
            // the flag is false only during that refresh.
            if (!_assocTypeChanged) return;
            // The Various entry is visible only while Various itself is the value being set:
            // setting Clothoid hides it, and setting Various shows it again. If the list has no
            // Various item, the view is not refreshed.
            var item = AssociatedCurveTypes.FirstOrDefault(x => x.CurveType.Equals(AssociatedSpiralType.Various));
            if (item != null)
            {
                item.IsVisible = value.CurveType
                    .Equals(AssociatedSpiralType.Various);
                _assocTypeChanged = false;
                FilteredItems?.Refresh();
                _assocTypeChanged = true;
            }
            _selectedAssociatedCurveType = value;
            // Clothoid settings are shown for every type except Arc.
            IsClothoidSettingsVisible = !_selectedAssociatedCurveType.CurveType
                .Equals(AssociatedSpiralType.Arc);
            OnPropertyChanged("SelectedAssociatedCurveType");

            // The selected points are updated only when IsReady is true, so the default choice made
            // while building does not overwrite their spiral type.
            if (IsReady)
            {
                ApplyCurveType(value.CurveType);
            }
        }
    }

    public CurveSettingsViewModel3(Document document, EditMode editMode)
    {
        _document = document;
        _editMode = editMode;

        var elevationBases = ElevationBase.Get(document);

        // The list is filled in place because the ElevationBases setter raises no change
        // notification.
        elevationBases.ForEach(x => _elevationBases.Add(x));

        // Defaults to the first level-based elevation base, or null when there is none.
        SelectedElevationBase = ElevationBases.FirstOrDefault(n => n is LevelElevationBase);

        AssociatedCurveTypes = new ObservableCollection<AssociatedCurveTypeItem>(AllAssociatedCurveTypes.CurveTypes);

        // The default view wraps this list instance, so replacing AssociatedCurveTypes later would
        // leave FilteredItems on the old list.
        FilteredItems = CollectionViewSource.GetDefaultView(AssociatedCurveTypes);
        FilteredItems.Filter = x => ((AssociatedCurveTypeItem)x).IsVisible;

        // IsReady is false around the default selection, so building the view model writes nothing
        // to control points.
        IsReady = false;
        SelectedAssociatedCurveType = AssociatedCurveTypes?.FirstOrDefault();
        IsReady = true;

        _curveSettings = new CurveSettings();
    }

    /// <summary>
    /// Gives every selected control point the chosen type. Arc keeps each point's own radius and
    /// spiral lengths; other types copy the last selected point's values to every point. Various
    /// (mixed types) and a selection holding a boundary point change nothing.
    /// </summary>
    private void ApplyCurveType(AssociatedSpiralType curveType)
    {
        // Various marks a mixed selection and has no settings of its own, so nothing is applied.
        if (curveType.Equals(AssociatedSpiralType.Various)) return;
        // Nothing is applied unless the controller's selected direct shape is still a valid
        // object.
        if (_editMode?._controller?.SelectedDirectShape?.IsValidObject != true) return;
        var selectedPoints = _editMode.GetEnvAlignment().Structure.ControlPoints.Where(IsSelectedControlPoint).ToList();
        if (!selectedPoints.Any() || selectedPoints.Any(x => x.IsBoundary)) return;

        // The window stays disabled while the points are updated.
        UIControlHandler.Window?.Disable();
        foreach (ControlPoint point in selectedPoints)
        {
            // Example: selected points A with radius 100 and B with radius 200. Arc leaves A at
            // 100 and B at 200, while Clothoid gives both points radius 200 and B's spiral
            // lengths.
            ControlPoint source = curveType.Equals(AssociatedSpiralType.Arc) ? point : selectedPoints.Last();
            _curveSettings.CurveType = curveType;
            _curveSettings.CurveRadius = source.CurveParameters.TransitionCreationOptions.Radius;
            _curveSettings.SpiralInLength = source.CurveParameters.TransitionCreationOptions.SpiralLengthIn;
            _curveSettings.SpiralOutLength = source.CurveParameters.TransitionCreationOptions.SpiralLengthOut;
            // Spiral values are reset to 0 for every point; only the lengths carry over.
            _curveSettings.SpiralInValue = 0;
            _curveSettings.SpiralOutValue = 0;
            // Only the last point passes true, so the batch records a single ChangeAssociatedCurve
            // operation.
            ApplyCurveSettings(point, selectedPoints.Last().Guid.Equals(point.Guid));
        }
        if (curveType.Equals(AssociatedSpiralType.Arc))
            _editMode._controller.UpdateArcRadiusFieldValue(selectedPoints);
        _editMode.OverlayController?.RefreshUndoRedoControl();
        UIControlHandler.Window?.Enable();
    }

    /// <summary>
    /// Writes the working settings into one point; only the last point records an undo state.
    /// </summary>
    private void ApplyCurveSettings(ControlPoint point, bool isLast)
    {
        try
        {
            // Boundary points are left unchanged.
            if (point?.IsBoundary ?? false) return;
            point.CurveParameters.CurveType = _curveSettings.CurveType;
            point.CurveParameters.TransitionCreationOptions = _curveSettings?.ToTransitionCreationOptions();
            // Points other than the last use None, so updating a batch of points leaves one
            // undoable step.
            var operation = isLast ? AlignmentGeometryOperations.ChangeAssociatedCurve : AlignmentGeometryOperations.None;
            _editMode?.Update(_editMode?.GetEnvAlignment(), point.Position, point, operation, false, false, true, true);
            // Set after each point; after a batch it reflects the working settings' type.
            IsEnabledCurveSettings = !_curveSettings.CurveType.Equals(AssociatedSpiralType.Arc);
        }
        catch { }
    }

    /// <summary>
    /// Opens the curve settings window with the last selected point's values and, when it is
    /// confirmed with changed settings, writes them into every selected control point.
    /// </summary>
    public void AutoFitHeights()
    {
        if (_editMode?._controller?.SelectedDirectShape?.IsValidObject != true) return;
        var selectedPoints = _editMode.GetEnvAlignment().Structure.ControlPoints.Where(IsSelectedControlPoint).ToList();
        // Same guards as ApplyCurveType: a valid selected shape, at least one selected point and
        // no boundary point.
        if (!selectedPoints.Any() || selectedPoints.Any(x => x.IsBoundary)) return;
        try
        {
            UIControlHandler.Window?.Disable();
            var lastPoint = selectedPoints.Last();
            // The dialog is seeded with the working settings and the last selected point's curve
            // parameters. A null result returns at once, and the finally block still re-enables
            // the window.
            var chosen = CurveSettingsViewModel.EditInDialog(_document, _curveSettings, lastPoint.CurveParameters);
            if (chosen == null) return;
            // The dialog's result becomes the working settings, so later type changes and dialogs
            // start from it.
            _curveSettings = chosen;
            // Unlike ApplyCurveType, every point receives the same settings, including the
            // dialog's spiral values.
            foreach (ControlPoint point in selectedPoints)
                ApplyCurveSettings(point, lastPoint.Guid.Equals(point.Guid));
            // Syncs the combo box to the new type without applying it a second time.
            IsReady = false;
            SelectedAssociatedCurveType = AssociatedCurveTypes.FirstOrDefault(x => x.CurveType.Equals(_curveSettings.CurveType));
            IsReady = true;
            _editMode.OverlayController?.RefreshUndoRedoControl();
        }
        catch { }
        finally
        {
            // Runs on every exit, including a cancelled dialog and a swallowed exception.
            UIControlHandler.Window?.Enable();
        }
    }

    /// <summary>
    /// A point counts as selected when a ControlPoint with the same Guid is among the controller's
    /// ElementsAfterSelection, so matching is by Guid, not by object reference.
    /// </summary>
    private bool IsSelectedControlPoint(ControlPoint point) =>
        _editMode._controller.ElementsAfterSelection.OfType<ControlPoint>().Any(x => x.Guid.Equals(point.Guid));
}
