/*
 * Keeps the elevation-base list and the associated-curve-type combo box of the edit-mode panel,
 * and applies the chosen curve type to every multi-selected vertex of the current alignment. The
 * constructor loads elevation bases, builds a filtered view of the visible curve types and makes a
 * first selection. Setting SelectedAssociatedCurveType runs CurveSettingsTypeChange, which fills
 * the shared _curveSettings and pushes it into each vertex through ChangeCurveType and
 * EditMode.Update. EditCurveSettings does the same from a modal settings dialog, then syncs the
 * combo box back without reapplying. The flags isInitializing, _isPropertyChanged and
 * isCurveUpdateEnabled decide when a selection change is allowed to reach the geometry.
 */
using AlignmentCreator.Common.Data.Entities;
using AlignmentCreator.Common.Data.Entities.CurveSettingsData;
using AlignmentCreator.Common.Data.Enums;
using AlignmentCreator.Common.Modes.EditMode.Data.Profile;
using AlignmentCreator.Common.Modes.EditMode.Management;
using AlignmentCreator.Common.UIController;
using AlignmentCreator.MVVM.ViewModels.CurveSettings;
using AlignmentCreator.MVVM.ViewModels.EditModeViewModels;
using AlignmentCreator.MVVM.Views.UserControls.Windows;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;

internal sealed class ElevationSettingsViewModel : INotifyPropertyChanged
{
    #region INotifyPropertyChanged

    public event PropertyChangedEventHandler PropertyChanged;
    protected void OnPropertyChanged(string propertyName) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

    #endregion

    #region Fields

    private readonly Document _document;
    private readonly EditMode _editMode;

    private ObservableCollection<ElevationBase> _elevationBases = new ObservableCollection<ElevationBase>();
    private ObservableCollection<AssociatedCurveTypeItem> _associatedCurveTypes = new ObservableCollection<AssociatedCurveTypeItem>();

    private ICollectionView _filteredItems;

    /// <summary>
    /// When false, ChangeCurveType runs with the various-transition operation for every vertex. The
    /// constructor clears it only around its first selection.
    /// </summary>
    public bool isInitializing = true;
    /// <summary>
    /// Re-entrancy guard: while false, any assignment to SelectedAssociatedCurveType, such as one
    /// raised during a view Refresh, is ignored.
    /// </summary>
    private bool _isPropertyChanged = true;
    /// <summary>
    /// When false, a selection change only updates the combo box and leaves the vertices alone.
    /// EditCurveSettings uses this to show a type it has already applied.
    /// </summary>
    public bool isCurveUpdateEnabled = true;

    /// <summary>
    /// True if the clothoid settings section is visible else false
    /// </summary>
    private bool _isClothoidSettingsVisible = false;

    /// <summary>
    /// True if the curve settings section is enabled else false
    /// </summary>
    private bool _isEnableCurveSettings = false;

    /// <summary>
    /// Selected elevation base
    /// </summary>
    private ElevationBase _selectedElevationBase;

    /// <summary>
    /// Selected associated curve type
    /// </summary>
    private AssociatedCurveTypeItem _selectedAssociatedCurveType;

    /// <summary>
    /// One scratch instance is reused. Each caller fills it just before ChangeCurveType copies it
    /// into a vertex.
    /// </summary>
    private CurveSettings _curveSettings;

    #endregion

    #region Constructor

