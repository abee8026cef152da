/*
 * A view model for a Revit window that manages planting family types and planting groups, exposed
 * as two tabs that share one list of family symbols read from the active document. The constructor
 * builds a preview service, the detail-level and display-style choices, the symbol list and both
 * tab view models. It then subscribes to the tabs' events and selects the first tab. The tabs'
 * requests are handled here in three ways: they are re-raised as this class's own events for the
 * window to open sub-views, they toggle IsFormEnabled, or they edit SourceItems. Changing
 * SelectedTab pushes that tab's current content into the preview. When the window is shown again,
 * InitializePreviewService or InitializeTabs rebuilds the preview service, and Unsubscribe
 * detaches the tab handlers and asks for the preview container to be cleaned.
 */
using Autodesk.Revit.DB;
using PlantingFamilyManager.Handlers;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using PlantingFamilyManager.Main;
using PlantingFamilyManager.Views.CreateNewPlantingFamilyView;
using PlantingFamilyManager.Views.DuplicateFamilyTypeView;
using PlantingFamilyManager.Views.ModifyGraphicRepresentationView;
using PlantingFamilyManager.Views.ModifyGraphicRepresentationView.Commands;
using PlantingFamilyManager.Views.PlantingDatabaseView;
using PlantingFamilyManager.Views.PlantingFamilyManagerView.Interfaces;
using PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities;
using PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities.Groups;
using PlantingFamilyManager.Views.PlantingFamilyManagerView.Images.IconTemplates;


namespace PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewModels
{
    public class MainViewModel : INotifyPropertyChanged
    {

        #region Properties

        private bool _isFormEnabled;
        private ObservableCollection<TabViewModelBase> _tabs;
        private ObservableCollection<EnvPlantingFamilySymbol> _sourceItems;
        private Document _activeDocument;
        private TabViewModelBase _selectedTab;
        private ICommand _finishCommand;
        private ICommand _placeInstanceFamilyCommand;

        /// <summary>
        /// Replaced, not reused, by InitializeTabs and InitializePreviewService. The private setter
        /// lets only this class swap the instance, and callers should read the property again after
        /// those calls.
        /// </summary>
        public PreviewTransactionService PreviewService { get; private set; }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raised by PlaceInstanceFamilyAction and by any tab's RequestClose. The subscriber is
        /// expected to close the window.
        /// </summary>
        public event Action RequestClose;
        public event Action<ModifyGraphRepresentationViewModel> RunModifyView;
        public event Action<PlantDatabaseViewModel> RunPlantDatabaseView;
        public event Action<CreateNewFamilyViewModel> RunCreateNewFamilyView;
        public event Action<DuplicateFamilyViewModel> RunDuplicateFamilyView;
        /// <summary>
        /// Raised by RaiseUpdatePreviewContainer and by InitializePreviewService right after a
        /// fresh preview service is initialized.
        /// </summary>
        public event Action RequestUpdatePreviewContainer;
        public event Action RequestCleanPreviewContainer;
        public event Action RequestZoomPreview;


        

        private ObservableCollection<EnvViewDetailLevel> _allDetailLevels;
        public ObservableCollection<EnvViewDetailLevel> AllDetailLevels
        {
            get => _allDetailLevels;
            set { _allDetailLevels = value; }
        }



        private ObservableCollection<EnvViewDisplayStyle> _allDisplayStyles;
        public ObservableCollection<EnvViewDisplayStyle> AllDisplayStyles
        {
            get => _allDisplayStyles;
            set { _allDisplayStyles = value; }
        }

        /// <summary>
        /// False while any tab reports edit mode. Bindings learn of a change only through the
        /// EditModeChanged handler, which raises a notification for this name.
        /// </summary>
        public bool IsTabSwitchingAllowed => !Tabs.Any(t => t.IsEditMode);

        public Document Doc
        {
            get => _activeDocument;
            set
            {
                _activeDocument = value;
                // The constructor writes _activeDocument directly, so no notification is raised
                // for the first document.
                OnPropertyChanged();
            }
        }

