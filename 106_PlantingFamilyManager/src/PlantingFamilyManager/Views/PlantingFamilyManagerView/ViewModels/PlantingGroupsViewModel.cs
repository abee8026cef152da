/*
 * Keeps the list of planting groups (mixes) that is stored as JSON in the Revit document, and
 * drives the editing, saving, duplicating, deleting, import and export of those groups. Edits go
 * to EditingGroup, a clone of SelectedGroup. On save, that clone replaces or joins ListOfGroups,
 * the whole list is written back under the "GROUPS" key, and then parameters, scatter elements and
 * schedules are brought up to date. Preview refreshes are debounced by a 150 ms DispatcherTimer
 * and can be held back by nested SuspendPreviewUpdates scopes that share a counter. Floor types
 * become EnvGroupFloor descriptors in a grouped, sorted ListOfFloors with a leading "none" entry.
 * File paths for export and import come from the view through the RequestSaveFilePath and
 * RequestOpenFilePath events.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using DisperseElementsNew.Common.Entities.ScatterBuild;
using EnvironmentTextBox;
using Newtonsoft.Json;
using PlantingAreaSchedule.PublicClasses;
using PlantingFamilyManager.Handlers;
using PlantingFamilyManager.Main;
using PlantingFamilyManager.Views.ModifyGraphicRepresentationView.Commands;
using PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities;
using PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities.Groups;
using PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities.JsonEntities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Threading;
using Doc = Autodesk.Revit.DB.Document;
using Transaction = Autodesk.Revit.DB.Transaction;
using PlacingMethod = DisperseElementsNew.Common.PlacingMethod;
using GroupNameLogicType = DisperseElementsNew.Common.Entities.Data.Mix.SerializationClasses.GroupNameLogicType;


namespace PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewModels
{
    /// <summary>
    /// Tab view model that holds both the stored group list and the group being edited; the two are
    /// separate instances until a save puts the edited one into the list.
    /// </summary>
    public class PlantingGroupsViewModel : TabViewModelBase
    {
        /// <summary>
        /// One shared placeholder symbol: it is shown first in SymbolsForComboBox, handed to
        /// EditingGroup.Initialize for new groups and returned by GetPlaceholderSymbol, so every
        /// caller gets this same instance.
        /// </summary>
        private readonly PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities.EnvPlantingFamilySymbol _createNewMix = new PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities.EnvPlantingFamilySymbol("<Create New Mix>");
        /// <summary>
        /// Backing field of Doc; the methods below use _mDoc and Doc interchangeably, and both read
        /// this field.
        /// </summary>
        private Doc _mDoc;
        private ObservableCollection<PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities.EnvPlantingFamilySymbol> _listOfFamilySymbols;


        /// <summary>
        /// Rebuilt from scratch by LoadData and InitializeData and extended by AddFloorIfMissing;
        /// its SourceCollection is a List of EnvGroupFloor, and the first entry before sorting is
        /// the "none" descriptor.
        /// </summary>
        private ListCollectionView _listOfFloors;
        private ObservableCollection<PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities.Groups.DisplayItem<GroupNameLogicType>> _listForAlignWith;
        private ObservableCollection<PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities.Groups.DisplayItem<PlacingMethod>> _listForPlacingMethod;

        /// <summary>
        /// The stored groups; every save serializes this entire collection, so whatever it holds at
        /// that moment is what reaches the document.
        /// </summary>
        private ObservableCollection<PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities.Groups.EnvPlantingGroup> _listOfGroups;
        /// <summary>
        /// Shared preview service that receives detail level, display style and the current set of
        /// real types, and is committed or rolled back by the save, delete and edit-type flows.
        /// </summary>
        private readonly PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities.PreviewTransactionService _previewService;

        private ObservableCollection<PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities.EnvViewDetailLevel> _detailLevelsGroup;
        private PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities.EnvViewDetailLevel _selectedDetailLevelGroup;

        private ObservableCollection<PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities.EnvViewDisplayStyle> _displayStylesGroup;
        private PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities.EnvViewDisplayStyle _selectedDisplayStyleGroup;

        /// <summary>
        /// Built once in the constructor; because it wraps the source collection rather than a
        /// copy, symbols added to or removed from that collection show up in the combo box after
        /// the placeholder.
        /// </summary>
        private readonly CompositeCollection _symbolsForComboBox;
        private bool _createScheduleEnabled = true;

        /// <summary>
        /// Created lazily on the first unsuspended OnPreviewStateChanged and reused afterwards;
        /// each restart pushes the refresh 150 ms later.
        /// </summary>
        private DispatcherTimer _typesUpdateTimer;

        /// <summary>
        /// Number of open SuspendPreviewScope instances; while it is above zero,
        /// OnPreviewStateChanged returns without touching the timer.
        /// </summary>
        private int _suspendCounter = 0;

        #region Events

        /// <summary>
        /// Receives the group name and returns a target path; no subscriber, or a null or empty
        /// result, cancels the export in FetchSavePath.
        /// </summary>
        public event Func<string, string> RequestSaveFilePath;
        /// <summary>
        /// Returns the file to import; no subscriber or an empty result makes FetchOpenPath return
        /// without importing.
        /// </summary>
        public event Func<string> RequestOpenFilePath;
        #endregion

        #region Widget Props
        /// <summary>
        /// The item chosen in ListOfGroups; outside edit mode, setting it also replaces
        /// EditingGroup with a clone.
        /// </summary>
        private PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities.Groups.EnvPlantingGroup _selectedGroup;
        /// <summary>
        /// The working copy bound to the editor; its PreviewStateChanged event drives the debounced
        /// preview.
        /// </summary>
        private PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities.Groups.EnvPlantingGroup _editingGroup;
        #endregion

        #region WidgetCommands
        private readonly RelayCommand _saveGroupAsCommand;
        private readonly RelayCommand _importFromFileCommand;
        private readonly RelayCommand _editTypeCommand;
        private readonly RelayCommand _duplicateTypeCommand;
        private readonly RelayCommand _removeTypeCommand;
        /// <summary>
        /// Ratio check exposed to the view, which returns a result rather than executing an action.
        /// </summary>
        private readonly RelayCommandWithResult _validateZeroRatioCommand;
        #endregion

        /// <summary>
        /// Creates the commands first, then the data; the CanExecute predicates read EditingGroup
        /// each time they are queried, not at construction.
        /// </summary>
        public PlantingGroupsViewModel(Doc activeDoc, ObservableCollection<PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities.EnvPlantingFamilySymbol> sourceCollection, PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities.PreviewTransactionService previewService, ObservableCollection<PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities.EnvViewDetailLevel> detailLevels, ObservableCollection<PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities.EnvViewDisplayStyle> displayStyles)
        {
            _saveGroupAsCommand = new RelayCommand(OnSaveGroupAs, (a) => EditingGroup != null);
            _importFromFileCommand = new RelayCommand(OnImportFromFile);
            // When EditingGroup or its floor is null, the ?? false makes the predicate true, so
            // the command stays enabled and OnGotoEditType itself ignores those cases.
            _editTypeCommand = new RelayCommand(OnGotoEditType, (a) => !(EditingGroup?.FloorRepresentation?.IsNone ?? false));
            _duplicateTypeCommand = new RelayCommand(OnDuplicateType, (a) => EditingGroup != null);
            _removeTypeCommand = new RelayCommand(OnRemoveType, (a) => EditingGroup != null);
            // True when the value lies within 0.0001 of zero; for example, 0.00005 gives true and
            // 0.001 gives false.
            _validateZeroRatioCommand = new RelayCommandWithResult(a => Math.Abs(a) < 0.0001);

            Header = LocalizationHelper.Localize("Groups");
            Doc = activeDoc;
            _previewService = previewService;
            DetailLevelsGroup = detailLevels;
            DisplayStylesGroup = displayStyles;
            // Must be assigned before the CompositeCollection below, whose second container reads
            // ListOfFamilySymbols; otherwise that container would hold null.
            ListOfFamilySymbols = sourceCollection;

            // Готовим данные для CompositeCollection с корректным источником
            var placeholderCollection = new ObservableCollection<PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities.EnvPlantingFamilySymbol>() { _createNewMix };
            // The placeholder is in its own one-item collection, so it stays first no matter how
            // the source symbol collection changes.
            _symbolsForComboBox = new CompositeCollection
    {
        new CollectionContainer { Collection = placeholderCollection }, // "<Create New Mix>" всегда первым
        new CollectionContainer { Collection = ListOfFamilySymbols }      // Остальные символы семейств
    };
        }

        public CompositeCollection SymbolsForComboBox => _symbolsForComboBox;

        #region Properties

        public Doc Doc
        {
            get => _mDoc;
            set
            {
                _mDoc = value;
                OnPropertyChanged(nameof(Doc));
            }
        }

        /// <summary>
        /// Иконка-предупреждение для сообщения о дублировании подстановки.
        /// </summary>
        public ImageSource DuplicateWarningIcon
        {
            // Returns the icon from the shared resource configurator on every read; nothing is
            // cached here.
            get => MultiLan.ResourceConfigurator.Icon;
        }

        public ObservableCollection<PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities.EnvPlantingFamilySymbol> ListOfFamilySymbols
        {
            get => _listOfFamilySymbols;
            private set
            {
                _listOfFamilySymbols = value;
                OnPropertyChanged(nameof(ListOfFamilySymbols));
            }
        }

        public ObservableCollection<PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities.Groups.DisplayItem<GroupNameLogicType>> ListForAlignWith
        {
            get => _listForAlignWith;
            private set
            {
                _listForAlignWith = value;
                OnPropertyChanged(nameof(ListForAlignWith));
            }
        }

        public ObservableCollection<PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities.Groups.DisplayItem<PlacingMethod>> ListForPlacingMethod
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

        public ObservableCollection<PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities.Groups.EnvPlantingGroup> ListOfGroups
        {
            get => _listOfGroups;
            private set
            {
                _listOfGroups = value;
                OnPropertyChanged(nameof(ListOfGroups));
            }
        }

        /// <summary>
        /// Outside edit mode, each non-null selection clones the group into EditingGroup, so the
        /// stored instance is not touched until a save. In edit mode, or when the value is null,
        /// EditingGroup keeps its current object.
        /// </summary>
        public PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities.Groups.EnvPlantingGroup SelectedGroup
        {
            get => _selectedGroup;
            set
            {
                _selectedGroup = value;
                OnPropertyChanged(nameof(SelectedGroup));

                if (!IsEditMode && value != null)
                {
                    EditingGroup = value.Clone();
                }
            }
        }

        /// <summary>
        /// The setter moves the PreviewStateChanged subscription from the old group to the new one,
        /// so only the group being edited can trigger preview refreshes.
        /// </summary>
        public PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities.Groups.EnvPlantingGroup EditingGroup
        {
            get => _editingGroup;
            set
            {
                if (_editingGroup != null)
                    _editingGroup.PreviewStateChanged -= OnPreviewStateChanged; // Отписка

                _editingGroup = value;
                OnPropertyChanged(nameof(EditingGroup));

                if (_editingGroup != null)
                    _editingGroup.PreviewStateChanged += OnPreviewStateChanged; // Подписка

                // Runs for null as well, so clearing the editing group leads, after the debounce,
                // to OnRatiosChanged clearing the preview; inside a suspend scope the call does
                // nothing.
                OnPreviewStateChanged(); // Принудительный вызов для синхронизации превью
            }
        }

        public ObservableCollection<PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities.EnvViewDetailLevel> DetailLevelsGroup
        {
            get => _detailLevelsGroup;
            set
            {
                _detailLevelsGroup = value;
                OnPropertyChanged(nameof(DetailLevelsGroup));
            }
        }

        /// <summary>
        /// Each assignment, including the one LoadData makes, forwards the level to the preview
        /// service at once; this is not debounced.
        /// </summary>
        public PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities.EnvViewDetailLevel SelectedDetailLevelGroup
        {
            get => _selectedDetailLevelGroup;
            set
            {
                _selectedDetailLevelGroup = value;
                OnPropertyChanged(nameof(SelectedDetailLevelGroup));
                _previewService.UpdateDetailLevel(_selectedDetailLevelGroup, true);
            }
        }

        public ObservableCollection<PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities.EnvViewDisplayStyle> DisplayStylesGroup
        {
            get => _displayStylesGroup;
            set
            {
                _displayStylesGroup = value;
                OnPropertyChanged(nameof(DisplayStylesGroup));
            }
        }

        /// <summary>
        /// Like the detail level, each assignment goes straight to the preview service.
        /// </summary>
        public PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities.EnvViewDisplayStyle SelectedDisplayStyleGroup
        {
            get => _selectedDisplayStyleGroup;
            set
            {
                _selectedDisplayStyleGroup = value;
                OnPropertyChanged(nameof(SelectedDisplayStyleGroup));
                _previewService.UpdateDisplayStyle(_selectedDisplayStyleGroup, true);
            }
        }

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

        #region WidgetProps

        public RelayCommand SaveGroupAsCommand => _saveGroupAsCommand;
        public RelayCommand ImportFromFileCommand => _importFromFileCommand;
        public RelayCommand EditTypeCommand => _editTypeCommand;
        public RelayCommand DuplicateTypeCommand => _duplicateTypeCommand;
        public RelayCommand RemoveTypeCommand => _removeTypeCommand;
        public RelayCommandWithResult ValidateZeroRatioCommand => _validateZeroRatioCommand;

        #endregion

        /// <summary>
        /// Any exception from the save flow is shown with its full text. IsEditMode is only reset
        /// at the end of a successful OnSaveGroupChanges, so after an error the editor stays open.
        /// </summary>
        protected override void OnSaveChanges()
        {
            try
            {
                OnSaveGroupChanges();
            }
            catch (System.Exception ex)
            {
                System.Windows.MessageBox.Show(LocalizationHelper.Localize("Ошибка при сохранении изменений.") + System.Environment.NewLine + System.Environment.NewLine + LocalizationHelper.Localize("Обратитесь в службу технической поддержки для решения проблемы.") +
                    "\n\n" + ex.ToString(), LocalizationHelper.Localize("Ошибка"), MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// The validation checks run in order, and each failure returns with edit mode still on so
        /// the user can correct the group: a missing name, no real type, a percent total above 100,
        /// a refused schedule deletion, and a duplicate name for a group not found by Guid. Only
        /// when all pass is the group stored and persisted.
        /// </summary>
        private void OnSaveGroupChanges()
        {
            if (EditingGroup == null)
            {
                IsEditMode = false;
                return;
            }

            // An empty name is rejected before any type or schedule checks run.
            if (string.IsNullOrEmpty(EditingGroup.Name))
            {
                System.Windows.MessageBox.Show(LocalizationHelper.Localize("Mess000"), LocalizationHelper.Localize("Ошибка"), MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }

            // A type counts as real only when its Type is non-null and not a placeholder; a row
            // with a null Type fails the comparison, because null == false is false.
            if (EditingGroup.Types == null || !EditingGroup.Types.Any(t => t.Type?.IsPlaceholder == false))
            {
                System.Windows.MessageBox.Show(LocalizationHelper.Localize("Mess005"), LocalizationHelper.Localize("Ошибка"), MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }

            var nonNoneTypes = EditingGroup.Types.Where(t => t.Type?.IsPlaceholder == false).ToList();

            // 1. Сумма процентов не должна превышать 100%.
            double currentTotalPercent = nonNoneTypes.Sum(t => t.RatioPercent);
            // Example: real types at 60 and 50 give 110, and the save stops here with nothing
            // written.
            if (currentTotalPercent > 100.0)
            {
                System.Windows.MessageBox.Show(LocalizationHelper.Localize("Сумма процентов не должна превышать 100%."), LocalizationHelper.Localize("Ошибка"), MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }

            // 2. Если сумма меньше 100%, автоматически распределяем остаток.
            if (currentTotalPercent < 100.0 && nonNoneTypes.Any())
            {
                // Example: 60 and 30 give 90, and the group spreads the remaining 10 across its
                // types itself before anything is saved.
                EditingGroup.DistributeRemainingPercent();
            }

            // Runs before the schedule decision; if the user refuses the deletion this question
            // offers, the save ends with no change to the list.
            if (!DeleteRelatedScheduleIfNeeded())
                return;

            // May ask the user and delete the existing schedule now; the return value is true only
            // when a new schedule has to be created later in SaveChangesAndReconfigurePreview.
            bool effectiveCreateSchedule = CreateTargetSchedule(EditingGroup);

            // Groups are matched by GuidValue, so an edited clone finds its original even after it
            // has been renamed.
            var existingGroup = (from g in ListOfGroups
                                 where g.GuidValue.Equals(EditingGroup?.GuidValue)
                                 select g).FirstOrDefault();

            if (existingGroup != null)
            {
                // Replacing the item at the same index keeps the group's position in the list and
                // in the bound grid.
                int index = ListOfGroups.IndexOf(existingGroup);
                ListOfGroups[index] = EditingGroup;
            }
            else
            {
                // The name check applies only to groups that no Guid matched, such as new or
                // duplicated ones.
                var existingGroupName = (from g in ListOfGroups
                                         where g.Name.Equals(EditingGroup?.Name)
                                         select g).FirstOrDefault();
                if (existingGroupName != null)
                {
                    System.Windows.MessageBox.Show(LocalizationHelper.Localize("Mess003"), LocalizationHelper.Localize("Ошибка"), MessageBoxButton.OK, MessageBoxImage.Hand);
                    return;
                }
                ListOfGroups.Add(EditingGroup);
            }

            // While IsEditMode is still true, the SelectedGroup setter does not clone, so from
            // here EditingGroup and the stored list item are the same object; a later ScheduleId
            // assignment is therefore stored with the group.
            SelectedGroup = EditingGroup;
            SelectedGroup.IsNewlyCreated = false;

            // Must run before AcceptChanges, because SaveChangesAndReconfigurePreview writes
            // parameters and rebuilds elements only while EditingGroup.IsModified is still true.
            SaveChangesAndReconfigurePreview(effectiveCreateSchedule);
            SelectedGroup.AcceptChanges();
            IsEditMode = false;
        }

        /// <summary>
        /// Returns false only when the user refuses. A question is asked only when the edited group
        /// is the selected one (same Guid), the selected one had a real floor, and the floor
        /// category changed. On Yes, the group's schedule and the elements found by its Guid are
        /// deleted, each in its own transaction.
        /// </summary>
        private bool DeleteRelatedScheduleIfNeeded()
        {
            bool result = true;

            if (SelectedGroup != null && !SelectedGroup.FloorRepresentation.IsNone)
            {
                if (string.Equals(SelectedGroup.GuidValue, EditingGroup.GuidValue)
                    && !string.Equals(
                        EditingGroup.FloorRepresentation.BuiltInCategoryName.ToString(),
                        SelectedGroup.FloorRepresentation.BuiltInCategoryName.ToString()))
                {
                    MessageBoxResult dialogButton = System.Windows.MessageBox.Show(
                        LocalizationHelper.Localize("Conf003"),
                        LocalizationHelper.Localize("Conf002"),
                        MessageBoxButton.YesNo, MessageBoxImage.Exclamation);

                    if (dialogButton == MessageBoxResult.Yes)
                    {
                        if (!string.IsNullOrEmpty(EditingGroup.ScheduleId))
                        {
                            // Document.GetElement with a string looks the element up by UniqueId;
                            // the result is null when the schedule is gone.
                            ElementId scheduleId = _mDoc.GetElement(EditingGroup.ScheduleId)?.Id;
                            if (scheduleId != null)
                            {
                                using (Transaction scheduleIdDeleter = new Transaction(Doc, "Tr102"))
                                {
                                    scheduleIdDeleter.Start();
                                    // A failed delete is swallowed and the transaction is still
                                    // committed, so the flow continues with the next step.
                                    try { _mDoc.Delete(scheduleId); }
                                    catch (Exception) { }
                                    scheduleIdDeleter.Commit();
                                }
                            }
                            // The id is cleared whether or not the element was still found, so the
                            // group no longer points at a deleted schedule.
                            EditingGroup.ScheduleId = null;
                        }

                        // Gets the elements that ElementFinder matches against the group's Guid
                        // text; null or an empty list skips the deletion transaction.
                        List<ElementId> zonalSchemaFilterIds = ElementFinder.FindElementsByStoredText(_mDoc, EditingGroup.GuidValue);
                        if (zonalSchemaFilterIds != null && zonalSchemaFilterIds.Any())
                        {
                            using (Transaction zonalSchemaDeleter = new Transaction(Doc, "Tr101"))
                            {
                                zonalSchemaDeleter.Start();
                                try { _mDoc.Delete(zonalSchemaFilterIds); }
                                catch (Exception) { }
                                zonalSchemaDeleter.Commit();
                            }
                        }
                    }
                    else
                    {
                        result = false;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Only acts when the editing group has a real floor with a valid Id. It records the
        /// request in ApplicationSettings, rolls back the preview, disables the form, and then
        /// calls FocusApplication and PostEscape in that order.
        /// </summary>
        private void OnGotoEditType(object obj)
        {
            if (EditingGroup == null) return;

            if (EditingGroup.FloorRepresentation == null || EditingGroup.FloorRepresentation.IsNone)
                return;

            if (EditingGroup.FloorRepresentation.Id != ElementId.InvalidElementId)
            {
                ApplicationSettings.CurrentState = RequestId.EditTypeGroups;
                ApplicationSettings.ReloadFormMode = ReloadFormMode.AfterEditType;
                ApplicationSettings.UserEsc = true;
                _previewService.CleanAndRollback();
                DisableFormInvoke();
                WindowPlacement.FocusApplication();
                WindowPlacement.PostEscape();
            }
        }

        /// <summary>
        /// Save pipeline that runs after validation: it ensures parameter definitions, persists the
        /// list, creates a schedule when asked, applies parameter values, updates instances and
        /// scatter elements, refreshes existing schedules, and finally commits the preview. The
        /// finally block re-enables the form even when a step throws.
        /// </summary>
        public void SaveChangesAndReconfigurePreview(bool createSchedule)
        {
            DisableFormInvoke();

            try
            {
                SoftscapeParametersBL.EnsureTypeParameters(Doc);
                SoftscapeParametersBL.EnsureInstanceParameters(Doc);
                // The count passed here is the full Types collection, placeholders included.
                SoftscapeParametersBL.EnsureDynamicParameters(Doc, EditingGroup.Types.Count);
                UpdateListOfGroupsAndSaveSettings();

                if (createSchedule)
                {
                    // Stores the active graphical view before the schedule is created, in
                    // ApplicationSettings.
                    ApplicationSettings.ViewBeforeSchedule = (new UIDocument(Doc)).ActiveGraphicalView;
                    CreateScheduleFromEditingGoup();
                    // A second save is needed because CreateScheduleFromEditingGoup has just set
                    // EditingGroup.ScheduleId, and in the save and import flows EditingGroup is
                    // the instance held in ListOfGroups.
                    UpdateListOfGroupsAndSaveSettings();
                }

                // For an unmodified group, the parameter, instance, scatter and schedule updates
                // are skipped completely.
                if (EditingGroup != null && EditingGroup.IsModified)
                {
                    // The Guid is captured once and passed to the updater, the scatter rebuild and
                    // the schedule refresh.
                    string groupId = EditingGroup.GuidValue;

                    using (var trans = new Transaction(Doc))
                    {
                        trans.Start("Warframe<3");
                        SoftscapeParametersBL.SetAllParameterValues(Doc, EditingGroup);
                        trans.Commit();
                    }

                    // Each of the following steps swallows its own exception, so a failure in one
                    // does not stop the others or the preview commit.
                    if (ApplicationFacade.SoftscapeUpdater != null)
                    {
                        try { ApplicationFacade.SoftscapeUpdater.UpdateInstances(Doc, groupId); }
                        catch (Exception) { }
                    }

                    try { AreaScatterBuilder.RebuildScatterElements(Doc, groupId); }
                    catch (Exception) { }

                    // Existing schedules are refreshed only when none was created in this call,
                    // the group wants a schedule, and it has a ScheduleId.
                    if (!createSchedule && EditingGroup.CreateTypeSchedule && !string.IsNullOrEmpty(EditingGroup.ScheduleId))
                    {
                        try
                        {
                            // The schedule refresh service is resolved through the ServiceLocator
                            // on each call.
                            var rebuilder = PlantingAreaSchedule.ServiceLocator.GetService<PlantingAreaSchedule.IMessagePresenter>();
                            rebuilder.UpdateSchedules(new UIDocument(Doc).Application, new List<string> { groupId });
                        }
                        catch (Exception) { }
                    }
                }

                // The preview commit runs in both the modified and the unmodified case;
                // OnPreviewStateChanged then queues a debounced refresh from the current
                // EditingGroup.
                _previewService.CommitAndReconfigure(null);
                OnPreviewStateChanged();
            }
            finally
            {
                EnableFormInvoke();
            }
        }

        /// <summary>
        /// Called after the group has already been removed from ListOfGroups, so the first save
        /// writes the list without it. All document cleanup then happens in one transaction: the
        /// schedule, the elements found by the group's Guid, and the mix parameter values on the
        /// floor type.
        /// </summary>
        public void CleanMixData(PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities.Groups.EnvPlantingGroup deletedMix)
        {
            DisableFormInvoke();
            UpdateListOfGroupsAndSaveSettings();

            using (Transaction trans = new Transaction(_mDoc, "Tr103"))
            {
                trans.Start();
                // An exception here skips the remaining cleanup steps, but the transaction is
                // still committed with whatever succeeded before it.
                try
                {
                    if (!string.IsNullOrEmpty(deletedMix.ScheduleId))
                    {
                        var element = _mDoc.GetElement(deletedMix.ScheduleId);
                        if (element != null)
                        {
                            _mDoc.Delete(element.Id);
                        }
                    }

                    List<ElementId> elementIdCollection = ElementFinder.FindElementsByStoredText(_mDoc, deletedMix.GuidValue);
                    if (elementIdCollection != null && elementIdCollection.Any())
                    {
                        _mDoc.Delete(elementIdCollection);
                    }

                    if (deletedMix.FloorRepresentation != null && !deletedMix.FloorRepresentation.IsNone)
                    {
                        // FloorRepresentation.Id is the id of the floor type descriptor taken from
                        // ListOfFloors; its mix parameter values are cleared.
                        var hostElement = _mDoc.GetElement(deletedMix.FloorRepresentation.Id);
                        SoftscapeParametersBL.ClearMixParameterValues(hostElement);
                    }
                }
                catch (Exception) { }
                trans.Commit();
            }

            _previewService.CommitAndReconfigure(null);
            OnPreviewStateChanged();
            EnableFormInvoke();
        }

        /// <summary>
        /// Creates schedules for this one group inside a transaction and keeps the UniqueId of the
        /// first result. Any exception is swallowed and ScheduleId stays unchanged; a transaction
        /// left started is rolled back when the using block disposes it.
        /// </summary>
        private void CreateScheduleFromEditingGoup()
        {
            try
            {
                using (var trans = new Transaction(_mDoc))
                {
                    var scheduleCreator = PlantingAreaSchedule.ServiceLocator.GetService<PlantingAreaSchedule.IScheduleFinder>();
                    List<string> groupIds = new List<string> { EditingGroup.GuidValue };
                    trans.Start("Tr100");
                    var listOfSchedules = scheduleCreator.CreateSchedules(new UIDocument(_mDoc).Application, groupIds);
                    trans.Commit();

                    if (listOfSchedules != null && listOfSchedules.Any())
                    {
                        EditingGroup.ScheduleId = listOfSchedules[0].UniqueId;
                    }
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Discards the edits by re-cloning the selected group, or clears EditingGroup when nothing
        /// is selected. The preview refreshes on resume only if the discarded clone had been
        /// modified, because otherwise it already shows the same content.
        /// </summary>
        protected override void OnBackChanges()
        {
            using (SuspendPreviewUpdates(EditingGroup != null && EditingGroup.IsModified))
            {
                if (SelectedGroup != null)
                    EditingGroup = SelectedGroup.Clone();
                else
                    EditingGroup = null;
            }
            IsEditMode = false;
        }

        /// <summary>
        /// Enters edit mode with a fresh clone. No refresh is triggered, since the clone matches
        /// what the preview already shows.
        /// </summary>
        protected override void OnEditApply()
        {
            if (SelectedGroup != null)
            {
                IsEditMode = true;
                using (SuspendPreviewUpdates(triggerUpdateOnResume: false))
                {
                    EditingGroup = SelectedGroup.Clone();
                }
            }
        }

        protected override void OnCreateNew()
        {
            // 1. Получаем данные напрямую из коллекции, а не из CollectionView
            var floorToMix = ListOfFloors.SourceCollection.Cast<PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities.Groups.EnvGroupFloor>().FirstOrDefault(x => !x.IsNone);

            if (floorToMix == null)
            {
                System.Windows.MessageBox.Show(LocalizationHelper.Localize("Mess005"), LocalizationHelper.Localize("Ошибка"), MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }

            // 3. Подавляем обновление превью на время настройки нового объекта
            using (SuspendPreviewUpdates(triggerUpdateOnResume: true))
            {
                IsEditMode = true;

                // The new group gets a fresh Guid, an empty name, an empty type list, a default
                // grid size and the first real floor. FinishBot and Dense are the defaults, looked
                // up in the display lists, so LoadData must have filled those lists first.
                EditingGroup = new PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities.Groups.EnvPlantingGroup(_mDoc, this)
                {
                    GuidValue = System.Guid.NewGuid().ToString(),
                    Name = string.Empty,
                    Types = new ObservableCollection<PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities.Groups.EnvTypeRatio>(),
                    GridSize = 32.80839895013123,
                    CreateTypeSchedule = false,
                    FloorRepresentation = floorToMix,
                    AlignWithOption = ListForAlignWith.FirstOrDefault(x => x.RealName == GroupNameLogicType.FinishBot),
                    PlacingMethod = ListForPlacingMethod.FirstOrDefault(x => x.RealName == PlacingMethod.Dense),
                    IsNewlyCreated = true
                };

                // 4. Инициализируем плейсхолдером
                EditingGroup.Initialize(_createNewMix);
            }
        }

        /// <summary>
        /// Reads IsModified on EditingGroup directly.
        /// </summary>
        protected override bool CheckIfUnsavedDataExists() => EditingGroup.IsModified;

        /// <summary>
        /// Builds all lookup data under one suspend scope, so the property setters below queue no
        /// preview refresh until the scope ends, and then exactly one. The order matters: the
        /// AlignWith and PlacingMethod lists must exist before LoadListOfGroups resolves the stored
        /// options against them.
        /// </summary>
        public override void LoadData()
        {
            DisableFormInvoke();

            using (SuspendPreviewUpdates(triggerUpdateOnResume: true))
            {
                // --- Блок инициализации справочников ---
                InitializeGroupAlignWithList();
                InitializeGroupPlacingMethodList();

                // 1. Проверяем, c какой детализацией сейчас открыт активный вид
                var currentViewDetailLevel = _mDoc.ActiveView.DetailLevel;

                // 2. Ищем её в справочнике detailLevels
                var matchingDetailLevel = DetailLevelsGroup
                    .Where(a => a.SystemName.Equals(currentViewDetailLevel));

                // 3. Если нашли такую же детализацию - используем её, если нет - берём первую из списка.
                if (matchingDetailLevel.Any())
                {
                    // Takes the entry whose SystemName equals the active view's detail level;
                    // without a match the first entry is used, so DetailLevelsGroup must not be
                    // empty.
                    SelectedDetailLevelGroup = matchingDetailLevel.First();
                }
                else
                {
                    SelectedDetailLevelGroup = DetailLevelsGroup.First();
                }

                // --- Аналогичная проверка для DisplayStyle ---
                var currentViewDisplayStyle = _mDoc.ActiveView.DisplayStyle;

                // Стили с рёбрами и Rendering заменяются на соответствующие стили без рёбер.
                if (currentViewDisplayStyle.Equals(DisplayStyle.ShadingWithEdges))
                {
                    // Example: a view in ShadingWithEdges selects the Shading entry, if one
                    // exists.
                    currentViewDisplayStyle = DisplayStyle.Shading;
                }
                else if (currentViewDisplayStyle.Equals(DisplayStyle.RealisticWithEdges)
                      || currentViewDisplayStyle.Equals(DisplayStyle.Rendering))
                {
                    currentViewDisplayStyle = DisplayStyle.Realistic;
                }

                // The same fallback as for the detail level: without a match the first display
                // style is used, so the list must not be empty.
                var matchingDisplayStyle = DisplayStylesGroup
                    .Where(a => a.SystemName.Equals(currentViewDisplayStyle));

                if (matchingDisplayStyle.Any())
                {
                    SelectedDisplayStyleGroup = matchingDisplayStyle.First();
                }
                else
                {
                    SelectedDisplayStyleGroup = DisplayStylesGroup.First();
                }

                // Ссылочные поля
                ListOfFloors = new ListCollectionView(GetAllFloorsAndFilterTypeFloors().ToList());
                // Grouping is by category, then sorting by category and Id, so the view order
                // differs from the name order GetAllFloorsAndFilterTypeFloors returns.
                ListOfFloors.GroupDescriptions.Add(new PropertyGroupDescription("BuiltInCategoryName"));
                ListOfFloors.SortDescriptions.Add(new SortDescription("BuiltInCategoryName", System.ComponentModel.ListSortDirection.Ascending));
                ListOfFloors.SortDescriptions.Add(new SortDescription("Id", System.ComponentModel.ListSortDirection.Ascending));

                // Loads the stored groups; selecting the first one also clones it into
                // EditingGroup when edit mode is off, and null is set when there are no groups.
                LoadListOfGroups();
                SelectedGroup = ListOfGroups.FirstOrDefault();
            }

            EnableFormInvoke();
            // Set only after the form has been re-enabled.
            IsDataLoaded = true;
        }

        /// <summary>
        /// Rebuilds ListOfFloors and chooses a floor for the editing group. A floor type that was
        /// absent from the previous list wins, and among several the one with the highest Id.
        /// Otherwise the previous floor is kept by Id, and failing that the "none" entry is used.
        /// Example: before {none, 101, 205}, after {none, 101, 205, 310} selects 310.
        /// </summary>
        public override void InitializeData()
        {
            var targetId = EditingGroup?.FloorRepresentation?.Id;

            var existingIds = new HashSet<Autodesk.Revit.DB.ElementId>();
            // The ids of the current list are collected before it is replaced, so new types can be
            // told apart from ones that were already listed.
            if (ListOfFloors?.SourceCollection != null)
            {
                foreach (PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities.Groups.EnvGroupFloor floor in ListOfFloors.SourceCollection)
                    existingIds.Add(floor.Id);
            }

            var allDescriptors = GetAllFloorsAndFilterTypeFloors();
            ListOfFloors = new ListCollectionView(allDescriptors.ToList());
            ListOfFloors.GroupDescriptions.Add(new System.Windows.Data.PropertyGroupDescription("BuiltInCategoryName"));
            ListOfFloors.SortDescriptions.Add(new System.ComponentModel.SortDescription("BuiltInCategoryName", System.ComponentModel.ListSortDirection.Ascending));
            ListOfFloors.SortDescriptions.Add(new System.ComponentModel.SortDescription("Id", System.ComponentModel.ListSortDirection.Ascending));

            PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities.Groups.EnvGroupFloor newDescriptor = null;
            var newItems = ListOfFloors.Cast<PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities.Groups.EnvGroupFloor>().Where(x => !existingIds.Contains(x.Id)).ToList();

            if (newItems.Any())
            {
                // Uses ElementIdComparer so that the highest Id among the new types is chosen.
                newDescriptor = newItems.OrderByDescending(x => x.Id, new ElementIdComparer()).First();
            }

            if (newDescriptor == null && targetId != null && targetId != ElementId.InvalidElementId)
            {
                newDescriptor = ListOfFloors.Cast<PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities.Groups.EnvGroupFloor>().FirstOrDefault(x => x.Id.Equals(targetId));
            }

            // 4. Если ничего нового и ничего совпадающего не нашли - выбираем первый с дефолтом
            if (newDescriptor == null)
            {
                newDescriptor = ListOfFloors.Cast<PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities.Groups.EnvGroupFloor>().FirstOrDefault(x => x.IsNone);
            }

            // 5. Обновляем EditingGroup, только если идет процесс редактирования
            if (EditingGroup != null)
            {
                // Assigning null first makes the second assignment a real change even when
                // newDescriptor is the object already held.
                EditingGroup.FloorRepresentation = null;
                EditingGroup.FloorRepresentation = newDescriptor;
            }
        }

        /// <summary>
        /// In edit mode with unsaved changes, the user is asked whether to save. The window is
        /// asked to close in every case, whatever the answer or the save result.
        /// </summary>
        public override void Finish()
        {
            if (isEditMode)
            {
                bool isUnsavedDataExist = CheckIfUnsavedDataExists();
                if (isUnsavedDataExist)
                {
                    MessageBoxResult saveProcessingConfirmation = System.Windows.MessageBox.Show(LocalizationHelper.Localize("Mess004"), LocalizationHelper.Localize("Conf001"), MessageBoxButton.YesNo);
                    if (saveProcessingConfirmation == MessageBoxResult.Yes)
                    {
                        OnSaveChanges();
                    }
                }
            }
            RequestCloseInvoke();
        }

        /// <summary>
        /// Detaches OnTypesCollectionChanged from the editing group's Types collection when the tab
        /// closes, if both exist.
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
        /// Any add, remove or reset in the type list leads to the same debounced preview refresh.
        /// </summary>
        private void OnTypesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            OnPreviewStateChanged();
        }

        /// <summary>
        /// Возвращает IDisposable, который приостанавливает обновление превью для этой вкладки до тех пор, пока он не будет утилизирован (Dispose).
        /// </summary>
        public IDisposable SuspendPreviewUpdates(bool triggerUpdateOnResume = true)
        {
            // Scopes can nest: the counter rises on creation and falls on Dispose, and only a
            // scope that drops it to zero with its trigger flag set queues a refresh.
            return new SuspendPreviewScope(this, triggerUpdateOnResume);
        }

        /// <summary>
        /// Запрашивает отложенное обновление превью.
        /// </summary>
        private void OnPreviewStateChanged()
        {
            // Changes made while a scope is open are dropped here, not queued; the scope's Dispose
            // is what issues the single catch-up refresh.
            if (_suspendCounter > 0) return; // Не обновляем, пока идет массовое изменение

            if (_typesUpdateTimer == null)
            {
                _typesUpdateTimer = new DispatcherTimer();
                _typesUpdateTimer.Interval = TimeSpan.FromMilliseconds(150);
                _typesUpdateTimer.Tick += OnUpdateTimerTick;
            }

            // Stop and then Start restarts the interval, so a burst of changes, for example three
            // 50 ms apart, yields one refresh 150 ms after the last change.
            _typesUpdateTimer.Stop();
            _typesUpdateTimer.Start();
        }

        /// <summary>
        /// Передаёт в превью текущий набор типов редактируемой группы.
        /// </summary>
        private void OnRatiosChanged()
        {
            // Passes null, which clears the preview, when there is no editing group, no rows, or
            // every row has a null or placeholder Type.
            if (EditingGroup == null || !EditingGroup.Types.Any() || EditingGroup.Types.All(t => t.Type?.IsPlaceholder != false))
            {
                _previewService.UpdateElements(null); // Полностью очистить превью
            }
            else
            {
                // Sends only the rows with a real Type; placeholder and empty rows never reach the
                // preview.
                var validTypes = EditingGroup.Types.Where(t => t.Type?.IsPlaceholder == false).ToList();

                var typesToUpdate = validTypes
                    .ToList();

                _previewService.UpdateElements(typesToUpdate);
            }
        }

        // Вспомогательный метод, чтобы не дублировать код фильтрации и сортировки
        private IEnumerable<PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities.Groups.EnvGroupFloor> GetAllFloorsAndFilterTypeFloors()
        {
            // Gathers the model (not view-specific) floor types and turns each into a descriptor,
            // with the "none" descriptor added first. The result is a deferred sequence sorted by
            // Name, so the "none" entry ends up wherever its name sorts, and callers materialize
            // it with ToList.
            var rawFloors = new List<Autodesk.Revit.DB.HostObjAttributes>();

            // Получаем все типы перекрытий
            var allTypes = new FilteredElementCollector(_mDoc)
                .OfClass(typeof(FloorType))
                .Cast<FloorType>()
                .Where(a => a.ViewSpecific == false); // Тривиальный фильтр
            rawFloors.AddRange(allTypes);

            var descriptors = new List<PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities.Groups.EnvGroupFloor>
        {
            PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities.Groups.EnvGroupFloor.CreateNone()
        };

            foreach (var floor in rawFloors)
            {
                descriptors.Add(new PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities.Groups.EnvGroupFloor
                {
                    Id = floor.Id,
                    Name = floor.Name,
                    BuiltInCategoryName = floor.Category.BuiltInCategory
                });
            }

            // Для ГАРАНТИРОВАННОГО детерминизма сортируем УЖЕ ПОЛНЫЙ список болванок по имени.
            return descriptors.OrderBy(x => x.Name);
        }

        // 2. МЕТОДЫ ЗАГРУЗКИ (READ)
        private void LoadListOfGroups()
        {
            // The list is reset first, so a missing or empty entry in storage leaves an empty list
            // rather than the previous groups.
            ListOfGroups = new ObservableCollection<PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities.Groups.EnvPlantingGroup>();

            string jsonString = DocumentStorageHelper.ReadString(_mDoc, "GROUPS");
            if (string.IsNullOrEmpty(jsonString)) return;

            var lstJsonGroup = JsonConvert.DeserializeObject<List<PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities.JsonEntities.JsonGroup>>(jsonString);
            // A null or empty deserialized list also leaves ListOfGroups empty.
            if (lstJsonGroup == null || !lstJsonGroup.Any()) return;

            // Maps each JsonGroup to a runtime group. An AlignWith or PlacingMethod value that is
            // absent from the display lists falls back to FinishBot or Dense.
            var jsonGroups = lstJsonGroup.Select(jsonGroup =>
            {
                var group = new PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities.Groups.EnvPlantingGroup(_mDoc, this)
                {
                GuidValue = jsonGroup.GuidValue,
                Name = jsonGroup.Name,
                GridSize = jsonGroup.GridSize,
                FloorRepresentation = FloorRelationalConstants.GetFloorFromHelper(jsonGroup.FloorId, _mDoc),
                AlignWithOption = ListForAlignWith.FirstOrDefault(x => x.RealName == jsonGroup.AlignWith)
                    ?? ListForAlignWith.FirstOrDefault(x => x.RealName == GroupNameLogicType.FinishBot),
                PlacingMethod = ListForPlacingMethod.FirstOrDefault(x => x.RealName == jsonGroup.PlacingMethod)
                    ?? ListForPlacingMethod.FirstOrDefault(x => x.RealName == PlacingMethod.Dense),
                CreateTypeSchedule = jsonGroup.CreateTypeSchedule,
                ScheduleId = jsonGroup.ScheduleId
                };
                // Rows with a null TypeId are dropped. An empty TypeId becomes a symbol named
                // after the group; an element that is a FamilySymbol is wrapped; any other element
                // contributes its name; and a missing element gives a "MISSING TYPE:" label.
                // Stored percents are fractions, so 0.25 becomes 25.
                group.Types = new ObservableCollection<PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities.Groups.EnvTypeRatio>(
                    jsonGroup.Types.Where(n => n.TypeId != null)
                                   .Select(jsonType => new PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities.Groups.EnvTypeRatio(group, _mDoc)
                                   {
                                       Type = string.IsNullOrEmpty(jsonType.TypeId)
                                           ? new EnvPlantingFamilySymbol(group.Name)
                                           : _mDoc.GetElement(jsonType.TypeId) is FamilySymbol fs
                                               ? new EnvPlantingFamilySymbol(fs)
                                               : new EnvPlantingFamilySymbol(_mDoc.GetElement(jsonType.TypeId)?.Name ?? $"MISSING TYPE: {jsonType.TypeId}"),
                                       RatioPercent = jsonType.RatioPercent * 100.0,
                                       RatioAmount = jsonType.RatioAmount,
                                       Spacing = jsonType.NoOverlap,
                                       Density = jsonType.Density
                                   })
                                   .ToList()
                );
                return group;
            });

            // The ObservableCollection constructor enumerates the deferred Select once, so every
            // group is built exactly here.
            ListOfGroups = new ObservableCollection<PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities.Groups.EnvPlantingGroup>(jsonGroups);
        }

        // 3. МЕТОДЫ СОХРАНЕНИЯ (WRITE)
        private void UpdateListOfGroupsAndSaveSettings()
        {
            // Конвертация runtime-групп из грида обратно в ЧИСТЫЙ JsonGroup
            var lstOfJsonGroups = ListOfGroups.Select(a => new PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities.JsonEntities.JsonGroup
            {
                GuidValue = a.GuidValue,
                Name = a.Name,
                GridSize = a.GridSize,
                FloorId = a.FloorRepresentation.GetUniqueIdIn(_mDoc),
                AlignWith = a.AlignWithOption?.RealName ?? GroupNameLogicType.FinishBot,
                PlacingMethod = a.PlacingMethod?.RealName ?? PlacingMethod.Dense,
                CreateTypeSchedule = a.CreateTypeSchedule,
                ScheduleId = a.ScheduleId,
                Types = a.Types.Where(n => n.Type?.IsPlaceholder == false)
                                 .Select(b => new PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities.JsonEntities.JsonType
                                 {
                                     TypeId = _mDoc.GetElement(b.Type.Id)?.UniqueId,
                                     RatioAmount = b.RatioAmount,
                                     RatioPercent = b.RatioPercent / 100.0,
                                     NoOverlap = b.Spacing,
                                     Density = b.Density
                                 }).ToList()
            }).ToList();

            // Reverses the load mapping: placeholder rows are dropped, each TypeId is the UniqueId
            // of the element the row's Type.Id points to (null if that element is gone), and
            // percent is stored as a fraction, so 25 becomes 0.25. The whole indented JSON string
            // replaces the "GROUPS" entry inside one transaction.
            string jsonString = JsonConvert.SerializeObject(lstOfJsonGroups, Formatting.Indented);
            using (var trans = new Transaction(_mDoc))
            {
                trans.Start("Tr105");
                DocumentStorageHelper.WriteString(_mDoc, "GROUPS", jsonString);
                trans.Commit();
            }
        }

        /// <summary>
        /// Exports the editing group only when it has a name and the view returns a path; export
        /// errors are shown as a message and not rethrown.
        /// </summary>
        private void FetchSavePath()
        {
            if (EditingGroup == null) return;

            string groupName = EditingGroup?.Name;
            if (!string.IsNullOrEmpty(groupName))
            {
                // Запрашиваем путь для сохранения файла группы.
                string savePath = RequestSaveFilePath?.Invoke(groupName);

                if (!string.IsNullOrEmpty(savePath))
                {
                    try
                    {
                        GroupExporter.ExportGroup(EditingGroup, savePath, Doc);
                    }
                    catch (Exception)
                    {
                        System.Windows.MessageBox.Show(LocalizationHelper.Localize("Mess006") ?? string.Empty, LocalizationHelper.Localize("Ошибка"), MessageBoxButton.OK, MessageBoxImage.Hand);
                    }
                }
            }
        }

        /// <summary>
        /// Hands the chosen file and this view model to GroupExportHelpers.ImportGroup; any
        /// exception becomes a message box.
        /// </summary>
        private void FetchOpenPath()
        {
            string openPath = RequestOpenFilePath?.Invoke() ?? string.Empty;

            if (string.IsNullOrEmpty(openPath))
                return;

            try
            {
                GroupExportHelpers.ImportGroup(openPath, this);
            }
            catch (Exception)
            {
                System.Windows.MessageBox.Show(LocalizationHelper.Localize("Не удалось загрузить группу из файла.") ?? string.Empty, LocalizationHelper.Localize("Ошибка"), MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// Adds the imported group and makes it both the selected and the editing instance without
        /// triggering a preview refresh. AcceptChanges runs before the save pipeline, and that
        /// pipeline commits the preview and queues the refresh itself.
        /// </summary>
        public void AddImportedGroupAndSaveChanges(PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities.Groups.EnvPlantingGroup importedGroup)
        {
            using (SuspendPreviewUpdates(triggerUpdateOnResume: false))
            {
                ListOfGroups.Add(importedGroup);
                SelectedGroup = importedGroup;
                SelectedGroup.AcceptChanges();
                EditingGroup = importedGroup;
            }

            // EditingGroup is the stored imported group itself, as after a save, so a new
            // ScheduleId is kept with the stored group.
            SaveChangesAndReconfigurePreview(EditingGroup.CreateTypeSchedule);
        }

        /// <summary>
        /// Starts editing a copy of the current group under a free name, with a new Guid, no
        /// schedule and the first real floor. The copy is not added to ListOfGroups here; it is
        /// stored only when saved, and the Guid check then treats it as a new group.
        /// </summary>
        private void OnCreateNewGroupName()
        {
            if (EditingGroup == null) return;

            var firstFloor = ListOfFloors.SourceCollection.Cast<PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities.Groups.EnvGroupFloor>().FirstOrDefault(a => !a.IsNone);
            if (firstFloor == null)
            {
                System.Windows.MessageBox.Show(LocalizationHelper.Localize("Mess005"), LocalizationHelper.Localize("Ошибка"), MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }

            string baseName = EditingGroup.Name;
            int copyNumber = 1;
            string newName = baseName;
            // Example: with "Meadow" and "Meadow (1)" taken, the loop tries "Meadow (1)" and then
            // settles on "Meadow (2)".
            while (ListOfGroups.Any(g => g.Name.Equals(newName)))
            {
                newName = $"{baseName} ({copyNumber})";
                copyNumber++;
            }

            var newGroup = EditingGroup.Clone();
            newGroup.GuidValue = Guid.NewGuid().ToString();
            newGroup.ScheduleId = null;
            newGroup.Name = newName;

            newGroup.FloorRepresentation = firstFloor;

            EditingGroup = newGroup;
            IsEditMode = true;
        }

        private void OnDuplicateType(object o)
        {
            OnCreateNewGroupName();
        }

        private void OnRemoveType(object o)
        {
            OnRemoveType();
        }

        /// <summary>
        /// After confirmation, removes the stored group that has EditingGroup's Guid. An unsaved
        /// new group has no stored match, so nothing is removed. The first remaining group is
        /// selected, or everything is cleared when the list is empty; then CleanMixData persists
        /// the list and deletes the related document elements.
        /// </summary>
        private void OnRemoveType()
        {
            if (EditingGroup == null) return;

            MessageBoxResult dr = System.Windows.MessageBox.Show(
                LocalizationHelper.Localize("Conf004"),
                LocalizationHelper.Localize("Conf002"),
                MessageBoxButton.YesNo, MessageBoxImage.Question);

            if (dr == MessageBoxResult.Yes)
            {
                var groupForDeleting = ListOfGroups.FirstOrDefault(n => n.GuidValue == EditingGroup.GuidValue);
                if (groupForDeleting != null)
                {
                    // The selection change is suspended without a trigger, because CleanMixData
                    // ends with its own preview commit and refresh.
                    using (SuspendPreviewUpdates(triggerUpdateOnResume: false))
                    {
                        ListOfGroups.Remove(groupForDeleting);
                        if (ListOfGroups.Any())
                            SelectedGroup = ListOfGroups.First();
                        else
                        {
                            SelectedGroup = null;
                            EditingGroup = null;
                            IsEditMode = false;
                        }
                    }
                    CleanMixData(groupForDeleting);
                }
            }
        }

        #region Save_CoreLogicService

        /// <summary>
        /// Returns true only when a schedule is wanted and none exists, so the caller creates one.
        /// When no schedule is wanted but one exists, the user decides: Yes deletes it and clears
        /// the id, No turns CreateTypeSchedule back on and keeps it. A stored id whose element is
        /// gone is simply cleared.
        /// </summary>
        private bool CreateTargetSchedule(PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities.Groups.EnvPlantingGroup editingGroup)
        {
            if (editingGroup.CreateTypeSchedule)
            {
                // Спецификации ещё нет - её нужно создать.
                if (!IsScheduleExists(editingGroup.ScheduleId))
                {
                    // A wanted schedule that already exists returns false from the end of the
                    // method, so no duplicate is created.
                    return true;
                }
            }
            else
            {
                if (!string.IsNullOrEmpty(editingGroup.ScheduleId))
                {
                    if (IsScheduleExists(editingGroup.ScheduleId))
                    {
                        // Спецификация существует - спрашиваем, удалять ли её.
                        MessageBoxResult dialogButton =
                            System.Windows.MessageBox.Show(LocalizationHelper.Localize("Conf005"),
                            LocalizationHelper.Localize("Conf002"), MessageBoxButton.YesNo, MessageBoxImage.Question);

                        // Позволили:
                        if (dialogButton == MessageBoxResult.Yes)
                        {
                            var targetElement = Doc.GetElement(editingGroup.ScheduleId);
                            ElementId schedId = targetElement?.Id;

                            if (schedId != null)
                            {
                                using (Transaction scheduleIdDeleter = new Transaction(Doc, "Tr102"))
                                {
                                    scheduleIdDeleter.Start();
                                    Doc.Delete(schedId);
                                    scheduleIdDeleter.Commit();
                                }
                            }
                            editingGroup.ScheduleId = null;
                        }
                        // Запретили:
                        else
                        {
                            // Оставляем спецификацию.
                            editingGroup.CreateTypeSchedule = true;
                        }
                    }
                    else
                    {
                        // Спецификация уже удалена из проекта.
                        editingGroup.ScheduleId = null;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// The argument is a ScheduleId, which is a UniqueId; null or empty counts as missing, and
        /// so does an element that is no longer a valid object.
        /// </summary>
        private bool IsScheduleExists(string scheduleName)
        {
            if (string.IsNullOrEmpty(scheduleName))
                return false;

            var element = Doc.GetElement(scheduleName);
            return element != null && element.IsValidObject;
        }

        #endregion

        /// <summary>
        /// Delegates to UpdateAllFamilySymbols.
        /// </summary>
        public void UpdateAllFamiliesAction()
        {
            // Вызываем обновление данных. 
            UpdateAllFamilySymbols();
        }

        /// <summary>
        /// Добавляет тип перекрытия в список, если его там ещё нет.
        /// </summary>
        /// <param name="m">Добавляемый тип перекрытия</param>
        internal void AddFloorIfMissing(HostObjAttributes m)
        {
            // Matching is by element Id, so calling this again for the same type adds nothing.
            var newDescriptor = ListOfFloors.SourceCollection
                .Cast<PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities.Groups.EnvGroupFloor>()
                .FirstOrDefault(x => x.Id.Equals(m.Id));

            if (newDescriptor != null)
            {
                return;
            }
            var newFloorDescriptor = new PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities.Groups.EnvGroupFloor
            {
                Id = m.Id,
                Name = m.Name,
                BuiltInCategoryName = m.Category.BuiltInCategory
            };

            // AddNewItem followed by CommitNew adds the descriptor to the underlying list and lets
            // the view place it by the current grouping and sorting.
            ListOfFloors.AddNewItem(newFloorDescriptor);
            ListOfFloors.CommitNew();
        }

        /// <summary>
        /// Returns the same placeholder instance that the combo box shows first.
        /// </summary>
        public PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities.EnvPlantingFamilySymbol GetPlaceholderSymbol()
        {
            return _createNewMix;
        }

        /// <summary>
        /// Builds the four AlignWith options with localized labels; FinishBot among them is the
        /// default used by OnCreateNew and the fallback used by load and save.
        /// </summary>
        private void InitializeGroupAlignWithList()
        {
            ListForAlignWith = new ObservableCollection<PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities.Groups.DisplayItem<GroupNameLogicType>>()
            {
                new PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities.Groups.DisplayItem<GroupNameLogicType>() { DisplayName = LocalizationHelper.Localize("gr001"), RealName = GroupNameLogicType.FinishTop },
                new PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities.Groups.DisplayItem<GroupNameLogicType>() { DisplayName = LocalizationHelper.Localize("gr002"), RealName = GroupNameLogicType.FinishBot },
                new PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities.Groups.DisplayItem<GroupNameLogicType>() { DisplayName = LocalizationHelper.Localize("gr003"), RealName = GroupNameLogicType.CoreTop },
                new PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities.Groups.DisplayItem<GroupNameLogicType>() { DisplayName = LocalizationHelper.Localize("gr004"), RealName = GroupNameLogicType.CoreBot }
            };
        }

        /// <summary>
        /// Filled from PlantingMixBL.GetPlacingMethods; if Dense is not among them, the defaults
        /// that look it up here come out null.
        /// </summary>
        private void InitializeGroupPlacingMethodList()
        {
            ListForPlacingMethod = new ObservableCollection<PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities.Groups.DisplayItem<PlacingMethod>>(PlantingFamilyManager.Main.PlantingMixBL.GetPlacingMethods());
        }

        private void OnSaveGroupAs(object o)
        {
            FetchSavePath();
        }

        private void OnImportFromFile(object o)
        {
            FetchOpenPath();
        }

        /// <summary>
        /// The timer is stopped first, so each burst leads to a single OnRatiosChanged call instead
        /// of repeated ticks.
        /// </summary>
        private void OnUpdateTimerTick(object sender, EventArgs e)
        {
            _typesUpdateTimer.Stop();
            OnRatiosChanged();
        }

        /// <summary>
        /// Вспомогательный класс для реализации IDisposable паттерна в методе SuspendPreviewUpdates.
        /// </summary>
        private sealed class SuspendPreviewScope : IDisposable
        {
            /// <summary>
            /// The view model whose shared _suspendCounter this scope raises on creation and lowers
            /// on Dispose.
            /// </summary>
            private readonly PlantingGroupsViewModel _viewModel;
            /// <summary>
            /// Whether disposing this scope may queue a refresh; it takes effect only if this scope
            /// is the last one open.
            /// </summary>
            private readonly bool _triggerUpdate;

            /// <summary>
            /// The counter rises at construction, so suspension starts as soon as
            /// SuspendPreviewUpdates returns.
            /// </summary>
            public SuspendPreviewScope(PlantingGroupsViewModel viewModel, bool triggerUpdateOnResume = true)
            {
                _viewModel = viewModel;
                _triggerUpdate = triggerUpdateOnResume;
                _viewModel._suspendCounter++;
            }

            /// <summary>
            /// Each scope must be disposed exactly once, so the counter returns to its earlier
            /// value. Example: an outer scope with trigger true and an inner one with false;
            /// disposing the inner leaves 1 and does nothing, disposing the outer reaches 0 and
            /// refreshes.
            /// </summary>
            public void Dispose()
            {
                _viewModel._suspendCounter--;
                if (_triggerUpdate && _viewModel._suspendCounter == 0)
                {
                    _viewModel.OnPreviewStateChanged();
                }
            }
        }
    }
}