    /// <summary>
    /// Constructor
    /// </summary>
    public ElevationSettingsViewModel(Document document, EditMode editMode)
    {
        _document = document;
        _editMode = editMode;
        var elementBases = ElevationBase.Get(document);
        elementBases.ForEach(AddToElevationBaseCollection);
        // Starts on the base whose elevation type matches the global edit-mode setting. If none
        // matches, this is null.
        SelectedElevationBase = ElevationBases.FirstOrDefault(x => x.ElevationType.Type.Equals(AlignmentCreatorSettings
            .Instance.EditMode.ElevationType));
        // Only items whose IsVisible is true are taken into the list.
        AssociatedCurveTypes = new ObservableCollection<AssociatedCurveTypeItem>(
            AllAssociatedCurveTypes.CurveTypes.Where(x => x.IsVisible));
        // This is the default view that WPF controls bound straight to this collection use, so its
        // filter also applies to the combo box.
        FilteredItems = CollectionViewSource.GetDefaultView(AssociatedCurveTypes);
        // The view shows only items with IsVisible true. Toggling IsVisible on an item takes
        // effect only after a Refresh.
        FilteredItems.Filter = x => ((AssociatedCurveTypeItem)x).IsVisible;
        _curveSettings = new CurveSettings();
        isInitializing = false;
        // Runs with isInitializing false, so the first selection goes through the
        // various-transition operation.
        SelectedAssociatedCurveType = AssociatedCurveTypes?.FirstOrDefault();
        isInitializing = true;
    }

    #endregion

    #region Public properties

    /// <summary>
    /// List of elevation bases
    /// </summary>
    public ObservableCollection<ElevationBase> ElevationBases
    {
        get => _elevationBases;
        set => _elevationBases = value;
    }

    /// <summary>
    /// List of associated curve types
    /// </summary>
    public ObservableCollection<AssociatedCurveTypeItem> AssociatedCurveTypes
    {
        get => _associatedCurveTypes;
        set => _associatedCurveTypes = value;
    }

    /// <summary>
    /// Source of associated curve types
    /// </summary>
    public ICollectionView FilteredItems
    {
        get => _filteredItems;
        set => _filteredItems = value;
    }

    /// <summary>
    /// Selected elevation base
    /// </summary>
    public ElevationBase SelectedElevationBase
    {
        get => _selectedElevationBase;
        set
        {
            _selectedElevationBase = value;
            OnPropertyChanged(nameof(SelectedElevationBase));
            // Whenever the base changes, the multi-vertex panel re-shows the controller's
            // VertexElevation. The null-conditionals make this a no-op when there is no edit mode
            // or panel.
            _editMode?._editModeMultiVertexPanel?.UpdateElevationField(_editMode._controller.VertexElevation.ToString(), false);
        }
    }

    /// <summary>
    /// True if the clothoid settings section is visible else false
    /// </summary>
    public bool IsClothoidSettingsVisible
    {
        get => _isClothoidSettingsVisible;
        set
        {
            _isClothoidSettingsVisible = value;
            OnPropertyChanged(nameof(IsClothoidSettingsVisible));
        }
    }

    /// <summary>
    /// True if the curve settings section is enabled else false
    /// </summary>
    public bool IsEnabledCurveSettings
    {
        get => _isEnableCurveSettings;
        set
        {
            _isEnableCurveSettings = value;
            OnPropertyChanged(nameof(IsEnabledCurveSettings));
        }
    }

    /// <summary>
    /// Selected associated curve type
    /// </summary>
    public AssociatedCurveTypeItem SelectedAssociatedCurveType
    {
        get => _selectedAssociatedCurveType;
        set
        {
            if (!_isPropertyChanged) return;

            // The Various entry is shown only while it is the selected value. For example, picking
            // Arc sets its IsVisible to false, and after the Refresh the filter drops it from the
            // list.
            var elem = AssociatedCurveTypes.FirstOrDefault(x =>
                x.CurveType.Equals(AssociatedSpiralType.Various));
            if (elem != null)
            {
                elem.IsVisible = (value.CurveType.Equals(AssociatedSpiralType.Various));
                // Refresh can reassign the bound selection, so the guard is lowered first to keep
                // the setter from re-entering.
                _isPropertyChanged = false;
                FilteredItems?.Refresh();
                _isPropertyChanged = true;
            }

            _selectedAssociatedCurveType = value;
            // The clothoid section is shown for every type except Arc.
            IsClothoidSettingsVisible = !_selectedAssociatedCurveType.CurveType.Equals(AssociatedSpiralType.Arc);
            OnPropertyChanged(nameof(SelectedAssociatedCurveType));
            // Skipped when EditCurveSettings syncs the combo box after it has already changed the
            // vertices.
            if (isCurveUpdateEnabled)
                CurveSettingsTypeChange(value.CurveType);
        }
    }