        public TabViewModelBase SelectedTab
        {
            get => _selectedTab;
            set
            {
                _selectedTab = value;
                OnPropertyChanged();

                // The first time a loadable tab is selected, LoadData runs and the method returns
                // early, so the preview updates below are skipped for that selection.
                if (_selectedTab is IDataLoadable dataLoadable && !dataLoadable.IsDataLoaded)
                {
                    dataLoadable.LoadData();
                   
                    return; 
                }

                if (_selectedTab is PlantingFamilyViewModel plantingTab)
                {
                    // The family tab shows one symbol. Its SelectedFamilySymbol may be null, and
                    // the value is passed on as it is.
                    PreviewService.UpdateElement(plantingTab.SelectedFamilySymbol);

                }
                else if (_selectedTab is PlantingGroupsViewModel groupTab)
                {
                    // punem elementele care pot fi vizualizate in swatch


                    List<EnvTypeRatio>? viewableElements = groupTab.EditingGroup?.Types
                        .Where(p => p.Type != null)
                        .Where(p => p.Type.PlantingFamily != null)
                        .ToList();

                    // Receives null when the group tab has no EditingGroup. For example, with
                    // three group types where one has a null Type and one has a Type with a null
                    // PlantingFamily, only one entry reaches the preview.
                    PreviewService.UpdateElements(viewableElements);
                }
                else
                    PreviewService.UpdateElements(null);

            }
        }

        

        public ObservableCollection<TabViewModelBase> Tabs
        {
            get => _tabs;
            set
            {
                _tabs = value;
                OnPropertyChanged();
            }
        }

        public ObservableCollection<EnvPlantingFamilySymbol> SourceItems
        {
            get => _sourceItems;
            private set
            {
                _sourceItems = value;
                OnPropertyChanged();
            }
        }

