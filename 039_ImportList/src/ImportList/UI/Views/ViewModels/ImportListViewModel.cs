/*
 * View model for a Revit import dialog. The constructor fills the toposolid type list, elevation
 * bases and unit choices from the document and exposes them as bindable properties with change
 * notifications. The ImportMode, DuplicateFamilyType and IsStartedFromTopographyTools setters
 * update dependent properties and ask the linked database view model to refresh its family symbol.
 * Both commands call ImportPoints, which records whether all rows or only selected ones are
 * wanted, then either builds topography at once or sets a pending UIAction on the controller, and
 * finally closes the window or sends Escape. DatabaseViewModel is a public field assigned from
 * outside, and each dereference of it is null-conditional.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using static ValidatorForBigValues.Modules.clLengthUnit;
using ImportList.Common;
using ImportList.Common.Data;
using ImportList.UI.Views.DataBaseView.ViewModels;
using ImportList.UI.Views.DataBaseView.ViewModels.Common;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;

namespace ImportList.UI.Views.ViewModels
{
    public class ImportListViewModel : INotifyPropertyChanged
    {
        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Document that the loaders query and that ImportPoints hands to TopographyCreator.
        /// </summary>
        private Document Doc;
        public GeneralDatabaseViewModel DatabaseViewModel;
        /// <summary>
        /// Starting mode, and also the value the ImportMode setter falls back to when LocateObjects
        /// is blocked.
        /// </summary>
        private ImportMode _ImportMode = ImportMode.CreateTopography;

        private bool _IsVisibleToposolidTypes = false;
        private bool _IsEnabledToposolidTypes = false;
        private bool _IsEnabledImportProperties = false;
        private bool _DuplicateFamilyType = false;
        private ObservableCollection<ElementType> _ToposolidTypes = new ObservableCollection<ElementType>();
        private ElementType _SelectedToposolidType = null;
        private CoordinateSystemBasis _CoordinateSystemBasis = CoordinateSystemBasis.Shared;
        private ObservableCollection<ElevationBase> _ElevationBases = new ObservableCollection<ElevationBase>();
        private ElevationBase _SelectedElevationBase = null;
        /// <summary>
        /// Set by ImportPoints from the command that ran: true for ImportAllCommand, false for
        /// ImportOnlySelectedRowsCommand.
        /// </summary>
        public bool ImportAll = false;

        private ElementId _SelectedFamilySymbol;
        private ObservableCollection<UnitsUtils> _Units = new ObservableCollection<UnitsUtils>();
        private UnitsUtils _SelectedUnitsItem = null;
        private bool _IsStartedFromTopographyTools = false;

        private bool _BlockLocateObjects = false;

        private ICommand _ImportAllCommand;
        private ICommand _ImportOnlySelectedRowsCommand;


        public ImportListViewModel(Document doc)
        {
            Doc = doc;
            // Runs before DatabaseViewModel can be assigned, so the null-conditional calls in the
            // setters do nothing during loading.
            LoadSettings();
        }

        #region Events
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        #endregion
        #region Settings Load
        private void LoadSettings()
        {
            LoadToposolidsTypes();
            LoadElevationProperties();
            LoadUnitsProperties();
        }
        private void LoadToposolidsTypes()
        {
            var toposolidsTypes = new FilteredElementCollector(Doc)
                .WhereElementIsElementType()
                .OfClass(typeof(ElementType))
                .Cast<ElementType>()
                .Where(type => type?.Category != null && type.Category.Name == Localizer.Translate("EditTools"))
                .ToList();
            ToposolidTypes = new ObservableCollection<ElementType>(toposolidsTypes);
            // Null when no type matched.
            SelectedToposolidType = ToposolidTypes.FirstOrDefault();
            // Set to true even when the list is empty.
            IsVisibleToposolidTypes = true;
        }
        private void LoadElevationProperties()
        {
            ElevationBases = new ObservableCollection<ElevationBase>(ElevationBase.Get(Doc));
            // Picks the base whose Name is exactly "Selected"; null when there is none.
            SelectedElevationBase = ElevationBases.FirstOrDefault(r => r.Name == "Selected");
        }
        private void LoadUnitsProperties()
        {
            Units.Add(new UnitsUtils() { Name = Localizer.Translate("Meters"), Units = UnitsName.Meters });
            Units.Add(new UnitsUtils() { Name = Localizer.Translate("Centimeters"), Units = UnitsName.Centimeters });
            Units.Add(new UnitsUtils() { Name = Localizer.Translate("Feet"), Units = UnitsName.Feet });
            Units.Add(new UnitsUtils() { Name = Localizer.Translate("Inchs"), Units = UnitsName.Inchs });
            // Selects by the translated name, so it matches the Meters entry added above.
            SelectedUnitsItem = Units.FirstOrDefault(r => r.Name == Localizer.Translate("Meters"));
        }
        #endregion
        #region Getters\Setters
        public ImportMode ImportMode { 
            get => _ImportMode;
            set {
                // Only a LocateObjects request is checked; other modes pass straight through.
                if (value.Equals(ImportMode.LocateObjects) && BlockLocateObjects)
                {
                    // The database window is disabled while the dialog is shown and re-enabled
                    // afterwards.
                    DatabaseViewModel?.IsEnabledWindow(false);
                    TaskDialog dialog = new TaskDialog(Localizer.Translate("Err"))
                    {
                        MainIcon = TaskDialogIcon.TaskDialogIconWarning,
                        CommonButtons = TaskDialogCommonButtons.Ok,
                        MainInstruction = Localizer.Translate("err_block"),
                        TitleAutoPrefix = false
                    };
                    dialog.Show();
                    DatabaseViewModel?.IsEnabledWindow(true);
                    // The requested mode is replaced, so the property ends as CreateTopography and
                    // the notification reports that value.
                    value = ImportMode.CreateTopography;
                }
                _ImportMode = value;
                OnPropertyChanged(nameof(ImportMode));
                // Assigning the field back to the property reruns its setter, which ignores the
                // value and recomputes it from the new mode.
                IsEnabledToposolidTypes = _IsEnabledToposolidTypes;
                DatabaseViewModel?.UpdateSelectedFamilySymbol(false);
            }
        }
        public bool IsVisibleToposolidTypes { 
            get => _IsVisibleToposolidTypes;
            set
            {
                _IsVisibleToposolidTypes = value;
                OnPropertyChanged(nameof(IsVisibleToposolidTypes));
            }
        } 

        public bool IsEnabledToposolidTypes
        {
            get => _IsEnabledToposolidTypes;
            set
            {
                // The incoming value is discarded. Example: not started from topography tools and
                // mode LocateObjects gives false; with mode CreateTopography it gives true;
                // started from topography tools always gives false.
                if (IsStartedFromTopographyTools) value = false;
                else value = ImportMode.Equals(ImportMode.CreateTopography);
                _IsEnabledToposolidTypes = value;
                OnPropertyChanged(nameof(IsEnabledToposolidTypes));
            }
        }

        public bool IsEnabledImportProperties { 
            get => _IsEnabledImportProperties;
            set
            {
                _IsEnabledImportProperties = value;
                OnPropertyChanged(nameof(IsEnabledImportProperties));
            }
        }

        public bool DuplicateFamilyType
        {
            get => _DuplicateFamilyType;
            set
            {
                _DuplicateFamilyType = value;
                OnPropertyChanged(nameof(DuplicateFamilyType));
                DatabaseViewModel?.UpdateSelectedFamilySymbol(false);
            }
        }

        public ObservableCollection<ElementType> ToposolidTypes { 
            get => _ToposolidTypes;
            // Replacing the collection raises no notification; the loaders assign it only during
            // construction.
            set { _ToposolidTypes = value; }
        }

        public ElementType SelectedToposolidType { 
            get => _SelectedToposolidType;
            set 
            { 
                _SelectedToposolidType = value;
                OnPropertyChanged(nameof(SelectedToposolidType));
            } 
        }

        public CoordinateSystemBasis CoordinateSystemBasis { 
            get => _CoordinateSystemBasis;
            set 
            { 
                _CoordinateSystemBasis = value;
                OnPropertyChanged(nameof(CoordinateSystemBasis));
            }
        }

        public ObservableCollection<ElevationBase> ElevationBases { 
            get => _ElevationBases;
            // Like ToposolidTypes, replacing the collection raises no notification.
            set { _ElevationBases = value; }
        }

        public ElevationBase SelectedElevationBase { 
            get => _SelectedElevationBase;
            set 
            {
                _SelectedElevationBase = value;
                OnPropertyChanged(nameof(SelectedElevationBase));
            } 
        }

        public ObservableCollection<UnitsUtils> Units { 
            get => _Units;
            set { _Units = value; }
        }

        public UnitsUtils SelectedUnitsItem { 
            get => _SelectedUnitsItem;
            set 
            {
                _SelectedUnitsItem = value;
                OnPropertyChanged(nameof(SelectedUnitsItem));
            } 
        }

        /// <summary>
        /// Raises no notification, so bindings do not see changes made through this setter.
        /// </summary>
        public ElementId SelectedFamilySymbol {
            get => _SelectedFamilySymbol;
            set { _SelectedFamilySymbol = value; }
        }

        public bool IsStartedFromTopographyTools { 
            get => _IsStartedFromTopographyTools;
            set 
            { 
                _IsStartedFromTopographyTools = value;
                OnPropertyChanged(nameof(IsStartedFromTopographyTools));
                // Recomputes IsEnabledToposolidTypes, because its value depends on this flag.
                IsEnabledToposolidTypes = _IsEnabledToposolidTypes;
            }
        }

        public bool BlockLocateObjects
        {
            get => _BlockLocateObjects;
            set
            {
                _BlockLocateObjects = value;
                OnPropertyChanged(nameof(BlockLocateObjects));
            }
        }

        #endregion
        #region Commands
        public ICommand ImportAllCommand
        {
            get
            {
                // Created on first access and cached, so later reads return the same command
                // instance.
                return _ImportAllCommand ?? (_ImportAllCommand = new RelayCommand(
                    () => ImportPoints(true), true));
            }
        }

        public ICommand ImportOnlySelectedRowsCommand
        {
            get
            {
                return _ImportOnlySelectedRowsCommand ?? (_ImportOnlySelectedRowsCommand = new RelayCommand(
                    () => ImportPoints(false), true));
            }
        }
        #endregion

        private void ImportPoints(bool All)
        {
            // Without a controller or starter nothing happens, and ImportAll is left unchanged.
            if (ImportListController.Instance?.Starter == null) return;
            ImportAll = All;
            switch (ImportMode)
            {
                case ImportMode.CreateTopography:
                    // When started from topography tools, topography is created right away and its
                    // points are stored on the starter. If creation fails, the method returns
                    // early and the window stays open.
                    if (ImportListController.Instance?.Starter?.IsStartedFromTopographyTools == true)
                    {
                        TopographyCreator import = new TopographyCreator(Doc, DatabaseViewModel, ImportListController.Instance.Starter.IsStartedFromTopographyTools);
                        if (import.TryCreateTopography())
                        {
                            ImportListController.Instance.Starter.Points = import.points;
                        }
                        else
                        {
                            return;
                        }
                    }
                    else
                    {
                        // Otherwise the work is only requested: the controller reads uiAction
                        // after the window is gone.
                        ImportListController.Instance.uiAction = UIAction.CreateTopography;
                    }
                    break;
                case ImportMode.LocateObjects:
                    ImportListController.Instance.uiAction = UIAction.LocateObjects;
                    break;
                // Any other mode records no action, but the window is still closed below.
                default:
                    break;
            }
            // The tools path closes the window directly, swallowing any exception. The other path
            // sends Escape to end the window.
            if (ImportListController.Instance?.Starter?.IsStartedFromTopographyTools == true)
            {
                try
                {
                    this.DatabaseViewModel?.ImportListWindow?.Close();
                }
                catch (Exception) { }
            }
            else WindowPlacement.PressEscape();
        }
    }
}