    #endregion

    #region Private methods

    /// <summary>
    /// Change curve type in multi selected vertices
    /// </summary>
    /// <param name="curveType">New curve type</param>
    private void CurveSettingsTypeChange(AssociatedSpiralType curveType)
    {
        // Selecting Various changes no vertex.
        if (curveType.Equals(AssociatedSpiralType.Various)) return;
        // Vertices are read only while the controller holds a valid DirectShape.
        if (_editMode?._controller?.SelectedDirectShape?.IsValidObject != true) return;

        // Only vertices of this alignment that are also in the controller's post-selection
        // elements are changed.
        var selectedVertices = _editMode?.GetEnvAlignment().Structure.GetAllVertexPoints()
            .Where(IsVertexMultiSelected).ToList();
        if (!CollectionUtilities.AnyItems(selectedVertices)) return;

        // The window is disabled for the whole update and re-enabled at the end.
        UIControlHandler.Window?.Disable();
        // For Arc, each vertex keeps its own radius and spiral lengths. The other branch copies
        // the last selected vertex's values to all of them. For example, with radii 100, 200 and
        // 300, Arc keeps each radius, while a spiral type gives all three 300.
        if (curveType.Equals(AssociatedSpiralType.Arc))
        {
            foreach (var item in selectedVertices)
            {
                _curveSettings.CurveType = curveType;
                _curveSettings.CurveRadius = item.CurveParameters.TransitionCreationOptions.Radius;
                _curveSettings.SpiralInLength = item.CurveParameters.TransitionCreationOptions.SpiralLengthIn;
                _curveSettings.SpiralOutLength = item.CurveParameters.TransitionCreationOptions.SpiralLengthOut;
                _curveSettings.SpiralInValue = 0;
                _curveSettings.SpiralOutValue = 0;
                // Only the last vertex gets the recalculation operation, and only outside the
                // constructor. The others get the various-transition operation.
                ChangeCurveType(item, isInitializing && item.Guid.Equals(selectedVertices.Last().Guid));
            }
        }
        else
        {
            _curveSettings.CurveType = curveType;
            _curveSettings.CurveRadius = selectedVertices.Last().CurveParameters.TransitionCreationOptions.Radius;
            _curveSettings.SpiralInLength = selectedVertices.Last().CurveParameters.TransitionCreationOptions.SpiralLengthIn;
            _curveSettings.SpiralOutLength = selectedVertices.Last().CurveParameters.TransitionCreationOptions.SpiralLengthOut;
            _curveSettings.SpiralInValue = 0;
            _curveSettings.SpiralOutValue = 0;

            foreach (var item in selectedVertices)
                ChangeCurveType(item, isInitializing && item.Guid.Equals(selectedVertices.Last().Guid));
        }
        _editMode?.chx?.egh();
        UIControlHandler.Window?.Enable();
    }

    /// <summary>
    /// Change curve type in vertex
    /// </summary>
    /// <param name="vertexPoint">Vertex to change</param>
    /// <param name="isTypeComboBox">Indicates whether the slide window is called or the combobox</param>
    private void ChangeCurveType(VertexPoint vertexPoint, bool isTypeComboBox)
    {
        try
        {
            // Both the type and the transition options come from _curveSettings, so the vertex
            // already carries the new values when it is passed to Update.
            vertexPoint.CurveParameters.CurveType = _curveSettings.CurveType;
            vertexPoint.CurveParameters.TransitionCreationOptions = _curveSettings?.ToTransitionCreationOptions();
            // Chooses between MultiRecalculationType and
            // ChangeAssociatedCurveVariousTransitionType for the Update call below.
            var method = isTypeComboBox
                ? AlignmentGeometryOperations.MultiRecalculationType
                : AlignmentGeometryOperations.ChangeAssociatedCurveVariousTransitionType;
            _editMode?.Update(
                _editMode?.GetEnvAlignment(),
                vertexPoint.Position,
                vertexPoint,
                method,
                false,
                false,
                true,
                true);

            IsEnabledCurveSettings = method.Equals(AlignmentGeometryOperations.ChangeAssociatedCurve) 
                                     && !_curveSettings.CurveType.Equals(AssociatedSpiralType.Arc);
        }
        catch { }
    }

