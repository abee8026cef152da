/*
 * Exposes elevation bases and associated curve types for the curve editor UI and pushes the chosen
 * curve settings onto the control point that matches the selected direct shape. Changes reach a
 * control point by two routes: picking a new curve type in SelectedAssociatedCurveType, or
 * accepting the dialog opened by EditCurveSettings. Both routes fill the shared _origin settings
 * from the control point, then call UpdateControlPoint, which writes those settings back and asks
 * the edit mode to rebuild the alignment. The IsUpdatingSelection flag lets code change the
 * selected type without starting that update. Boundary control points are never changed.
 */
using AlignmentCreator.Common.Data.Entities;
using AlignmentCreator.Common.Data.Entities.CurveSettingsData;
using AlignmentCreator.Common.Data.Enums;
using AlignmentCreator.Common.Modes.EditMode.Data.Trajectory;
using AlignmentCreator.Common.Modes.EditMode.Management;
using AlignmentCreator.Common.UIController;
using AlignmentCreator.MVVM.ViewModels.CurveSettings;
using AlignmentCreator.MVVM.ViewModels.EditModeViewModels;
using AlignmentCreator.MVVM.Views.UserControls.Windows;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

internal sealed class CurveTypeEditorViewModel : INotifyPropertyChanged
{
    private readonly Document _document;
    private readonly EditMode _editMode;
    /// <summary>
    /// When false, setting SelectedAssociatedCurveType updates only the view state and leaves every
    /// control point alone; the constructor and EditCurveSettings clear it around programmatic
    /// selections.
    /// </summary>
    public bool IsUpdatingSelection = true;
    /// <summary>
    /// Working curve settings: filled from the selected control point before each change, then read
    /// back by UpdateControlPoint; EditCurveSettings replaces it with the dialog's result.
    /// </summary>
    private CurveSettings _origin;

    public CurveTypeEditorViewModel(Document document, EditMode editMode)
    {
        _document = document;
        _editMode = editMode;
        var viewModels = ElevationBase.Get(document);
        viewModels.ForEach(AddElevationBases);
        // Selects the elevation base whose ElevationType equals the one in the stored curve
        // settings, or null if none matches.
        SelectedElevationBase = ElevationBases.FirstOrDefault(vm => vm.ElevationType.Equals(CurceSettingsManager.Instance.GetCurveSetings().ElevationType));
        // Lists only available types, leaves out Spiral, and passes each item through Clone().
        AssociatedCurveTypes = new ObservableCollection<AssociatedCurveTypeItem>(AllAssociatedCurveTypes.CurveTypes.FindAll(item => item.IsAvailable && !item.CurveType.Equals(AssociatedSpiralType.Spiral)).Select(item => item.Clone()));
        // The first item is selected with the flag off so that building the view model never
        // rewrites a control point; an empty list leaves the selection null because the setter
        // ignores null.
        IsUpdatingSelection = false;
        SelectedAssociatedCurveType = AssociatedCurveTypes?.FirstOrDefault();
        IsUpdatingSelection = true;
        _origin = new CurveSettings();
    }

    public event PropertyChangedEventHandler PropertyChanged;

    protected void OnPropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    /// <summary>
    /// Gets the collection of associated curve types available for selection in the user interface.
    /// </summary>
    public ObservableCollection<AssociatedCurveTypeItem> AssociatedCurveTypes { get; set; } = new ObservableCollection<AssociatedCurveTypeItem>();
    public ObservableCollection<ElevationBase> ElevationBases { get; set; } = new ObservableCollection<ElevationBase>();

    private ElevationBase _selectedElevationBase;
    public ElevationBase SelectedElevationBase
    {
        get => _selectedElevationBase;
        set
        {
            _selectedElevationBase = value;
            OnPropertyChanged(nameof(SelectedElevationBase));
            // Refreshes the control point panel's elevation field with the controller's current
            // elevation; the null-conditionals make this do nothing when there is no edit mode or
            // panel.
            _editMode?._selectedControlPointPanel?.UpdateControlPointElevationField(_editMode._controller.ControlPointElevation);
        }
    }
    private bool _isClothoidSettingsVisible = false;
    public bool IsClothoidSettingsVisible
    {
        get => _isClothoidSettingsVisible;
        set
        {
            _isClothoidSettingsVisible = value;
            OnPropertyChanged(nameof(IsClothoidSettingsVisible));
        }
    }

    private bool _isBoundaryControlPoint = false;
    public bool IsBoundaryControlPoint
    {
        get => _isBoundaryControlPoint;
        set
        {
            _isBoundaryControlPoint = value;
            OnPropertyChanged(nameof(IsBoundaryControlPoint));
        }
    }

