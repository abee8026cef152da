/*
 * Backs the planting groups tab. It loads group definitions stored as JSON in the Revit project
 * and lets the user create, duplicate, edit, import, export and remove them. Changes are written
 * back to the project store, type parameters, schedules and placed instances. The user edits a
 * working copy in EditingGroup while SelectedGroup holds the stored instance from ListOfGroups;
 * EditGroup validates the copy, puts it into the list and hands off to
 * SaveChangesAndReconfigurePreview. Changes to the copy feed a 150 ms debounce timer that pushes
 * its family types to the shared preview service, and SuspendPreviewUpdates blocks that path while
 * several properties change at once. LoadData builds the floor, align-with and placing-method
 * lists that loading and creating groups look up, so it has to run first.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Threading;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;
using DisperseElementsNew.Common.Entities.ScatterBuild;
using EnvironmentTextBox;
using MultiLan;
using Newtonsoft.Json;
using PlantingAreaSchedule.PublicClasses;
using PlantingFamilyManager.Exceptions;
using PlantingFamilyManager.Handlers;
using PlantingFamilyManager.Main;
using PlantingFamilyManager.Views.ElementPreviewView;
using PlantingFamilyManager.Views.ModifyGraphicRepresentationView.Commands;
using PlantingFamilyManager.Views.PlantingFamilyManagerView.Commands;
using PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities;
using PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities.Groups;
using PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities.JsonEntities;
using MessageBox = System.Windows.MessageBox;

namespace PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewModels
{
    public class PlantingGroupsViewModel : TabViewModelBase
    {
        private Document _doc;
        private ObservableCollection<EnvPlantingFamilySymbol> _listOfFamilySymbols;
        private ListCollectionView _listOfFloors;
        private ObservableCollection<DisplayItem<GroupNameLogicType>> _listForAlignWith;
        private ObservableCollection<DisplayItem<PlacingMethod>> _listForPlacingMethod;
        private ObservableCollection<EnvPlantingGroup> _listOfGroups;
        /// <summary>
        /// Shared preview service; detail level, display style, element updates, commit and
        /// rollback all go through it.
        /// </summary>
        private readonly PreviewTransactionService _previewService;
        private ObservableCollection<EnvViewDetailLevel> _detailLevelsGroup;
        private EnvViewDetailLevel _selectedDetailLevelGroup;
        private ObservableCollection<EnvViewDisplayStyle> _displayStylesGroup;
        private EnvViewDisplayStyle _selectedDisplayStyleGroup;

        /// <summary>
        /// One placeholder entry shown at the top of the symbol combo box; the same instance is
        /// given to new groups through Initialize and returned by GetPlaceholderSymbol.
        /// </summary>
        private readonly EnvPlantingFamilySymbol _placeholderSymbol = new EnvPlantingFamilySymbol($"{AppResStrings.ComboBoxSelectSymbol}");
        
        private readonly CompositeCollection _symbolsForComboBox;
        public CompositeCollection SymbolsForComboBox => _symbolsForComboBox;

        /// <summary>
        /// Nesting depth of live PreviewSuspension guards; while it is above zero,
        /// OnGroupPreviewStateChanged returns without scheduling a preview update.
        /// </summary>
        private int _suspendPreviewUpdatesCounter = 0;

        /// <summary>
        /// Created on the first preview request and then reused, so repeated requests restart one
        /// timer instead of stacking several.
        /// </summary>
        private DispatcherTimer _updateTimer;

        /// <summary>
        /// Raised with the group name to get a save path from the view; a missing handler or an
        /// empty result cancels the export.
        /// </summary>
        public event Func<string, string> RequestSaveFilePath;
        /// <summary>
        /// Gets a file to import from the view; a missing handler or an empty result cancels the
        /// import.
        /// </summary>
        public event Func<string> RequestOpenFilePath;

        #region Properties  

        
        /// <summary>
        /// Reads ResourceConfigurator.Icon on every get; nothing is cached here.
        /// </summary>
        public ImageSource DuplicateWarningIcon
        {
            get
            {
                var imageSource = ResourceConfigurator.Icon;
                return imageSource;
            }
        }
        public PlantingGroupsViewModel(Document activeDoc, ObservableCollection<EnvPlantingFamilySymbol> sourceCollection, PreviewTransactionService previewService, ObservableCollection<EnvViewDetailLevel> detailLevels, ObservableCollection<EnvViewDisplayStyle> displayStyles)
        {
            // Every can-execute check here looks only at EditingGroup, and the import command has
            // none.
            SaveGroupAsCommand = new RelayCommand(OpenSaveDialog, CanOpenSaveDialog);
            ImportFromFileCommand = new RelayCommand(OpenOpenDialog);
            EditTypeCommand = new RelayCommand(EditType, CanEditType);
            DuplicateTypeCommand = new RelayCommand(DuplicateType, IsFloorExist);
            RemoveTypeCommand = new RelayCommand(RemoveType, CanRemoveType);

            // Returns true only when the passed value equals 0.
            ValidateZeroRatioCommand = new RelayCommandWithResult(x => x == 0);

            Header = AppResStrings.TabHeaderGroups;
            Doc = activeDoc;
            _previewService = previewService;
            DetailLevelsGroup = detailLevels;
            DisplayStylesGroup = displayStyles;
            
            // The shared symbol collection is held by reference, so symbols added or removed
            // elsewhere also appear in the combo box below.
            ListOfFamilySymbols = sourceCollection;

            var placeholderCollection = new ObservableCollection<EnvPlantingFamilySymbol> { _placeholderSymbol };

            // The placeholder comes first, then the live symbols; WPF's CollectionContainer
            // follows the ObservableCollection's change notifications, so the combo box stays in
            // step with the source list.
            var composite = new CompositeCollection();
            composite.Add(new CollectionContainer { Collection = placeholderCollection });
            composite.Add(new CollectionContainer { Collection = ListOfFamilySymbols });

            _symbolsForComboBox = composite;
        }
        
        public Document Doc 
        {
            get => _doc;
            set
            {
                _doc = value; 
                OnPropertyChanged(nameof(Doc));
            }
        }

        public ObservableCollection<EnvPlantingFamilySymbol> ListOfFamilySymbols 
        {
            get => _listOfFamilySymbols;
            private set 
            {
                _listOfFamilySymbols = value;
                OnPropertyChanged(nameof(ListOfFamilySymbols));
            }
        }

        public ObservableCollection<DisplayItem<GroupNameLogicType>> ListForAlignWith 
        {
            get => _listForAlignWith;
            private set
            {
                _listForAlignWith = value;
                OnPropertyChanged(nameof(ListForAlignWith));
            }
        }
        
        public ObservableCollection<DisplayItem<PlacingMethod>> ListForPlacingMethod 
        {
            get => _listForPlacingMethod;
            private set
            {
                _listForPlacingMethod = value;
                OnPropertyChanged(nameof(ListForPlacingMethod));
            }
        }

        public ListCollectionView ListOfFloors
        {
            get => _listOfFloors; 
            private set
            {
                _listOfFloors = value;
                OnPropertyChanged(nameof(ListOfFloors));
            }
        }

        public ObservableCollection<EnvPlantingGroup> ListOfGroups 
        {
            get => _listOfGroups;
            private set
            {
                _listOfGroups = value;
                OnPropertyChanged(nameof(ListOfGroups));
            }    
        }
        
        private EnvPlantingGroup _selectedGroup;
        public EnvPlantingGroup SelectedGroup 
        {
            get => _selectedGroup;
            set
            {
                _selectedGroup = value;
                OnPropertyChanged(nameof(SelectedGroup));
                // Outside edit mode every selection replaces the working copy with a fresh clone,
                // so edits never touch the stored instance until EditGroup puts the copy into the
                // list; in edit mode the current copy is kept.
                if (!IsEditMode && value is not null)
                {
                    EditingGroup = value.Clone();
                }
                
            }
        }
        
        private EnvPlantingGroup _editingGroup;
        public EnvPlantingGroup EditingGroup 
        {
            get => _editingGroup;
            set
            {
                // The handler moves from the old group to the new one, so only the current working
                // copy can request preview refreshes.
                if (_editingGroup != null)
                {
                    _editingGroup.PreviewStateChanged -= OnGroupPreviewStateChanged;
                }
                _editingGroup = value;
                OnPropertyChanged(nameof(EditingGroup));

                if (_editingGroup != null)
                {
                    _editingGroup.PreviewStateChanged += OnGroupPreviewStateChanged;
                }

                // A refresh is requested for every new value, null included; inside
                // SuspendPreviewUpdates this call is ignored and the guard decides whether to
                // refresh on release.
                OnGroupPreviewStateChanged();
            }
        }
        
        public ObservableCollection<EnvViewDetailLevel> DetailLevelsGroup 
        {
            get => _detailLevelsGroup;
            set
            {
                _detailLevelsGroup = value;
                OnPropertyChanged(nameof(DetailLevelsGroup));
            }
        }
        
        public EnvViewDetailLevel SelectedDetailLevelGroup 
        {
            get => _selectedDetailLevelGroup;
            set
            {
                _selectedDetailLevelGroup = value;
                OnPropertyChanged(nameof(SelectedDetailLevelGroup));
                // This call goes straight to the service and is not gated by the suspension
                // counter, so the preview follows the choice at once, even during LoadData.
                _previewService.UpdateDetailLevel(_selectedDetailLevelGroup, true);
            }
        }
        
        public ObservableCollection<EnvViewDisplayStyle> DisplayStylesGroup 
        {
            get => _displayStylesGroup;
            set
            {
                _displayStylesGroup = value;
                OnPropertyChanged(nameof(DisplayStylesGroup));
            }
        }
        
        public EnvViewDisplayStyle SelectedDisplayStyleGroup 
        {
            get => _selectedDisplayStyleGroup;
            set
            {
                _selectedDisplayStyleGroup = value;
                OnPropertyChanged(nameof(SelectedDisplayStyleGroup));
                _previewService.UpdateDisplayStyle(_selectedDisplayStyleGroup, true);
            }
        }
        
        private bool _createScheduleEnabled = true;
        public bool CreateScheduleEnabled 
        {
            get => _createScheduleEnabled;
            set
            {
                _createScheduleEnabled = value;
                OnPropertyChanged(nameof(CreateScheduleEnabled));
            }
        }
        
        #endregion

        #region Commands

        public RelayCommand SaveGroupAsCommand { get; }
        public RelayCommand ImportFromFileCommand { get; }
        public RelayCommand EditTypeCommand { get; }
        public RelayCommand DuplicateTypeCommand { get; }
        public RelayCommand RemoveTypeCommand { get; }
        public RelayCommandWithResult ValidateZeroRatioCommand { get; }

        /// <summary>
        /// Any exception from EditGroup, including ones from Revit transactions, is shown to the
        /// user with its full text instead of leaving the form.
        /// </summary>
        protected override void OnSaveChanges()
        {
            try
            {
                EditGroup();
            }
            catch (Exception ex)
            {
                MessageBox.Show(
                    $"{AppResStrings.LogicalError}{Environment.NewLine}{Environment.NewLine}" +
                    $"{AppResStrings.PleaseSentErrorMessageToDeveloper}" +
                    $"\r\n\r\n{ex}",
                    caption: AppResStrings.ApplicationName,
                    MessageBoxButton.OK, MessageBoxImage.Error);
            }
            
        }

        /// <summary>
        /// Checks run in a fixed order: the name, at least one row with a symbol, the percentage
        /// sum, then the floor category. Each failure shows a message and returns with edit mode
        /// still on, so the user can correct the copy.
        /// </summary>
        private void EditGroup()
        {
            // With nothing to save, edit mode simply ends.
            if (EditingGroup == null)
            {
                IsEditMode = false;
                return;
            }

            if (string.IsNullOrEmpty(EditingGroup.Name))
            {
                MessageBox.Show($"{AppResStrings.GroupNameEmpty}", caption: AppResStrings.ApplicationName,
                    MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // At least one row must have a symbol; rows without one may remain alongside it.
            if (EditingGroup.Types == null || !EditingGroup.Types.Any(x => x.Type != null))
            {
                MessageBox.Show($"{AppResStrings.GroupTypesEmpty}", caption: AppResStrings.ApplicationName,
                    MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // Rows with a ratio not above double.Epsilon are left out of the sum. For example,
            // rows of 60, 50 and 0 give 110 and are rejected, while 40 and 30 give 70 and lead to
            // the distribution below.
            var types = EditingGroup.Types.Where(x => x.RatioPercent > double.Epsilon).ToList();
            var sumPercent = types.Sum(x => x.RatioPercent);
            if (sumPercent > 100)
            {
                MessageBox.Show($"{AppResStrings.TotalPercentageGreater}", caption: AppResStrings.ApplicationName,
                    MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // types.Any() keeps a group whose ratios are all zero (sum 0, no positive rows) from
            // reaching DistributeRemainingPercent.
            if (sumPercent < 100 && types.Any())
            {
                EditingGroup.DistributeRemainingPercent();
            }

            // This runs before anything is written, so declining the floor warning leaves the
            // list, the project and edit mode unchanged.
            if (!CheckChangedFloor())
            {
                return;
            }
            
            // Called before the list changes; it may already delete an existing schedule after
            // asking, and its result says whether the save has to create a new schedule.
            var createSchedule = TurnOnTypeSchedule(EditingGroup);

            // Groups are matched by GuidValue; an existing one is replaced at the same index, so
            // list order and the bound row stay in place.
            var existingGroup = ListOfGroups.FirstOrDefault(x => x.GuidValue.Equals(EditingGroup.GuidValue));
            if (existingGroup != null)
            {
                var index = ListOfGroups.IndexOf(existingGroup);
                ListOfGroups[index] = EditingGroup;
            }
            else
            {
                // Name uniqueness is checked only for groups new to the list, using case-sensitive
                // string Equals.
                var existGroupWithSameName = ListOfGroups.FirstOrDefault(x => x.Name.Equals(EditingGroup.Name));
                if (existGroupWithSameName != null)
                {
                    MessageBox.Show($"{AppResStrings.GroupNameUsedError}", caption: AppResStrings.ApplicationName,
                        MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                ListOfGroups.Add(EditingGroup);
            }

            // Edit mode is still on here, so the SelectedGroup setter does not clone; the working
            // copy itself becomes the stored, selected group.
            SelectedGroup = EditingGroup;
            SelectedGroup.IsNewlyCreated = false;
            // SaveChangesAndReconfigurePreview reads EditingGroup.IsModified, so it runs before
            // AcceptChanges is called on the same object.
            SaveChangesAndReconfigurePreview(createSchedule);
            SelectedGroup.AcceptChanges();
            IsEditMode = false;
        }

        /// <summary>
        /// Returns false only when the user refuses the warning about a changed floor category.
        /// Every other path passes, including a new or duplicated group whose GuidValue differs
        /// from SelectedGroup.
        /// </summary>
        private bool CheckChangedFloor()
        {
            var hasPassedFirstTest = true;

            if (SelectedGroup != null && !SelectedGroup.FloorRepresentation.IsNone)
            {
                var isSameGroup = string.Equals(SelectedGroup.GuidValue, EditingGroup.GuidValue);
                if (isSameGroup)
                {
                    // Categories are compared as strings. Switching a group from a floor type to a
                    // toposolid type changes BuiltInCategoryName and raises the warning; choosing
                    // another floor type does not.
                    var isCategoryChanged = !string.Equals(EditingGroup.FloorRepresentation.BuiltInCategoryName.ToString(), 
                        SelectedGroup.FloorRepresentation.BuiltInCategoryName.ToString());
                    if (isCategoryChanged)
                    {
                        var userClick = MessageBox.Show(
                            $"{AppResStrings.GroupFloorWarning}",
                            caption: AppResStrings.WarningWindowCaption,
                            MessageBoxButton.YesNo, MessageBoxImage.Warning);

                        // On Yes, the group's schedule and all its placed instances are removed
                        // before saving, each in its own transaction.
                        if (userClick == MessageBoxResult.Yes)
                        {
                            // Delete schedule
                            if (!string.IsNullOrEmpty(EditingGroup.ScheduleId))
                            {
                                // A unique id whose element is gone yields null; then no
                                // transaction is opened, but the stored id is still cleared below.
                                var scheduleId = _doc.GetElement(EditingGroup.ScheduleId)?.Id;
                                if (scheduleId != null)
                                {
                                    using (Transaction transaction = new Transaction(Doc, AppResStrings.TransactionNameDeleteSchedule))
                                    {
                                        transaction.Start();
                                        {
                                            try
                                            {
                                                _doc.Delete(scheduleId);
                                            }
                                            catch (Exception e)
                                            {
                                            }
                                        }
                                        transaction.Commit();
                                    }
                                }
                                
                                EditingGroup.ScheduleId = null;
                            }

                            // Delete all instances of the group
                            var dotInstances = ElementGroupQuery.GetByGroupGuidValue(_doc, EditingGroup.GuidValue);
                            // Instances are looked up by the group's GuidValue; when none are
                            // found, no transaction is started.
                            var hasInstances = dotInstances.Any();
                            if (hasInstances)
                            {
                                using (Transaction transaction = new Transaction(Doc, AppResStrings.TransactionNameDeleteInstance))
                                {
                                    transaction.Start();
                                    {
                                        try
                                        {
                                            _doc.Delete(dotInstances);
                                        }
                                        catch (Exception e)
                                        {
                                        }
                                    }
                                    transaction.Commit();
                                }
                            }
                        }
                        else
                        {
                            hasPassedFirstTest = false;
                        }
                    }
                }
            }

            return hasPassedFirstTest;
        }


        

        /// <summary>
        /// Acts only for a real floor type with a valid id. It records the pending request and
        /// reload mode in ApplicationSettings, cleans and rolls back the preview, and closes the
        /// window after saving its layout.
        /// </summary>
        private void EditType()
        {
            if (EditingGroup == null) return;
            if (EditingGroup.FloorRepresentation == null || EditingGroup.FloorRepresentation.IsNone) return;

            if (EditingGroup.FloorRepresentation.Id != ElementId.InvalidElementId)
            {
                ApplicationSettings.CurrentState = RequestId.EditTypeGroups;
                ApplicationSettings.ReloadFormMode = ReloadFormMode.AfterEditType;
                ApplicationSettings.UserEsc = true;
                _previewService.CleanAndRollback();
                DisableFormInvoke();
                WindowLayout.SaveLayout();
                WindowLayout.CloseWindow();
            }
        }

        /// <summary>
        /// The steps run in order: ensure project parameters, store the list, optionally create a
        /// schedule and store again, then, for a modified group, write parameters, update instances
        /// and rebuild scatter and schedule. Preview commit and the form re-enable always run last.
        /// </summary>
        public void SaveChangesAndReconfigurePreview(bool createSchedule)
        {
            DisableFormInvoke();
            try
            {
                // Make sure all parameters are created in project
                SoftscapeParametersBL.EnsureTypeParameters(_doc);
                SoftscapeParametersBL.EnsureInstanceParameters(_doc);
                if (EditingGroup != null)
                {
                    // One set of dynamic parameters is ensured per type row, counting rows without
                    // a symbol; three rows ask for three sets.
                    SoftscapeParametersBL.EnsureDynamicParameters(_doc, EditingGroup.Types.Count);
                }

                // The full list goes to the project store here. When a schedule is created, it is
                // stored again afterwards, so the ScheduleId set on EditingGroup (the same
                // instance held in ListOfGroups after EditGroup) is saved too.
                SaveDataToJson();

                if (createSchedule)
                {
                    // The active graphical view is kept in ApplicationSettings before the schedule
                    // is created.
                    ApplicationSettings.ViewBeforeSchedule = new UIDocument(_doc).ActiveGraphicalView;
                    TurnOnScheduleAndSaveToJson();
                    SaveDataToJson();
                }

                // True only for a non-null group whose IsModified is set; unchanged groups skip
                // parameter writing, instance updates and rebuilds.
                if (EditingGroup is {IsModified: true })
                {
                    var oldGuid = EditingGroup.GuidValue;
                    using (var transaction = new Transaction(_doc))
                    {
                        transaction.Start(AppResStrings.TransactionNameSaveGroup);
                        {
                            // Parameter values are committed in their own transaction before the
                            // instance update and scatter rebuild that follow.
                            SoftscapeParametersBL.SetAllParameterValues(_doc, EditingGroup);
                        }
                        transaction.Commit();
                    }

                    // The instance update and the scatter rebuild each have their own try, so a
                    // failure in one does not stop the next step.
                    if (ApplicationFacade.SoftscapeUpdater != null)
                    {
                        try
                        {
                            ApplicationFacade.SoftscapeUpdater.UpdateInstances(Doc, oldGuid);
                        }
                        catch (Exception updErr)
                        {
                        }
                    }
                    
                    try
                    {
                        AreaScatterBuilder.RebuildScatterElements(Doc, oldGuid);
                    }
                    catch (Exception rebuildErr)
                    {
                    }

                    // === REBUILD SCHEDULE FOR UPDATED GROUP ===
                    if (!createSchedule &&
                        EditingGroup.CreateTypeSchedule &&
                        !string.IsNullOrEmpty(EditingGroup.ScheduleId))
                    {
                        // Skipped when this save has just created the schedule; otherwise an
                        // existing schedule is rebuilt for the group's GuidValue.
                        try
                        {
                            var rebuilder = new ViewScheduleRebuilderPublic();
                            rebuilder.Rebuild(new UIDocument(_doc).Application, new List<string> { oldGuid });
                        }
                        catch (Exception builderErr)
                        {
                        }
                    }
                }

                // Runs on every save, changed or not, and then queues a debounced preview refresh.
                _previewService.CommitAndReconfigure(null);
                OnGroupPreviewStateChanged();
            }
            finally
            {
                // The finally block re-enables the form even when a step throws.
                EnableFormInvoke();
            }
        }

        /// <summary>
        /// Expects deletedMix to be already out of ListOfGroups, because the JSON written first is
        /// the current list. One transaction then deletes the group's schedule and instances and
        /// clears the values on its floor type.
        /// </summary>
        public void CleanMixData(EnvPlantingGroup deletedMix)
        {
            DisableFormInvoke();
            SaveDataToJson();

            using (var transaction = new Transaction(_doc, AppResStrings.TransactionNameDelete))
            {
                transaction.Start();
                {
                    // All three removals share one try, so an exception skips the rest of them,
                    // while the transaction is still committed.
                    try
                    {
                        if (!string.IsNullOrEmpty(deletedMix.ScheduleId))
                        {
                            var scheduleElement = _doc.GetElement(deletedMix.ScheduleId);
                            if (scheduleElement != null)
                            {
                                _doc.Delete(scheduleElement.Id);
                            }
                        }

                        var dotInstances = ElementGroupQuery.GetByGroupGuidValue(_doc, deletedMix.GuidValue);
                        if (dotInstances.Any())
                        {
                            _doc.Delete(dotInstances);
                        }

                        // Type parameter values are cleared on the floor type the group used.
                        if (deletedMix.FloorRepresentation != null && !deletedMix.FloorRepresentation.IsNone)
                        {
                            var floor = _doc.GetElement(deletedMix.FloorRepresentation.Id);
                            SoftscapeParametersBL.ClearTypeParametersValues(floor);
                        }
                    }
                    catch (Exception e)
                    {
                    }
                }
                transaction.Commit();
            }

            _previewService.CommitAndReconfigure(null);
            OnGroupPreviewStateChanged();
            EnableFormInvoke();
        }

        /// <summary>
        /// Creates schedules for the group's GuidValue in one transaction and keeps the unique id
        /// of the first one returned on EditingGroup. If none is returned or creation throws,
        /// ScheduleId keeps its previous value.
        /// </summary>
        private void TurnOnScheduleAndSaveToJson()
        {
            try
            {
                using (var tr = new Transaction(_doc))
                {
                    var scheduleCreator = new MixScheduleCreatorPublic();
                    var groupId = new List<string>() { EditingGroup.GuidValue };

                    IList<ViewSchedule> viewSchedules;
                    tr.Start(AppResStrings.TransactionNameCreateSchedule);
                    {
                        viewSchedules = scheduleCreator.Create(new UIDocument(_doc).Application, groupId);
                    }
                    tr.Commit();

                    if (viewSchedules != null && viewSchedules.Any())
                    {
                        var viewSchedule = viewSchedules[0];
                        EditingGroup.ScheduleId = viewSchedule.UniqueId;
                    }
                }
            }
            catch (Exception e)
            {
            }
        }
        
        /// <summary>
        /// Discards edits by cloning the selection again, or clears the copy when nothing is
        /// selected; on release the preview is refreshed only if the discarded copy had changes.
        /// </summary>
        protected override void OnBackChanges()
        {
            var isModified = EditingGroup != null && EditingGroup.IsModified;
            using (SuspendPreviewUpdates(isModified))
            {
                if (SelectedGroup != null)
                {
                    EditingGroup = SelectedGroup.Clone();
                }
                else
                {
                    EditingGroup = null;
                }
            }
            IsEditMode = false;
        }

        /// <summary>
        /// The fresh clone matches the stored group, so its preview request is suppressed and not
        /// replayed on release.
        /// </summary>
        protected override void OnEditApply()
        {
            if (SelectedGroup != null)
            {
                IsEditMode = true;
                using (SuspendPreviewUpdates(false))
                {
                    EditingGroup = SelectedGroup.Clone();
                }
            }
        }

        /// <summary>
        /// Needs at least one real floor type. The new group takes the first non-None floor in the
        /// source list's order, not the sorted view's order, plus the first real align and placing
        /// options.
        /// </summary>
        protected override void OnCreateNew()
        {
            var selectedFloorRepresentation = ListOfFloors.SourceCollection.Cast<EnvGroupFloor>()
                .FirstOrDefault(x => !x.IsNone);

            if (selectedFloorRepresentation == null)
            {
                MessageBox.Show($"{AppResStrings.GroupAtLeast}", caption: AppResStrings.ApplicationName,
                    MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            using (SuspendPreviewUpdates())
            {
                IsEditMode = true;
                // GridSize gets a fixed default, the schedule option starts off, and
                // IsNewlyCreated stays set until EditGroup stores the group.
                EditingGroup = new EnvPlantingGroup(_doc, this)
                {
                    GuidValue = Guid.NewGuid().ToString(),
                    Name = string.Empty,
                    Types = new ObservableCollection<EnvTypeRatio>(),
                    GridSize = 32.80839895013123,
                    CreateTypeSchedule = false,
                    FloorRepresentation = selectedFloorRepresentation,
                    AlignWithOption = ListForAlignWith.FirstOrDefault(x => !x.IsNone),
                    PlacingMethod = ListForPlacingMethod.FirstOrDefault(x => !x.IsNone),
                    IsNewlyCreated = true
                };
                // Initialize runs inside the suspension, so the preview refreshes once, after the
                // group is fully set up, when the guard is released.
                EditingGroup.Initialize(_placeholderSymbol);
            }
        }
        
        /// <summary>
        /// Reads IsModified of the working copy; Finish calls this only in edit mode.
        /// </summary>
        protected override bool CheckIfUnsavedDataExists()
        {
            var result = EditingGroup.IsModified;
            return result;
        }
        
        /// <summary>
        /// Rebuilds ListOfGroups from the project store; a missing or empty entry leaves an empty
        /// list.
        /// </summary>
        private void FetchSavedGroupsFromJson()
        {
            var shouldSaveAfterLoad = false;
            ListOfGroups = new ObservableCollection<EnvPlantingGroup>();
            var groupsJson = ProjectStore.Read(_doc, AppResStrings.JsonKeyGroups);
            if (string.IsNullOrEmpty(groupsJson)) return;

            var jsonGroups = JsonConvert.DeserializeObject<List<JsonGroup>>(groupsJson);
            if (!jsonGroups.Any()) return;

            // Select is lazy: the lambda, and with it shouldSaveAfterLoad, runs only when the
            // ObservableCollection constructor enumerates it below, which happens before the flag
            // is checked.
            var list = jsonGroups
                .Select(jsonGroup =>
                {
                    // Align and placing values are matched by RealName to items built in LoadData,
                    // and a value with no match gives null. Rows with an empty TypeId are dropped,
                    // and stored fractions are scaled, so 0.25 becomes 25.
                    var group = new EnvPlantingGroup(_doc, this)
                    {
                        GuidValue = jsonGroup.GuidValue,
                        Name = jsonGroup.Name,
                        GridSize = jsonGroup.GridSize,
                        FloorRepresentation = jsonGroup.FloorId.GetFloorFromUniqueId(_doc),
                        AlignWithOption = ListForAlignWith.FirstOrDefault(x => x.RealName == jsonGroup.AlignWith),
                        PlacingMethod = ListForPlacingMethod.FirstOrDefault(x => x.RealName == jsonGroup.PlacingMethod),
                        CreateTypeSchedule = jsonGroup.CreateTypeSchedule,
                        ScheduleId = jsonGroup.ScheduleId,
                        Types = new ObservableCollection<EnvTypeRatio>(jsonGroup.Types
                            .Where(type => !string.IsNullOrEmpty(type.TypeId))
                            .Select(type => new EnvTypeRatio
                            {
                                Type = _doc.GetElement(type.TypeId) as FamilySymbol,
                                RatioAmount = type.RatioAmount,
                                RatioPercent = type.RatioPercent * 100,
                                Spacing = type.NoOverlap,
                                Density = type.Density
                            }))
                    };

                    // A type id that no longer resolves to a FamilySymbol gives a null Type. Such
                    // a group triggers a save, and SaveDataToJson writes only rows with a symbol,
                    // so those rows drop out of the store.
                    if (group.Types.Any(type => type.Type == null))
                    {
                        shouldSaveAfterLoad = true;
                    }

                    return group;
                });

            ListOfGroups = new ObservableCollection<EnvPlantingGroup>(list);
            if (shouldSaveAfterLoad)
            {
                // Saved with createSchedule false, so loading never creates schedules.
                SaveChangesAndReconfigurePreview(false);
            }
        }

        /// <summary>
        /// Serialises every group, using FinishBot for a missing align option and Dense for a
        /// missing placing method, and writes the JSON to the project store in its own transaction.
        /// </summary>
        private void SaveDataToJson()
        {
            // RatioPercent is divided by 100 when written (25 becomes 0.25), the inverse of the
            // scaling on load; symbols are stored by UniqueId so they can be found again in a
            // later session.
            var assignedGroups = ListOfGroups
                .Select(x => new JsonGroup
                {
                    GuidValue = x.GuidValue,
                    Name = x.Name,
                    GridSize = x.GridSize,
                    FloorId = x.FloorRepresentation.GetUniqueId(_doc),
                    AlignWith = x.AlignWithOption?.RealName ?? GroupNameLogicType.FinishBot,
                    PlacingMethod = x.PlacingMethod?.RealName ?? ViewEntities.Groups.PlacingMethod.Dense,
                    CreateTypeSchedule = x.CreateTypeSchedule,
                    ScheduleId = x.ScheduleId,
                    Types = x.Types.Where(type => type.Type != null).Select(type => new JsonType
                    {
                        TypeId = _doc.GetElement(type.Type.Id)?.UniqueId,
                        RatioAmount = type.RatioAmount,
                        RatioPercent = type.RatioPercent/100,
                        NoOverlap = type.Spacing,
                        Density = type.Density
                    }).ToList()
                })
                .ToList();

            var json = JsonConvert.SerializeObject(assignedGroups, Formatting.Indented);
            // Each call commits its own transaction, so one save that creates a schedule commits
            // the store twice.
            using (Transaction transaction = new Transaction(_doc))
            {
                transaction.Start(AppResStrings.TransactionNameUpdateParameter);
                {
                    ProjectStore.Save(_doc, AppResStrings.JsonKeyGroups, json);
                }
                transaction.Commit();
            }
        }
        
        /// <summary>
        /// Exports the working copy, so unsaved edits are exported too; an unnamed group or a
        /// cancelled dialog does nothing.
        /// </summary>
        private void OpenSaveDialog()
        {
            if(EditingGroup == null) return;

            var groupName = EditingGroup?.Name;
            if (string.IsNullOrEmpty(groupName)) return;

            var userSelectedPath = RequestSaveFilePath?.Invoke(groupName);
            if (string.IsNullOrEmpty(userSelectedPath)) return;

            try
            {
                // Any failure while writing shows a generic localized message; the exception
                // itself is not shown.
                GroupRenamer.SaveJson(EditingGroup, userSelectedPath, Doc);
            }
            catch (Exception e)
            {
                MessageBox.Show(Localizer.GetMessage("Export error.") ?? string.Empty,
                        AppResStrings.ApplicationName, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        
        private void OpenOpenDialog()
        {
            var userSelectedPath = RequestOpenFilePath?.Invoke();
            if (string.IsNullOrEmpty(userSelectedPath)) return;

            try
            {
                // GroupImporter receives the path and this view model; any exception shows a
                // generic localized import error.
                GroupImporter.OpenJson(userSelectedPath, this);
            }
            catch (Exception e)
            {
                MessageBox.Show(Localizer.GetMessage("Import error. Check file content.") ?? string.Empty,
                        AppResStrings.ApplicationName, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        
        /// <summary>
        /// Everything runs under one suspension that refreshes on release, so the many property
        /// changes produce a single preview update at the end.
        /// </summary>
        public override void LoadData()
        {
            DisableFormInvoke();
            using (SuspendPreviewUpdates(true))
            {
                // These lists have to exist before FetchSavedGroupsFromJson, which maps stored
                // values onto their items.
                FetchAndSetPossibleLevels();
                FetchAndSetPossiblePlacingMethod();
                
                // Takes the entry matching the active view's detail level, else the first entry;
                // setting it also updates the preview service.
                var detailLevel = _doc.ActiveView.DetailLevel;
                var availableDetails = DetailLevelsGroup.Where(level => level.RealDetailLevel.CompareTo(detailLevel) == 0);
                if (availableDetails.Any())
                {
                    SelectedDetailLevelGroup = availableDetails.First();
                }
                else
                {
                    SelectedDetailLevelGroup = DetailLevelsGroup.First();
                }
                
                // Edge and rendering variants are folded onto base styles before matching:
                // ShadingWithEdges becomes Shading, and RealisticWithEdges and Rendering become
                // Realistic. The first entry is the fallback.
                var displayStyle = _doc.ActiveView.DisplayStyle;
                if (displayStyle.Equals(DisplayStyle.ShadingWithEdges))
                {
                    displayStyle = DisplayStyle.Shading;
                }
                else if (displayStyle.Equals(DisplayStyle.RealisticWithEdges) || displayStyle.Equals(DisplayStyle.Rendering))
                {
                    displayStyle = DisplayStyle.Realistic;
                }

                var availableDisplayStyles = DisplayStylesGroup.Where(style => style.RealDisplayStyle.Equals(displayStyle));
                if (availableDisplayStyles.Any())
                {
                    SelectedDisplayStyleGroup = availableDisplayStyles.First();
                }
                else
                {
                    SelectedDisplayStyleGroup = DisplayStylesGroup.First();
                }

                // The view is grouped by category and sorted by category, then name, the same
                // setup InitializeData uses.
                ListOfFloors = new ListCollectionView(PossibleFloors().ToList());
                
                ListOfFloors.GroupDescriptions.Add(new PropertyGroupDescription("BuiltInCategoryName"));
                ListOfFloors.SortDescriptions.Add(new SortDescription("BuiltInCategoryName", ListSortDirection.Ascending));
                ListOfFloors.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));

                FetchSavedGroupsFromJson();
                
                // Outside edit mode, selecting the first group also clones it into EditingGroup;
                // with no groups, null leaves EditingGroup as it was.
                SelectedGroup = ListOfGroups.FirstOrDefault();
            }
            EnableFormInvoke();
            IsDataLoaded = true;
        }

        /// <summary>
        /// Rebuilds the floor list, then points the working copy at a floor chosen in this order: a
        /// floor that was not in the old list (the highest ElementId if there are several), else
        /// the floor it already used, else the first real floor.
        /// </summary>
        public override void InitializeData()
        {
            var editingFloorId = EditingGroup?.FloorRepresentation?.Id;
        
            // Ids of the old list are captured before it is replaced; on a first call the set is
            // empty, so every entry counts as new.
            var existingFloorIds = new HashSet<ElementId>();
            if (ListOfFloors?.SourceCollection != null)
            {
                foreach (EnvGroupFloor floor in ListOfFloors.SourceCollection)
                {
                    existingFloorIds.Add(floor.Id);
                }
            }
        
            var groupFloors = PossibleFloors().ToList();
            
            ListOfFloors = new ListCollectionView(groupFloors);
                
            ListOfFloors.GroupDescriptions.Add(new PropertyGroupDescription("BuiltInCategoryName"));
            ListOfFloors.SortDescriptions.Add(new SortDescription("BuiltInCategoryName", ListSortDirection.Ascending));
            ListOfFloors.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
                
            EnvGroupFloor newFloor = null;
                
            var newFloors = groupFloors.Where(floor => !existingFloorIds.Contains(floor.Id))
                .ToList();
                
            if (newFloors.Any())
            {
                // ElementIdComparer decides the order, and the first entry after the descending
                // sort is taken.
                newFloor = newFloors.OrderByDescending(floor => floor.Id, new ElementIdComparer())
                                  .First();
            }
                
            if (newFloor == null)
            {
                if (editingFloorId != null && editingFloorId != ElementId.InvalidElementId)
                {
                    // Matched by ElementId because the old floor objects have been replaced by new
                    // ones.
                    newFloor = ListOfFloors.SourceCollection.Cast<EnvGroupFloor>()
                        .FirstOrDefault(floor => floor.Id == editingFloorId);
                }
            }
                    
            if (newFloor == null)
            {
                newFloor = ListOfFloors.SourceCollection.Cast<EnvGroupFloor>()
                    .FirstOrDefault(floor => !floor.IsNone);
            }

            if (EditingGroup != null)
            {
                // Clearing first means the assignment always goes from null to newFloor, even when
                // newFloor equals the current floor.
                EditingGroup.FloorRepresentation = null;
                EditingGroup.FloorRepresentation = newFloor;
            }
        }
        
        /// <summary>
        /// Offers to save only in edit mode with unsaved changes; the window closes whatever the
        /// answer or the outcome of the save.
        /// </summary>
        public override void Finish()
        {
            if (isEditMode)
            {
                var hasUnsavedData = CheckIfUnsavedDataExists();
                if (hasUnsavedData)
                {
                    var userSelect = MessageBox.Show(AppResStrings.AskSaveDataBeforeFinish, AppResStrings.ApplicationMainTabPlantingGroups, MessageBoxButton.YesNo);
                    if (userSelect == MessageBoxResult.Yes)
                    {
                        OnSaveChanges();
                    }
                }
            }

            RequestCloseInvoke();
        }
        
        /// <summary>
        /// Detaches OnTypesCollectionChanged from the current copy's Types collection.
        /// </summary>
        public override void Closing()
        {
            if (_editingGroup != null)
            {
                if (_editingGroup.Types != null)
                {
                    _editingGroup.Types.CollectionChanged -= OnTypesCollectionChanged;
                }
            }
        }

        /// <summary>
        /// Forwards any change in a Types collection it is attached to into the debounced refresh.
        /// </summary>
        private void OnTypesCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            OnGroupPreviewStateChanged();
        }
        
        /// <summary>
        /// Meant for a using block: the guard raises the counter when created and lowers it on
        /// Dispose. Passing false suppresses the refresh when this guard is the last one released.
        /// </summary>
        public IDisposable SuspendPreviewUpdates(bool triggerUpdateOnResume = true)
        {
            var guard = new PreviewSuspension(this, triggerUpdateOnResume);
            return guard;
        }

        /// <summary>
        /// Each call restarts the 150 ms timer, so five edits 50 ms apart produce one preview
        /// update about 150 ms after the last edit.
        /// </summary>
        private void OnGroupPreviewStateChanged()
        {
            if (_suspendPreviewUpdatesCounter > 0) return;

            if (_updateTimer == null)
            {
                _updateTimer = new DispatcherTimer();
                _updateTimer.Interval = TimeSpan.FromMilliseconds(150);
                _updateTimer.Tick += UpdateTimer_Tick;
            }
            _updateTimer.Stop();
            _updateTimer.Start();
        }
        
        private void UpdateElementPreviewData()
        {
            // Sends null when there is no copy, no rows, or no row with a symbol; otherwise only
            // rows with a symbol are sent.
            if (EditingGroup == null ||
                !EditingGroup.Types.Any() ||
                EditingGroup.Types.All(t => t.Type == null))
            {
                _previewService.UpdateElements(null);
            }
            else
            {
                var validTypes = EditingGroup.Types.Where(t => t.Type != null).ToList();
                _previewService.UpdateElements(validTypes);
            }
        }

        private void UpdateTimer_Tick(object sender, EventArgs e)
        {
            // Stopping the timer first makes each burst of requests produce one tick.
            _updateTimer.Stop();
            UpdateElementPreviewData();
        }

        private bool CanRemoveType(object obj)
        {
            return EditingGroup != null;
        }

        /// <summary>
        /// Copies the working copy with a new GuidValue, no schedule and a free name, and opens it
        /// in edit mode; the copy joins the list only when EditGroup saves it.
        /// </summary>
        private void DuplicateType()
        {
            if (EditingGroup == null) return;

            // The copy is set to the first real floor in source order instead of keeping the
            // original's floor.
            var selectedFloorRepresentation = ListOfFloors.SourceCollection.Cast<EnvGroupFloor>()
                .FirstOrDefault(x => !x.IsNone);

            if (selectedFloorRepresentation == null)
            {
                MessageBox.Show($"{AppResStrings.GroupAtLeast}", caption: AppResStrings.ApplicationName,
                    MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            
            var copyName = EditingGroup.Name;
            var iterator = 1;
            // Suffixes from _1 upward are appended to the original name. With "Mix" and "Mix_1"
            // taken, the copy becomes "Mix_2"; duplicating "Mix_1" gives "Mix_1_1".
            while (ListOfGroups.Any(c => c.Name.Equals(copyName)))
            {
                copyName = $"{EditingGroup.Name}_{iterator}";
                iterator++;
            }

            var newGroup = EditingGroup.Clone();
            // A new GuidValue makes EditGroup add the copy as a new group, and CheckChangedFloor
            // skips its category check.
            newGroup.GuidValue = Guid.NewGuid().ToString();
            // Clearing ScheduleId stops the copy from pointing at the original's schedule.
            newGroup.ScheduleId = null;
            newGroup.Name = copyName;
            newGroup.FloorRepresentation = selectedFloorRepresentation;
            EditingGroup = newGroup;
            IsEditMode = true;
        }

        /// <summary>
        /// After confirmation, removes the group found by GuidValue and selects the first remaining
        /// group, or clears the editor when none is left. CleanMixData then stores the list and
        /// deletes the group's schedule and instances.
        /// </summary>
        private void RemoveGroup()
        {
            if(EditingGroup == null) return;
            var userSelect = MessageBox.Show(AppResStrings.ConfirmGroupRemoveMessage, AppResStrings.ApplicationMainTabPlantingGroups, MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (userSelect != MessageBoxResult.Yes) return;

            var existingGroup = ListOfGroups
                .FirstOrDefault(c => c.GuidValue == EditingGroup.GuidValue);
            if (existingGroup != null)
            {
                var deletedGroup = existingGroup;
                // Refreshes are suppressed during the selection change; CleanMixData queues one
                // afterwards.
                using (SuspendPreviewUpdates(false))
                {
                    ListOfGroups.Remove(existingGroup);
                    if (ListOfGroups.Any())
                    {
                        SelectedGroup = ListOfGroups.First();
                    }
                    else
                    {
                        SelectedGroup = null;
                        EditingGroup = null;
                        IsEditMode = false;
                    }
                    
                }
                // Runs after the removal, so the JSON written by CleanMixData no longer contains
                // the group.
                CleanMixData(deletedGroup);
            }
        }
        
        #endregion

        public void AddImportedGroupAndSaveChanges(EnvPlantingGroup importedGroup)
        {
            using (SuspendPreviewUpdates(false))
            {
                ListOfGroups.Add(importedGroup);
                // Outside edit mode, the selection setter first clones the group into
                // EditingGroup; the line after it replaces that clone with the imported instance.
                SelectedGroup = importedGroup;
                SelectedGroup.AcceptChanges();
                EditingGroup = importedGroup;
            }

            // EditingGroup here is the stored imported group itself, so the schedule setting comes
            // from the imported data and a new schedule id is kept with the stored group.
            SaveChangesAndReconfigurePreview(EditingGroup.CreateTypeSchedule);
        }

        #region Private methods
        
        /// <summary>
        /// Returns true only when a schedule is wanted and none exists, for example when the option
        /// is on and ScheduleId is empty or names a deleted element. With the option off and a
        /// schedule present, the user either deletes it or keeps it, which turns the option back
        /// on; a stale id is just cleared.
        /// </summary>
        private bool TurnOnTypeSchedule(EnvPlantingGroup group)
        {
            if (group.CreateTypeSchedule == true)
            {
                if (!IsScheduleExists(group.ScheduleId))
                {
                    return true;
                }
            }
            else if (!string.IsNullOrEmpty(group.ScheduleId))
            {
                if (IsScheduleExists(group.ScheduleId))
                {
                    var userSelect = MessageBox.Show(AppResStrings.MessageBoxDisableSchedule,
                        AppResStrings.ApplicationMainTabPlantingGroups, MessageBoxButton.YesNo, MessageBoxImage.Question);

                    if (userSelect == MessageBoxResult.Yes)
                    {
                        // On Yes, the schedule is deleted in its own transaction and the id
                        // cleared before the save goes on.
                        var scheduleId = Doc.GetElement(group.ScheduleId)?.Id;
                        if (scheduleId != null)
                        {
                            using (Transaction transaction = new Transaction(Doc, AppResStrings.TransactionNameDeleteSchedule))
                            {
                                transaction.Start();
                                Doc.Delete(scheduleId);
                                transaction.Commit();
                            }
                        }

                        group.ScheduleId = null;
                    }
                    else
                    {
                        // Keeping the schedule turns the option back on, so the stored group
                        // matches the existing schedule; false is still returned because nothing
                        // needs creating.
                        group.CreateTypeSchedule = true;
                    }
                }
                else
                {
                    // An id whose schedule no longer exists is cleared, so it is not written back
                    // to the store.
                    group.ScheduleId = null;
                }
            }

            return false;
        }

        /// <summary>
        /// An element that cannot be found, or is no longer a valid object, counts as missing.
        /// </summary>
        private bool IsScheduleExists(string id)
        {
            if (string.IsNullOrEmpty(id)) return false;
            var element = Doc.GetElement(id);
            return element != null && element.IsValidObject;
        }

        public void UpdateAllFamiliesAction()
        {
            UpdateAllFamilySymbols();
        }

        /// <summary>
        /// Ignores a floor type already listed, compared by ElementId value; otherwise adds it
        /// through the view with AddNewItem and CommitNew, so grouping and sorting apply to the new
        /// entry.
        /// </summary>
        internal void AddFloorFromElement(HostObjAttributes floor)
        {
            var group = ListOfFloors.SourceCollection.Cast<EnvGroupFloor>()
                .FirstOrDefault(x => x.Id.Value.Equals(floor.Id.Value));
            if (group != null) return;

            var newFloor = new EnvGroupFloor
            {
                Id = floor.Id,
                Name = floor.Name,
                BuiltInCategoryName = floor.Category.BuiltInCategory
            };

            ListOfFloors.AddNewItem(newFloor);
            ListOfFloors.CommitNew();
        }

        /// <summary>
        /// Returns the same instance on every call.
        /// </summary>
        public EnvPlantingFamilySymbol GetPlaceholderSymbol()
        {
            var result = _placeholderSymbol;
            return result;
        }

        /// <summary>
        /// Align-with options in a fixed order; loading and creating groups look items up by
        /// RealName and IsNone.
        /// </summary>
        private void FetchAndSetPossibleLevels()
        {
            ListForAlignWith = new ObservableCollection < DisplayItem<GroupNameLogicType>>()
            {
                  new DisplayItem<GroupNameLogicType>(){DisplayName = AppResStrings.GroupAlignWithFinishTop, RealName = GroupNameLogicType.FinishTop},
                  new DisplayItem<GroupNameLogicType>(){DisplayName = AppResStrings.GroupAlignWithFinishBot, RealName = GroupNameLogicType.FinishBot},
                  new DisplayItem<GroupNameLogicType>(){DisplayName = AppResStrings.GroupAlignWithCoreTop, RealName = GroupNameLogicType.CoreTop},
                  new DisplayItem<GroupNameLogicType>(){DisplayName = AppResStrings.GroupAlignWithCoreBot, RealName = GroupNameLogicType.CoreBot}
            };
        }
        
        private void FetchAndSetPossiblePlacingMethod()
        {
            ListForPlacingMethod = new ObservableCollection<DisplayItem<PlacingMethod>>(PlantingMixBL.GetPossiblePlacingMethods());
        }

        /// <summary>
        /// Collects non-particle floor types and all toposolid types as HostObjAttributes, puts the
        /// None entry at the start of the list and orders the entries by name.
        /// </summary>
        private IEnumerable<EnvGroupFloor> PossibleFloors()
        {

            var hostObjects = new List<HostObjAttributes>();

            // Floors
            var hostFloors1 = new FilteredElementCollector(_doc)
                .OfClass(typeof(FloorType))
                .Cast<FloorType>()
                .Where(c => c.IsParticle == false);
            hostObjects.AddRange(hostFloors1);

            // Topos
            var hostFloors2 = new FilteredElementCollector(_doc)
                .OfClass(typeof(ToposolidType))
                .Cast<ToposolidType>();
            hostObjects.AddRange(hostFloors2);

            var envGroupFloors = new List<EnvGroupFloor> { EnvGroupFloor.CreateNone() };
            foreach (var floor in hostObjects)
            {
                envGroupFloors.Add(new EnvGroupFloor
                {
                    Id = floor.Id,
                    Name = floor.Name,
                    BuiltInCategoryName = floor.Category.BuiltInCategory
                });
            }

            // The callers wrap this in a ListCollectionView with category and name sort
            // descriptions, which decide the displayed order.
            var result = envGroupFloors.OrderBy(x => x.Name);
            
            return result;
        }

        #endregion

        private void OpenSaveDialog(object obj)
        {
            OpenSaveDialog();
        }

        private bool CanOpenSaveDialog(object obj)
        {
            return EditingGroup != null;
        }

        private void OpenOpenDialog(object obj)
        {
            OpenOpenDialog();
        }

        private void EditType(object obj)
        {
            EditType();
        }

        private bool CanEditType(object obj)
        {
            // True unless the floor is the None entry; with no working copy the chain is null,
            // which also yields true, and EditType then returns early.
            var result = EditingGroup?.FloorRepresentation?.IsNone != true;
            return result;
        }

        private void DuplicateType(object obj)
        {
            DuplicateType();
        }

        /// <summary>
        /// Enables DuplicateTypeCommand whenever a working copy exists.
        /// </summary>
        private bool IsFloorExist(object obj)
        {
            return EditingGroup != null;
        }

        private void RemoveType(object obj)
        {
            RemoveGroup();
        }

        /// <summary>
        /// Guard class for suspending preview updates during critical operations.
        /// Uses reference counting to allow nested suspend/resume calls safely.
        /// </summary>
        private sealed class PreviewSuspension : IDisposable
        {
            private readonly PlantingGroupsViewModel _viewModel;
            private readonly bool _triggerUpdateOnResume;

            public PreviewSuspension(PlantingGroupsViewModel viewModel, bool triggerUpdateOnResume = true)
            {
                _viewModel = viewModel;
                _triggerUpdateOnResume = triggerUpdateOnResume;
                // The counter rises in the constructor, so suspension is active as soon as
                // SuspendPreviewUpdates returns.
                _viewModel._suspendPreviewUpdatesCounter++;
            }

            public void Dispose()
            {
                // Only the guard that brings the counter back to zero can refresh, and only if it
                // was created with true; an outer guard created with true around an inner one
                // created with false still refreshes when the outer one is disposed.
                _viewModel._suspendPreviewUpdatesCounter--;

                // Trigger update only when all guards are released
                if (_triggerUpdateOnResume && _viewModel._suspendPreviewUpdatesCounter == 0)
                {
                    _viewModel.OnGroupPreviewStateChanged();
                }
            }
        }
    }
}