    /// <summary>
    /// Opens a window for setting a specific curve type
    /// </summary>
    public void EditCurveSettings()
    {
        // Same guards as CurveSettingsTypeChange: a valid DirectShape and at least one
        // multi-selected vertex.
        if (_editMode?._controller?.SelectedDirectShape?.IsValidObject != true) return;
        var selectedVertices = _editMode?.GetEnvAlignment().Structure.GetAllVertexPoints()
            .Where(IsVertexMultiSelected).ToList();
        if (!CollectionUtilities.AnyItems(selectedVertices)) return;

        try
        {
            UIControlHandler.Window?.Disable();
            // The last selected vertex supplies the starting values shown in the dialog. Its
            // spiral type becomes the curve type.
            var vertex = selectedVertices.LastOrDefault();
            _curveSettings.CurveType = vertex.CurveParameters.TransitionCreationOptions.SpiralType;
            _curveSettings.SpiralInLength = vertex.CurveParameters.TransitionCreationOptions.SpiralLengthIn;
            _curveSettings.CurveRadius = vertex.CurveParameters.TransitionCreationOptions.Radius;
            _curveSettings.SpiralOutLength = vertex.CurveParameters.TransitionCreationOptions.SpiralLengthOut;
            // The dialog view model receives this same instance. A clone keeps the old values so
            // they can be compared after the dialog closes.
            var previousClothoid = _curveSettings?.Clone();

            var curveSettingsWindow = new CurveSettingsWindow(new UIDocument(_document).Application);
            var curveSettingsViewModel =
                new CurveSettingsViewModel(_document, curveSettingsWindow) { IsEnabledTypeCombobox = false };

            curveSettingsViewModel.CurrentCurveSettings = _curveSettings;
            curveSettingsWindow.DataContext = curveSettingsViewModel;

            curveSettingsWindow.ShowDialog();
            // A cancelled dialog, or one that returns unchanged settings, leaves every vertex as
            // it was. The finally block still re-enables the window.
            if (!curveSettingsWindow.IsOk) return;
            _curveSettings = curveSettingsViewModel.GetCurveSettings();
            if(previousClothoid.Equals(_curveSettings)) return;
            // Unlike the combo-box path, the last vertex gets the recalculation operation here
            // whether or not the constructor is running.
            foreach (var item in selectedVertices)
                ChangeCurveType(item, selectedVertices.Last().Guid.Equals(item.Guid));

            // Moves the combo box to the type chosen in the dialog without sending it through
            // CurveSettingsTypeChange again.
            isCurveUpdateEnabled = false;
            SelectedAssociatedCurveType = AssociatedCurveTypes
                .FirstOrDefault(IsSelectedAssociatedCurveType);
            isCurveUpdateEnabled = true;
            _editMode?.chx?.egh();
        }
        catch { }
        finally
        {
            // Runs on every exit from the try block, including the early returns and swallowed
            // exceptions.
            UIControlHandler.Window?.Enable();
        }
        
    }

    private void AddToElevationBaseCollection(ElevationBase elevationBase) => ElevationBases.Add(elevationBase);

    /// <summary>
    /// Checks if the vertex is multi selected
    /// </summary>
    private bool IsVertexMultiSelected(VertexPoint vertex) =>
        _editMode._controller.ElementsAfterSelection.OfType<VertexPoint>()
        .Any(x => Equals(x, vertex));

    #endregion

    /// <summary>
    /// Matches the combo-box item whose type equals the one now held in _curveSettings.
    /// </summary>
    private bool IsSelectedAssociatedCurveType(AssociatedCurveTypeItem x) => x.CurveType.Equals(_curveSettings.CurveType);
}