        public bool IsFormEnabled
        {
            get => _isFormEnabled;
            set
            {
                _isFormEnabled = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Created lazily on first read and then cached, so every binding gets the same command
        /// instance.
        /// </summary>
        public ICommand FinishCommand =>
            _finishCommand ??= new ModifyGraphicButtonClick(() => FinishAction(), true);

        public ICommand PlaceInstanceFamilyCommand =>
            _placeInstanceFamilyCommand ??= new ModifyGraphicButtonClick(() => PlaceInstanceFamilyAction(), true);

        /// <summary>
        /// Delegates to whichever tab is selected; SelectedTab is expected to be non-null here.
        /// </summary>
        public void FinishAction()
        {
            SelectedTab.Finish();
        }

        public void PlaceInstanceFamilyAction()
        {
            // Does nothing unless the family tab is active and has a selected symbol. In that case
            // it records the place-instance state and the reload mode in the global settings
            // before asking the window to close, so the code that runs after closing can read
            // them.
            if (SelectedTab is PlantingFamilyViewModel familyTab && familyTab.SelectedFamilySymbol != null)
            {
                ApplicationSettings.CurrentState = RequestId.PlaceInstanceMode;
                ApplicationSettings.ReloadFormMode = ReloadFormMode.AfterPlaceInstance;
                RequestClose?.Invoke();
            }
        }

        #endregion

        #region MyRegion

        public MainViewModel(Type initialTab, Document activeDocument, ElementId selectedElementId)
        {
            // Both tabs are built with this document and the preview service created here.
            _activeDocument = activeDocument;

            PreviewService = new PreviewTransactionService(_activeDocument, this);
            PreviewService.Initialize();

            AllDetailLevels = CreateDetailLevelsCollection();
            AllDisplayStyles = CreateDisplayStylesCollection();

            // Copies each detail level and display style into new objects with the same three
            // values. The groups tab therefore holds item objects that are distinct from the ones
            // the family tab and AllDetailLevels/AllDisplayStyles hold.
            var groupsDetailLevels = AllDetailLevels
                .Select(level => new EnvViewDetailLevel { SystemName = level.SystemName, UIName = level.UIName, StyleImage = level.StyleImage })
                .ToList();

            var groupsDisplayStyles = AllDisplayStyles
                .Select(style => new EnvViewDisplayStyle { SystemName = style.SystemName, UIName = style.UIName, StyleImage = style.StyleImage })
                .ToList();

            // This same collection instance is passed to both tabs. Later handlers add, remove or
            // clear its items but never replace it.
            SourceItems = new ObservableCollection<EnvPlantingFamilySymbol>(
                CommonRevitBL.GetAllPlantingFamiliesFromDocument(_activeDocument));

            Tabs = new ObservableCollection<TabViewModelBase>
            {
                new PlantingFamilyViewModel(_activeDocument,
                    SourceItems, selectedElementId, PreviewService,
                    AllDetailLevels, AllDisplayStyles),

                new PlantingGroupsViewModel(_activeDocument,
                    SourceItems, PreviewService,
                    new ObservableCollection<EnvViewDetailLevel>(groupsDetailLevels),
                    new ObservableCollection<EnvViewDisplayStyle>(groupsDisplayStyles))
            };

            // Must run after Tabs is assigned, because it walks the current collection.
            SubscribeToCommonEvents();

            // Matches the exact runtime type, not subclasses. If initialTab matches no tab,
            // including when it is null, the first tab (the family tab) is selected. Assigning
            // through the property triggers loading or the preview update.
            TabViewModelBase? initialTabInstance = Tabs.FirstOrDefault(t => t.GetType() == initialTab);
            SelectedTab = initialTabInstance ?? Tabs.FirstOrDefault();
        }

        #endregion

        #region Common event handlers

        private void EnableForm()
        {
            IsFormEnabled = true;
        }

        private void DisableForm()
        {
            IsFormEnabled = false;
        }

        internal void RaiseUpdatePreviewContainer()
        {
            RequestUpdatePreviewContainer?.Invoke();
        }

        private void CommonAction()
        {
            RequestClose?.Invoke();
        }

        internal void MainWindow_Closing(object? sender, CancelEventArgs e)
        {
            // Two close paths. Outside WaitMode, each tab gets its Closing call. In WaitMode, the
            // preview service is cleaned and the global type is set to Exit. Both paths then set
            // UserEsc and call WindowPlacement.PostEscape.
            if (!ApplicationSettings.CurrentState.Equals(RequestId.WaitMode))
            {
                foreach (TabViewModelBase tab in Tabs)
                {
                    tab.Closing();
                }

                ApplicationSettings.UserEsc = true;
                WindowPlacement.PostEscape();
            }
            else
            {
                PreviewService.CleanupOnClose();

                ApplicationSettings.GlobalType = GlobalType.Exit;
                ApplicationSettings.UserEsc = true;
                WindowPlacement.PostEscape();
            }
        }

        private void CommonAction_EditModeChanged()
        {
            // Raises only the notification; IsTabSwitchingAllowed is recomputed from the tabs when
            // bindings read it.
            OnPropertyChanged(nameof(IsTabSwitchingAllowed));
        }

        private void HandleModifyViewRequest(ModifyGraphRepresentationViewModel modifyGraphViewModel)
        {
            RunModifyView?.Invoke(modifyGraphViewModel);
        }

        private void HandleRunPlantDatabaseView(PlantDatabaseViewModel viewModel)
        {
            RunPlantDatabaseView?.Invoke(viewModel);
        }

        private void HandleRunCreateNewFamilyView(CreateNewFamilyViewModel viewModel)
        {
            RunCreateNewFamilyView?.Invoke(viewModel);
        }

        private void HandleRunDuplicateFamilyView(DuplicateFamilyViewModel viewModel)
        {
            RunDuplicateFamilyView?.Invoke(viewModel);
        }

        private void OnRemoveRequestedSymbol(EnvPlantingFamilySymbol symbol)
        {
            // Null symbols are ignored. Removing a symbol that is not in the list leaves the list
            // unchanged.
            if (symbol != null)
                SourceItems.Remove(symbol);
        }

        private void OnAddRequestedSymbol(EnvPlantingFamilySymbol symbol)
        {
            // Null symbols are ignored. No duplicate check is done, so adding the same symbol
            // twice lists it twice.
            if (symbol != null)
                SourceItems.Add(symbol);
        }

        /// <summary>
        /// Refills the existing collection rather than assigning a new one. Anything holding a
        /// reference to SourceItems sees the Clear and then one Add notification per symbol.
        /// </summary>
        private void HandleUpdateAllSymbolsFromDocument()
        {
            // curatam tot
            SourceItems.Clear();

            // luam toate simbolurile de peising din revit
            var allSymbols = CommonRevitBL.GetAllPlantingFamiliesFromDocument(_activeDocument);

            // le adaugam in lista
            allSymbols.ForEach(item => SourceItems.Add(item));
        }

        /// <summary>
        /// Every tab gets the shared handlers. Only the family tab also gets the handlers for
        /// opening sub-views and for adding or removing symbols. Each call adds handlers again, and
        /// the delegates stack for every call that is not matched by Unsubscribe.
        /// </summary>
        private void SubscribeToCommonEvents()
        {
            foreach (var vm in Tabs)
            {
                vm.RequestClose += CommonAction;
                vm.EnableForm += EnableForm;
                vm.DisableForm += DisableForm;
                vm.EditModeChanged += CommonAction_EditModeChanged;
                vm.UpdateAllSymbolsFromDocument += HandleUpdateAllSymbolsFromDocument;

                if (vm is PlantingFamilyViewModel familyVm)
                {
                    familyVm.RunModifyView += HandleModifyViewRequest;
                    familyVm.RunPlantDatabaseView += HandleRunPlantDatabaseView;
                    familyVm.RunCreateNewFamilyView += HandleRunCreateNewFamilyView;
                    familyVm.RunDuplicateFamilyView += HandleRunDuplicateFamilyView;
                    familyVm.RemoveRequestedSymbol += OnRemoveRequestedSymbol;
                    familyVm.AddRequestedSymbol += OnAddRequestedSymbol;
                }
            }
        }

        /// <summary>
        /// Detaches the handlers listed here and then raises RequestCleanPreviewContainer through
        /// DisposePreviewControl.
        /// </summary>
        public void Unsubscribe()
        {
            foreach (var vm in Tabs)
            {
                vm.RequestClose -= CommonAction;
                vm.EnableForm -= EnableForm;
                vm.DisableForm -= DisableForm;
                vm.UpdateAllSymbolsFromDocument -= HandleUpdateAllSymbolsFromDocument;

                if (vm is PlantingFamilyViewModel familyVm)
                {
                    familyVm.RunModifyView -= HandleModifyViewRequest;
                    familyVm.RunPlantDatabaseView -= HandleRunPlantDatabaseView;
                    familyVm.RunCreateNewFamilyView -= HandleRunCreateNewFamilyView;
                    familyVm.RunDuplicateFamilyView -= HandleRunDuplicateFamilyView;
                    familyVm.RemoveRequestedSymbol -= OnRemoveRequestedSymbol;
                    familyVm.AddRequestedSymbol -= OnAddRequestedSymbol;
                }
            }
            DisposePreviewControl();
        }

        #endregion

        #region Methods

        /*
         Selectam tab ul pe baza tipului transmis. De ex: SelectTab <PlantingGroupsViewModel> ()
        deschide groups tab.
        */

        public void SelectTab<T>() where T : TabViewModelBase
        {
            // Matches the first tab of type T or a subclass. If no tab matches, the current
            // selection is kept.
            var tabToSelect = Tabs.FirstOrDefault(tab => tab is T);
            if (tabToSelect != null)
            {
                SelectedTab = tabToSelect;
            }
        }

        /// <summary>
        /// Creates and initializes a new preview service, resubscribes to the tab events, and then
        /// asks every tab to reinitialize its data, in that order.
        /// </summary>
        public void InitializeTabs()
        {
            // Recreate the preview service since it was disposed
            PreviewService = new PreviewTransactionService(_activeDocument, this);
            PreviewService.Initialize();

            // subscribe again
            SubscribeToCommonEvents();

            foreach (var tab in Tabs)
            {
                tab.InitializeData();
            }
        }

        public void InitializePreviewService()
        {
            // Enables the form, replaces the preview service, and then asks the window to rebuild
            // its preview container before pushing content into it.
            IsFormEnabled = true;

            // Recreate the preview service since it was disposed
            PreviewService = new PreviewTransactionService(_activeDocument, this);
            PreviewService.Initialize();

            RequestUpdatePreviewContainer?.Invoke();

            if (_selectedTab is PlantingFamilyViewModel plantingTab)
            {
                PreviewService.UpdateElement(plantingTab.SelectedFamilySymbol);
            }
            else if (_selectedTab is PlantingGroupsViewModel groupTab)
            {
                // The group tab is reinitialized before EditingGroup is read, so the preview is
                // built from the reloaded group. Unlike the SelectedTab setter, this path always
                // updates the preview.
                groupTab.InitializeData();

                // punem elementele care pot fi vizualizate in swatch
                List<EnvTypeRatio>? viewableElements = groupTab.EditingGroup?.Types
                    .Where(p => p.Type != null)
                    .Where(p => p.Type.PlantingFamily != null)
                    .ToList();

                PreviewService.UpdateElements(viewableElements);
            }
            else
                PreviewService.UpdateElements(null);
        }

        #region API Methods

        /// <summary>
        /// Returns InvalidElementId unless the family tab is active and has a selected symbol.
        /// </summary>
        public ElementId GetSelectedFamilySymbolId()
        {
            if (SelectedTab is PlantingFamilyViewModel familyTab && familyTab.SelectedFamilySymbol != null)
            {
                return familyTab.SelectedFamilySymbol.Id;
            }

            return ElementId.InvalidElementId;
        }

        /// <summary>
        /// Returns InvalidElementId when the groups tab is not active, has no EditingGroup, or that
        /// group has no FloorRepresentation.
        /// </summary>
        public ElementId GetSelectedMixFloorTypeId()
        {
            if (_selectedTab is PlantingGroupsViewModel plantingTab && plantingTab.EditingGroup != null)
            {
                // Vor fi anumite cazuri, cand nu avem floorType, de exemplu la crearea unui Group, cand nu avem floortype attached PlantingGroup
                if (plantingTab.EditingGroup.FloorRepresentation != null)
                    return plantingTab.EditingGroup.FloorRepresentation.Id;
            }

            return ElementId.InvalidElementId;
        }

        /// <summary>
        /// Maps a tab to the temporary 3D view stored in the application settings for it. Any other
        /// tab type gets InvalidElementId.
        /// </summary>
        public ElementId GetPreviewViewIdForTab(TabViewModelBase tab)
        {
            if (tab is PlantingFamilyViewModel)
            {
                return ApplicationSettings.TempViews.View3DFamilyId;
            }
            else if (tab is PlantingGroupsViewModel)
            {
                return ApplicationSettings.TempViews.View3DGroupsId;
            }

            return ElementId.InvalidElementId;
        }

        public void DisposePreviewControl()
        {
            RequestCleanPreviewContainer?.Invoke();
        }

        public void ZoomPreviewControl()
        {
            RequestZoomPreview?.Invoke();
        }

        #endregion

        #endregion





        #region Style

        /// <summary>
        /// Builds five display styles in a fixed order: wireframe, hidden line, shaded, realistic
        /// and ray trace. Each pairs the Revit DisplayStyle with a localized label and an icon
        /// template looked up by key.
        /// </summary>
        private ObservableCollection<EnvViewDisplayStyle>? CreateDisplayStylesCollection()
        {
            var grilliste = new ObservableCollection<EnvViewDisplayStyle>
            {
                new EnvViewDisplayStyle { SystemName = DisplayStyle.Wireframe, UIName = LocalizationHelper.Localize(Lablables.Wireframe), StyleImage = IconProvider.GetTemplate("WireframeStyle") },
                new EnvViewDisplayStyle { SystemName = DisplayStyle.HLR, UIName = LocalizationHelper.Localize(Lablables.HiddenLine), StyleImage = IconProvider.GetTemplate("HiddenLineStyle") },
                new EnvViewDisplayStyle { SystemName = DisplayStyle.Shading, UIName = LocalizationHelper.Localize(Lablables.Shaded), StyleImage = IconProvider.GetTemplate("ShadedStyle") },
                new EnvViewDisplayStyle { SystemName = DisplayStyle.Rendering, UIName = LocalizationHelper.Localize(Lablables.Realistic), StyleImage = IconProvider.GetTemplate("RealisticStyle") },
                new EnvViewDisplayStyle { SystemName = DisplayStyle.Raytrace, UIName = LocalizationHelper.Localize(Lablables.RayTrace), StyleImage = IconProvider.GetTemplate("RayTrace") },
            };

            return grilliste;
        }

        /// <summary>
        /// Builds three detail levels, coarse, medium and fine, each with a localized label and an
        /// icon template.
        /// </summary>
        private ObservableCollection<EnvViewDetailLevel>? CreateDetailLevelsCollection()
        {
            var grilliste = new ObservableCollection<EnvViewDetailLevel>
            {
                new EnvViewDetailLevel { SystemName = ViewDetailLevel.Coarse, UIName = LocalizationHelper.Localize(Lablables.Coarse), StyleImage = IconProvider.GetTemplate("DetailCoarse") },
                new EnvViewDetailLevel { SystemName = ViewDetailLevel.Medium, UIName = LocalizationHelper.Localize(Lablables.Medium), StyleImage = IconProvider.GetTemplate("DetailMedium") },
                new EnvViewDetailLevel { SystemName = ViewDetailLevel.Fine, UIName = LocalizationHelper.Localize(Lablables.Fine), StyleImage = IconProvider.GetTemplate("DetailFine") }
            };

            return grilliste;
        }

        #endregion


        #region General

        /// <summary>
        /// CallerMemberName fills in the calling property's name, so setters can call this without
        /// arguments. Other callers pass the name explicitly.
        /// </summary>
        protected void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string? name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        #endregion
    }
}
