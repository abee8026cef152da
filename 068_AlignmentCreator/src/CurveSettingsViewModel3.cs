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

internal sealed partial class CurveSettingsViewModel3 : INotifyPropertyChanged
{
    private Document _document;
    private EditMode _editMode;

    private CurveSettings _curveSettings;
    public event PropertyChangedEventHandler? PropertyChanged;
    /// <summary>Raises PropertyChanged for the named property.</summary>
    private void OnPropertyChanged(string propertyName) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

    public bool ShowElevations = true;
    private bool _assocTypeChanged = true;
    public bool IsReady = true;


    /// <summary>
    /// Список Баз отсчета
    /// </summary>
    private ObservableCollection<ElevationBase> _elevationBases = new ObservableCollection<ElevationBase>();

    private ObservableCollection<AssociatedCurveTypeItem> _associatedCurveTypes = new();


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

            // Refreshes the elevation field in the multi-point panel so the shown value matches
            // the newly chosen base; this runs on every set, the first time inside the
            // constructor.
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
            // Refreshing the filtered view can set the selection again; this flag drops that
            // nested call so it does not loop.
            if (!_assocTypeChanged) return;
            var item = AssociatedCurveTypes.FirstOrDefault(x => x.CurveType.Equals(AssociatedSpiralType.Various));
            if (item != null)
            {
                // The Various entry is shown only while it is the one selected and hidden for any
                // other choice.
                item.IsVisible = value.CurveType
                    .Equals(AssociatedSpiralType.Various);
                // The flag is cleared only around Refresh and set back right after it.
                _assocTypeChanged = false;
                FilteredItems?.Refresh();
                _assocTypeChanged = true;
            }
            _selectedAssociatedCurveType = value;
            // Clothoid settings are shown for every curve type except a plain arc.
            IsClothoidSettingsVisible = !_selectedAssociatedCurveType.CurveType
                .Equals(AssociatedSpiralType.Arc);
            OnPropertyChanged("SelectedAssociatedCurveType");

            // The controller is updated only when IsReady is true, so the default choice made
            // while building does not overwrite its spiral type.
            if (IsReady)
            {
                _editMode._controller.AssociatedSpiralType = value.CurveType;
            }
        }
    }

    public CurveSettingsViewModel3(Document document, EditMode editMode)
    {
        _document = document;
        _editMode = editMode;

        var elevationBases = ElevationBase.Get(document);

        elevationBases.ForEach(x => _elevationBases.Add(x));

        // Starts on the first level based elevation base; if none exists the selection is null.
        SelectedElevationBase = ElevationBases.FirstOrDefault(n => n is LevelElevationBase);

        AssociatedCurveTypes = new ObservableCollection<AssociatedCurveTypeItem>(AllAssociatedCurveTypes.CurveTypes);

        FilteredItems = CollectionViewSource.GetDefaultView(AssociatedCurveTypes);
        // The list shows only items marked visible, and it is driven by IsVisible on each item.
        FilteredItems.Filter = x => ((AssociatedCurveTypeItem)x).IsVisible;

        // IsReady is turned off for the first selection so the controller keeps its current value.
        IsReady = false;
        SelectedAssociatedCurveType = AssociatedCurveTypes?.FirstOrDefault();
        IsReady = true;

        _curveSettings = new CurveSettings();
    }
}
