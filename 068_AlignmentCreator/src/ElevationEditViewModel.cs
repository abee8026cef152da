/*
 * Holds the state for editing a selected control point's elevation base and associated curve type.
 * It lists the document's elevation bases and every curve type except Various. Picking a curve
 * type while isInitializing is true copies the point's radius and spiral lengths into
 * _curveSettings and rebuilds the alignment through FillControlPoints; while the flag is false,
 * only the display changes. RearrangeLocalData edits the same settings in a dialog and then does
 * one rebuild. The constructor and the dialog path clear the flag around their own selections.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using AlignmentCreator.Common.Data.Entities;
using AlignmentCreator.Common.Data.Enums;
using AlignmentCreator.Common.Modes.EditMode.Management;
using Autodesk.Revit.DB;
using AlignmentCreator.MVVM.ViewModels.EditModeViewModels;
using AlignmentCreator.Common.Data.Entities.CurveSettingsData;
using AlignmentCreator.Common.Modes.EditMode.Data.Trajectory;
using AlignmentCreator.Common.UIController;
using AlignmentCreator.MVVM.ViewModels.CurveSettings;
using AlignmentCreator.MVVM.Views.UserControls.Windows;

internal sealed partial class ElevationEditViewModel : INotifyPropertyChanged
{

    #region Properties
    /// <summary>
    /// Replaced as a whole in the constructor; this setter raises no change notification.
    /// </summary>
    public ObservableCollection<AssociatedCurveTypeItem> AssociatedCurveTypes { get; set; } = new ObservableCollection<AssociatedCurveTypeItem>();
    public ObservableCollection<ElevationBase> ElevationBases { get; set; } = new ObservableCollection<ElevationBase>();
    public ElevationBase SelectedElevationBase
    {
        get => _selectedElevationBase;
        set
        {
            _selectedElevationBase = value;
            OnPropertyChanged(nameof(SelectedElevationBase));
            // Refreshes the selected point panel's elevation field from the controller; with no
            // edit mode or panel, this does nothing.
            _editMode?._selectedControlPointPanel?.UpdateControlPointElevationField(_editMode._controller.ControlPointElevation);
        }
    }
    public bool IsClothoidSettingsVisible
    {
        get => _isClothoidSettingsVisible;
        set { _isClothoidSettingsVisible = value; OnPropertyChanged(nameof(IsClothoidSettingsVisible)); }
    }
    public bool IsBoundaryControlPoint
    {
        get => _isBoundaryControlPoint;
        set { _isBoundaryControlPoint = value; OnPropertyChanged(nameof(IsBoundaryControlPoint)); }
    }
    public AssociatedCurveTypeItem SelectedAssociatedCurveType
    {
        get => _selectedAssociatedCurveType;
        set {
            // A null pick leaves the current type unchanged, for example when the combo box is
            // cleared or a lookup finds no match.
            if (value == null) return;
            _selectedAssociatedCurveType = value;
            // Clothoid settings are shown for every type except Arc.
            IsClothoidSettingsVisible = !_selectedAssociatedCurveType.CurveType.Equals(AssociatedSpiralType.Arc);
            OnPropertyChanged(nameof(SelectedAssociatedCurveType));

            if (!isInitializing) return;

            if (_editMode?._controller?.SelectedDirectShape?.IsValidObject != true) return;
            // Finds the control point whose element matches the selected direct shape; unmatched
            // shapes and boundary points stop here.
            var transectionSavedPoint = _editMode
                ?.GetEnvAlignment()
                .Structure.ControlPoints
                .FirstOrDefault(b => b.Element?.Id == _editMode._controller.SelectedDirectShape.Id);
            if (transectionSavedPoint == null || transectionSavedPoint.IsBoundary) return;

            // The type comes from the pick, and the radius and spiral lengths from the point's
            // saved options; both spiral values are reset to 0 before the rebuild.
            _curveSettings.CurveType = value.CurveType;
            _curveSettings.CurveRadius = transectionSavedPoint.CurveParameters.TransitionCreationOptions.Radius;
            _curveSettings.SpiralInLength = transectionSavedPoint.CurveParameters.TransitionCreationOptions.SpiralLengthIn;
            _curveSettings.SpiralOutLength = transectionSavedPoint.CurveParameters.TransitionCreationOptions.SpiralLengthOut;
            _curveSettings.SpiralInValue = 0;
            _curveSettings.SpiralOutValue = 0;

            FillControlPoints(transectionSavedPoint);
        }
    }
    #endregion
    #region Constructor
    public ElevationEditViewModel(Document document, EditMode editMode)
    {
        _doc = document;
        _editMode = editMode;

        List<ElevationBase> elevationBases = ElevationBase.Get(document);

        elevationBases.ForEach(FillElevationBase);
        // Starts on the first level based elevation base; if none exists the selection stays null.
        SelectedElevationBase = ElevationBases.FirstOrDefault(b => b is LevelElevationBase);

        AssociatedCurveTypes =
            new ObservableCollection<AssociatedCurveTypeItem>(AllAssociatedCurveTypes
                .CurveTypes.Where(b => !b.CurveType.Equals(AssociatedSpiralType.Various))
                .Select(a => a.Clone()).ToList());

        // With the flag false, the first pick only sets the display. This matters because
        // _curveSettings is not created until after it.
        isInitializing = false;
        SelectedAssociatedCurveType = AssociatedCurveTypes?.FirstOrDefault();
        isInitializing = true;

        _curveSettings = new CurveSettings();
    }
    #endregion
    #region Curve settings
    /// <summary>
    /// Writes the working curve settings into the control point and rebuilds the alignment;
    /// boundary points are never changed.
    /// </summary>
    private void FillControlPoints(ControlPoint controlPoint)
    {
        if (controlPoint?.IsBoundary == true) return;
        try
        {
            // The window stays disabled during the rebuild and is re-enabled in finally, even when
            // Update throws and the catch swallows the exception.
            UIControlHandler.Window?.Disable();
            controlPoint.CurveParameters.CurveType = _curveSettings.CurveType;
            controlPoint.CurveParameters.TransitionCreationOptions = _curveSettings?.ToTransitionCreationOptions();
            // Rebuilds the environment alignment at the point's position as a
            // ChangeAssociatedCurve operation, then refreshes the undo and redo control.
            _editMode?.Update(_editMode?.GetEnvAlignment(), controlPoint.Position, controlPoint, AlignmentGeometryOperations.ChangeAssociatedCurve, false, false, true, true);
            _editMode?.OverlayController?.RefreshUndoRedoControl();
        }
        catch { }
        finally
        {
            UIControlHandler.Window?.Enable();
        }
    }

    /// <summary>
    /// Opens the curve settings window for the selected control point; the alignment is rebuilt
    /// only when the dialog is confirmed with changed settings.
    /// </summary>
    public void RearrangeLocalData()
    {
        if (_editMode?._controller?.SelectedDirectShape?.IsValidObject != true) return;
        var controlPoint = _editMode.GetEnvAlignment().Structure.ControlPoints.FirstOrDefault(b => b.Element?.Id == _editMode._controller.SelectedDirectShape.Id);
        if (controlPoint == null || controlPoint.IsBoundary) return;
        try
        {
            UIControlHandler.Window?.Disable();
            var chosen = CurveSettingsViewModel.EditInDialog(_doc, _curveSettings, controlPoint.CurveParameters);
            // A cancelled dialog returns null, so the settings and alignment stay as they were;
            // finally still re-enables the window.
            if (chosen == null) return;
            _curveSettings = chosen;
            // The combo box follows the new type without the setter rebuilding; the single
            // rebuild happens below.
            isInitializing = false;
            SelectedAssociatedCurveType = AssociatedCurveTypes.FirstOrDefault(item => item.CurveType.Equals(_curveSettings.CurveType));
            isInitializing = true;
            FillControlPoints(controlPoint);
        }
        catch { }
        finally
        {
            UIControlHandler.Window?.Enable();
        }
    }

    private void FillElevationBase(ElevationBase elevationBase) => ElevationBases.Add(elevationBase);
    #endregion
    #region PropertyChanged
    public event PropertyChangedEventHandler PropertyChanged;
    /// <summary>Raises PropertyChanged for the named property.</summary>
    private void OnPropertyChanged(string propertyName) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    #endregion

    private Document _doc;
    private EditMode _editMode;
    /// <summary>
    /// Working settings shared by the curve-type setter, the dialog and FillControlPoints; the
    /// dialog's result replaces this object.
    /// </summary>
    private CurveSettings _curveSettings;
    private ElevationBase _selectedElevationBase;
    private AssociatedCurveTypeItem _selectedAssociatedCurveType;
    /// <summary>
    /// True means a curve-type pick rewrites the selected control point and rebuilds the alignment;
    /// false means the pick only updates the display.
    /// </summary>
    public bool isInitializing = true;
    private bool _isClothoidSettingsVisible = false;
    private bool _isBoundaryControlPoint = false;
}
