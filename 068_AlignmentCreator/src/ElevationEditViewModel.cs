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

internal sealed partial class ElevationEditViewModel : INotifyPropertyChanged
{

    #region Properties
    public ObservableCollection<AssociatedCurveTypeItem> AssociatedCurveTypes { get; set; } = new ObservableCollection<AssociatedCurveTypeItem>();
    public ObservableCollection<ElevationBase> ElevationBases { get; set; } = new ObservableCollection<ElevationBase>();
    public ElevationBase SelectedElevationBase
    {
        get => _selectedElevationBase;
        set
        {
            _selectedElevationBase = value;
            OnPropertyChanged(nameof(SelectedElevationBase));
            // Changing the elevation base refreshes the selected control point's elevation field;
            // either link may be null while the view model is still being built.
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
            // A null selection is ignored, so the combo box clearing its selection never wipes the
            // current curve type.
            if (value == null) return;
            _selectedAssociatedCurveType = value;
            // Clothoid settings are shown for every curve type except a plain arc.
            IsClothoidSettingsVisible = !_selectedAssociatedCurveType.CurveType.Equals(AssociatedSpiralType.Arc);
            OnPropertyChanged(nameof(SelectedAssociatedCurveType));

            // Despite its name, a false isInitializing means construction is running; then only
            // the visibility and notification above are applied.
            if (!isInitializing) return;

            if (_editMode?._controller?.SelectedDirectShape?.IsValidObject != true) return;
            var transectionSavedPoint = _editMode
                ?.GetEnvAlignment()
                .Structure.ControlPoints
                .FirstOrDefault(b => b.Element?.Id == _editMode._controller.SelectedDirectShape.Id);
            // Boundary control points carry no curve parameters to copy, so they are left
            // untouched.
            if (transectionSavedPoint == null || transectionSavedPoint.IsBoundary) return;

            _curveSettings.CurveType = value.CurveType;
            _curveSettings.CurveRadius = transectionSavedPoint.CurveParameters.TransitionCreationOptions.Radius;
            _curveSettings.SpiralInLength = transectionSavedPoint.CurveParameters.TransitionCreationOptions.SpiralLengthIn;
            _curveSettings.SpiralOutLength = transectionSavedPoint.CurveParameters.TransitionCreationOptions.SpiralLengthOut;
            // The spiral values restart from zero whenever the curve type changes, while radius
            // and lengths come from the saved point.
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
        // Picks the first base flagged SelectedPriority; if none is flagged the selection stays
        // null.
        SelectedElevationBase = ElevationBases.FirstOrDefault(b => b.SelectedPriority);

        AssociatedCurveTypes =
            new ObservableCollection<AssociatedCurveTypeItem>(AllAssociatedCurveTypes
                .CurveTypes.Where(b=>b.SelectedPriority)
                .Select(a => a.Clone()).ToList());

        // Clears the flag around the first selection so that the setter skips reading saved
        // control-point data during construction.
        isInitializing = false;
        SelectedAssociatedCurveType = AssociatedCurveTypes?.FirstOrDefault();
        isInitializing = true;

        // Created after the initial selection; the setter must not reach _curveSettings while the
        // flag is false, or it would find it null.
        _curveSettings = new CurveSettings();
    }
    #endregion
    #region PropertyChanged
    public event PropertyChangedEventHandler PropertyChanged;
    /// <summary>Raises PropertyChanged for the named property.</summary>
    private void OnPropertyChanged(string propertyName) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    #endregion

    private Document _doc;
    private EditMode _editMode;
    private CurveSettings _curveSettings;
    private ElevationBase _selectedElevationBase;
    private AssociatedCurveTypeItem _selectedAssociatedCurveType;
    public bool isInitializing = true;
    private bool _isClothoidSettingsVisible = false;
    private bool _isBoundaryControlPoint = false;
}