    private AssociatedCurveTypeItem _selectedAssociatedCurveType;
    public AssociatedCurveTypeItem SelectedAssociatedCurveType
    {
        get => _selectedAssociatedCurveType;
        set
        {
            // A null selection from the UI is ignored, so the previous curve type stays selected.
            if (value is null) return;
            _selectedAssociatedCurveType = value;
            // Clothoid settings are shown for every type except Arc.
            IsClothoidSettingsVisible = !_selectedAssociatedCurveType.CurveType.Equals(AssociatedSpiralType.Arc);
            OnPropertyChanged(nameof(SelectedAssociatedCurveType));
            // The control point is rewritten only for a user-driven change and only while the
            // selected direct shape is still a valid Revit object.
            if (IsUpdatingSelection && _editMode?._controller?.SelectedDirectShape?.IsValidObject is true)
            {
                // Finds the control point by matching its element Id to the selected shape's Id.
                var controlPoint = _editMode?.GetEnvAlignment().Structure.ControlPoints.FirstOrDefault(s => s.Element.Id.Equals(_editMode._controller.SelectedDirectShape.Id));
                if (controlPoint is null || controlPoint.IsBoundary)
                    return;
                // Only the curve type changes: radius and spiral lengths are kept from the point,
                // and both spiral values are reset to 0.0.
                _origin.CurveType = value.CurveType;
                _origin.CurveRadius = controlPoint.CurveParameters.TransitionCreationOptions.Radius;
                _origin.SpiralInLength = controlPoint.CurveParameters.TransitionCreationOptions.SpiralLengthIn;
                _origin.SpiralOutLength = controlPoint.CurveParameters.TransitionCreationOptions.SpiralLengthOut;
                _origin.SpiralInValue = 0.0;
                _origin.SpiralOutValue = 0.0;
                
                UpdateControlPoint(controlPoint);
            }
        }
    }

    /// <summary>
    /// Updates the specified control point to reflect changes in horizontal curvature parameters.
    /// </summary>
    /// <remarks>If the specified control point is identified as a boundary, no updates are performed.
    /// The method applies the current curve settings to the control point.
    /// Exceptions during the update process are handled internally and do not propagate to the caller.</remarks>
    /// <param name="controlPoint">The control point to update.</param>
    private void UpdateControlPoint(ControlPoint controlPoint)
    {
        // Boundary points keep their geometry.
        if (controlPoint?.IsBoundary is true) return;
        try
        {
            // The window stays disabled during the rebuild and is enabled again in finally, even
            // when an exception is swallowed.
            UIControlHandler.Window?.Disable();
            // Curve parameters are written before Update so that the rebuild sees the new type and
            // transition options.
            controlPoint.CurveParameters.CurveType = _origin.CurveType;
            controlPoint.CurveParameters.TransitionCreationOptions = _origin?.ToTransitionCreationOptions();

            _editMode?.Update(_editMode?.GetEnvAlignment(), controlPoint.Position, controlPoint, AlignmentGeometryOperations.ChangeAssociatedCurve, false, false, true, true);
            _editMode?._geometryEditorTaskSafeInvoker?.Update();
        }
        catch { }
        finally
        {
            UIControlHandler.Window?.Enable();
        }
    }

    /// <summary>
    /// Opens the curve settings dialog for the selected control point.
    /// If the user accepts changes, the current control point's associated curve type and parameters are updated
    /// to match the new settings. Changes are applied only if the settings differ from the current configuration.
    /// </summary>
    /// <remarks>If no valid control point is selected, the method exits without opening the dialog.
    /// The UI is disabled while the dialog and the update run and enabled again afterwards.</remarks>
    public void EditCurveSettings()
    {
        // Without a valid selected shape, no dialog is opened.
        if (_editMode?._controller?.SelectedDirectShape?.IsValidObject != true)
                return;
        var controlPoint = _editMode?.GetEnvAlignment().Structure.ControlPoints.FirstOrDefault(s => s.Element.Id.Equals(_editMode._controller.SelectedDirectShape.Id));
        if (controlPoint is null || controlPoint.IsBoundary)
            return;

        try
        {
            UIControlHandler.Window?.Disable();
            // Refreshes _origin from the point's current transition options; the curve type comes
            // from the stored SpiralType.
            _origin.CurveType = controlPoint.CurveParameters.TransitionCreationOptions.SpiralType;
            _origin.SpiralInLength = controlPoint.CurveParameters.TransitionCreationOptions.SpiralLengthIn;
            _origin.CurveRadius = controlPoint.CurveParameters.TransitionCreationOptions.Radius;
            _origin.SpiralOutLength = controlPoint.CurveParameters.TransitionCreationOptions.SpiralLengthOut;

            // Snapshot taken before the dialog edits _origin, used to detect whether anything
            // changed.
            var origin = _origin?.Clone();
            var dialog = new CurveSettingsWindow(new UIDocument(_document).Application);
            var dataContext = new CurveSettingsViewModel(_document, dialog) { CurrentCurveSettings = _origin };
            dialog.DataContext = dataContext;
            dialog.ShowDialog();
            // On cancel, the control point is not updated.
            if (!dialog.IsOk)
                return;

            _origin = dataContext.GetCurveSettings();
            // Settings equal to the snapshot mean no rebuild.
            if (origin.Equals(_origin))
                return;
            // Syncs the type selector with the flag off, because UpdateControlPoint below applies
            // the full settings, including radius and spiral lengths; if no item matches, the
            // setter ignores the null.
            IsUpdatingSelection = false;
            SelectedAssociatedCurveType = AssociatedCurveTypes.FirstOrDefault(item => item.CurveType.Equals(_origin.CurveType));
            IsUpdatingSelection = true;

            UpdateControlPoint(controlPoint);
        }
        catch { }
        finally
        {
            UIControlHandler.Window?.Enable();
        }
    }

    private void AddElevationBases(ElevationBase model) => ElevationBases.Add(model);
}
