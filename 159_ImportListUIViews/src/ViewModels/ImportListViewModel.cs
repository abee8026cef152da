/*
 * Holds the state behind the import dialog for a Revit document: the import mode, the toposolid
 * type choice, the coordinate basis, the elevation base and the length units, raising
 * PropertyChanged so bound controls refresh. The constructor fills the elevation bases from the
 * document and adds four fixed unit choices, selecting the first of each. Several setters are
 * linked: changing the mode or the topography-tools flag re-runs the IsEnabledToposolidTypes
 * setter, which works out its own value instead of using the one passed in. Both commands go
 * through RunImport, which writes to the shared PrepareToposolidMEP._documents object and then
 * either closes the window or calls IJ.Import.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using Autodesk.Revit.DB;
using ImportList.Common;
using ImportList.Common.Data;
using ImportList.UI.Views.DataBaseView.ViewModels;
using ImportList.UI.Views.DataBaseView.ViewModels.Common;
using ImportList.Views.DataBaseView.Data;
using clLengthUnit;
using Autodesk.Revit.UI;

namespace ImportList.UI.Views.ViewModels
{
    public class ImportListViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged for the given name; nothing happens when no listener is attached.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// The document passed to the constructor; it is used to load elevation bases and is handed
        /// to ToposolidSettings during import.
        /// </summary>
        private Document _docCurrent;

        /// <summary>
        /// Public field assigned from outside after construction; every use below is
        /// null-conditional, so calls made before it is set are skipped.
        /// </summary>
        public GeneralDatabaseViewModel DatabaseViewModel;

        #region Properties

        #region private Properties
        private ImportList.Common.ImportMode _importMode = Common.ImportMode.CreateTopography;
        private bool _isVisibleToposolidTypes = false;
        private bool _isEnabledToposolidTypes = false;
        private bool _isEnabledImportProperties = false;
        private bool _duplicateFamilyType = false;
        private ObservableCollection<ElementType> _toposolidTypes = new ObservableCollection<ElementType>();
        private ElementType _selectedToposolidType = null;
        private CoordinateSystemBasis _coordinateSystemBasis = CoordinateSystemBasis.Shared;
        private ObservableCollection<ElevationBase> _elevationBases = new ObservableCollection<ElevationBase>();
        private ElevationBase _selectedElevationBase = null;
        /// <summary>
        /// Public field written by RunImport just before the import: true for the import-all
        /// command, false for selected rows only. It raises no change notification.
        /// </summary>
        public bool ImportAll = false;
        private ObservableCollection<UnitsUtils> _units = new ObservableCollection<UnitsUtils>();
        private UnitsUtils _selectedUnitsItem = null;
        private ElementId _selectedFamilySymbol = null;
        private bool _isStartedFromTopographyTools = false;
        private bool _blockLocateObjects = false;

        #endregion

        #region Public Properties
        /// <summary>
        /// Create topography or locate objects
        /// </summary>
        public ImportList.Common.ImportMode ImportMode
        {
            set
            {
                // LocateObjects is refused while BlockLocateObjects is true. The database window
                // is disabled while the warning dialog is open, and the value is replaced with
                // CreateTopography, so the stored mode never becomes LocateObjects in that state.
                if (value.Equals(Common.ImportMode.LocateObjects) && _blockLocateObjects)
                {
                    DatabaseViewModel?.IsEnabledWindow(false);
                    TaskDialog td = new TaskDialog("Pomoc")
                    {
                        MainIcon = TaskDialogIcon.TaskDialogIconWarning,
                        CommonButtons = TaskDialogCommonButtons.Ok,
                        MainInstruction = "Tato možnost pro tento soubor nevhodná, protože soubor vypadá, že je LIDAR.",
                        TitleAutoPrefix = false
                    };
                    td.Show();
                    DatabaseViewModel?.IsEnabledWindow(true);
                    value = Common.ImportMode.CreateTopography;
                }
                _importMode = value;
                OnPropertyChanged(nameof(ImportMode));
                // Reassigns the current field value only to trigger the setter, which recomputes
                // enablement from the new mode; for example, switching to LocateObjects makes it
                // false.
                IsEnabledToposolidTypes = _isEnabledToposolidTypes;
                // Asks the database view model to refresh its family symbol selection for the new
                // mode; this is skipped when DatabaseViewModel is null.
                DatabaseViewModel?.UpdateSelectedFamilySymbol(false);
            }
            get => _importMode;
        }
        /// <summary>
        /// If topography types are visible
        /// </summary>
        public bool IsVisibleToposolidTypes
        {
            set
            {
                _isVisibleToposolidTypes = value;
                OnPropertyChanged(nameof(IsVisibleToposolidTypes));
            }
            get { return _isVisibleToposolidTypes; }
        }
        /// <summary>
        /// If topography types are enabled
        /// </summary>
        public bool IsEnabledToposolidTypes
        {
            set
            {
                // The incoming value is ignored. The result is false when started from topography
                // tools, and otherwise true only in CreateTopography mode. Assigning any value
                // therefore just triggers a recompute and a notification.
                if (IsStartedFromTopographyTools)
                    value = false;
                else
                    value = ImportMode.Equals(Common.ImportMode.CreateTopography);
                _isEnabledToposolidTypes = value;
                OnPropertyChanged(nameof(IsEnabledToposolidTypes));
            }
            get { return _isEnabledToposolidTypes; }
        }
        /// <summary>
        /// If import properties are enabled
        /// </summary>
        public bool IsEnabledImportProperties
        {
            set
            {
                _isEnabledImportProperties = value;
                OnPropertyChanged(nameof(IsEnabledImportProperties));
            }
            get { return _isEnabledImportProperties; }
        }
        /// <summary>
        /// Duplicate family type
        /// </summary>
        public bool DuplicateFamilyType
        {
            set
            {
                _duplicateFamilyType = value;
                OnPropertyChanged(nameof(DuplicateFamilyType));
                // As in the ImportMode setter, this refreshes the database view model's family
                // symbol after the duplicate option changes.
                DatabaseViewModel?.UpdateSelectedFamilySymbol(false);
            }
            get { return _duplicateFamilyType; }
        }
        /// <summary>
        /// Topography type
        /// </summary>
        public ObservableCollection<ElementType> ToposolidTypes
        {
            // Assigning a new collection raises no PropertyChanged. Adding or removing items
            // notifies through the ObservableCollection itself. The same holds for ElevationBases
            // and Units.
            set => _toposolidTypes = value;
            get => _toposolidTypes;
        }
        /// <summary>
        /// Selected topography type
        /// </summary>
        public ElementType SelectedToposolidType
        {
            set
            {
                _selectedToposolidType = value;
                OnPropertyChanged(nameof(SelectedToposolidType));
            }
            get { return _selectedToposolidType; }
        }
        /// <summary>
        /// Coordinate system basis
        /// </summary>
        public CoordinateSystemBasis CoordinateSystemBasis
        {
            set
            {
                _coordinateSystemBasis = value;
                OnPropertyChanged(nameof(CoordinateSystemBasis));
            }
            get => _coordinateSystemBasis;
        }
        /// <summary>
        /// Elevation base
        /// </summary>
        public ObservableCollection<ElevationBase> ElevationBases
        {
            set => _elevationBases = value;
            get => _elevationBases;
        }
        /// <summary>
        /// Elevation Base
        /// </summary>
        public ElevationBase SelectedElevationBase
        {
            set
            {
                _selectedElevationBase = value;
                OnPropertyChanged(nameof(SelectedElevationBase));
            }
            get => _selectedElevationBase;
        }
        /// <summary>
        /// Length units
        /// </summary>
        public ObservableCollection<UnitsUtils> Units
        {
            set => _units = value;
            get => _units;
        }
        /// <summary>
        /// Selected length units
        /// </summary>
        public UnitsUtils SelectedUnitsItem
        {
            set
            {
                _selectedUnitsItem = value;
                OnPropertyChanged(nameof(SelectedUnitsItem));
            }
            get => _selectedUnitsItem;
        }
        /// <summary>
        /// Selected Family
        /// </summary>
        public ElementId SelectedFamilySymbol
        {
            // Unlike the other selection setters, this stores the id without raising
            // PropertyChanged.
            set
            {
                _selectedFamilySymbol = value;
            }
            get => _selectedFamilySymbol;
        }
        /// <summary>
        /// If ImportList was started from Create/Edit Topography
        /// </summary>
        public bool IsStartedFromTopographyTools
        {
            set
            {
                _isStartedFromTopographyTools = value;
                OnPropertyChanged(nameof(IsStartedFromTopographyTools));
                // Re-runs the enablement setter so the toposolid type controls are disabled as
                // soon as this flag becomes true, and re-enabled by mode once it is cleared.
                IsEnabledToposolidTypes = _isEnabledToposolidTypes;
            }
            get => _isStartedFromTopographyTools;
        }
        /// <summary>
        /// If button Locate points will be blocked
        /// </summary>
        public bool BlockLocateObjects
        {
            set
            {
                _blockLocateObjects = value;
                OnPropertyChanged(nameof(BlockLocateObjects));
            }
            get => _blockLocateObjects;
        }
        #endregion       

        #endregion

        #region Commands       
        private ICommand _importAllCommand;
        private ICommand _importOnlySelectedRowsCommand;        
        /// <summary>
        /// Each command is created on first access and cached in its backing field, so the same
        /// instance is returned on every later get.
        /// </summary>
        public ICommand ImportAllCommand => _importAllCommand ?? (_importAllCommand = new RelayCommand(importAllCommand, true));        
        public ICommand ImportOnlySelectedRowsCommand => _importOnlySelectedRowsCommand ?? (_importOnlySelectedRowsCommand = new RelayCommand(importOnlySelectedRows, true));    
        #endregion

        /// <summary>
        /// Stores the document before running Init, because the elevation base lookup needs it.
        /// </summary>
        public ImportListViewModel(Document doc)
        {
            _docCurrent = doc;
            Init();
        }

        #region Private methods

        private void Init()
        {
            InitToposolidTypes();
            InitElevationBases();
            InitUnits();
        }
        private void InitToposolidTypes()
        {
            // Writes the field directly, so no PropertyChanged is raised during construction.
            _isVisibleToposolidTypes = false;
        }
        private void InitElevationBases()
        {
            // Loads the elevation bases defined for the document and selects the first one; if
            // there are none, the selection stays null.
            ElevationBases = new ObservableCollection<ElevationBase>(ElevationBase.Get(_docCurrent));
            SelectedElevationBase = ElevationBases.FirstOrDefault();
        }
        private void InitUnits()
        {
            // The first entry added becomes the default selection below, so millimeters are chosen
            // initially.
            Units.Add(new UnitsUtils() { Name = "UNITS_NAME_1", Units = UnitsName.Millimeters });
            Units.Add(new UnitsUtils() { Name = "UNITS_NAME_2", Units = UnitsName.Centimeters });
            Units.Add(new UnitsUtils() { Name = "UNITS_NAME_3", Units = UnitsName.Meters });
            Units.Add(new UnitsUtils() { Name = "UNITS_NAME_4", Units = UnitsName.Feet });
            SelectedUnitsItem = Units.FirstOrDefault();
        }

        private void RunImport(bool allPoints)
        {
            // Nothing happens when the shared documents object or its PrepareData is missing;
            // ImportAll is left unchanged in that case.
            if (PrepareToposolidMEP._documents?.PrepareData == null)
            {
                return;
            }
            ImportAll = allPoints;
            switch (ImportMode)
            {
                case ImportList.Common.ImportMode.CreateTopography:
                    // When started from topography tools, ToposolidSettings is built from the
                    // document and the view model. If GetCreate returns false, the method returns
                    // before closing the window or importing, so the dialog stays open. Otherwise
                    // the collected points are copied into PrepareData and no UIAction is set.
                    if (PrepareToposolidMEP._documents.PrepareData.IsStartedFromTopographyTools == true)
                    {
                        ToposolidSettings toposolSettings = new ToposolidSettings(_docCurrent, DatabaseViewModel, PrepareToposolidMEP._documents.PrepareData.IsStartedFromTopographyTools);
                        bool create = toposolSettings.GetCreate();
                        if (create)
                        {
                            PrepareToposolidMEP._documents.PrepareData.Points = toposolSettings.points;
                        }
                        else
                            return;
                    }
                    else
                        PrepareToposolidMEP._documents.UIAction = UIAction.CreateTopography;
                    break;
                case ImportList.Common.ImportMode.LocateObjects:
                    // Records the requested action on the shared object before the import step
                    // reads it.
                    PrepareToposolidMEP._documents.UIAction = UIAction.LocateObjects;
                    break;
                // Any other mode leaves UIAction unchanged and still continues to the final step.
                default:
                    break;
            }
            // Decided by the flag stored in PrepareData, not by this view model's
            // IsStartedFromTopographyTools property. From topography tools the window is only
            // closed, and any exception from Close is swallowed. Otherwise IJ.Import is called.
            if (PrepareToposolidMEP._documents?.PrepareData?.IsStartedFromTopographyTools == true)
            {
                try
                {
                    DatabaseViewModel?.ImportListWindow?.Close();
                }
                catch (Exception)
                {
                }
            }
            else
                IJ.Import();
        }
        /// <summary>
        /// Target of ImportAllCommand; it sets ImportAll to true through RunImport.
        /// </summary>
        private void importAllCommand()
        {
            RunImport(true);
        }
        /// <summary>
        /// Target of ImportOnlySelectedRowsCommand; passing false clears ImportAll so only the
        /// selected rows are used.
        /// </summary>
        private void importOnlySelectedRows()
        {
            RunImport(false);
        }
        #endregion
    }
}
