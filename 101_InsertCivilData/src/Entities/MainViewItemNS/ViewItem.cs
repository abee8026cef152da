/*
 * A tree of view-model nodes for a WPF list in which each node can own child ViewItems, with group
 * values derived from its enabled children and pushed back down to them. Each node keeps two
 * layers. The final layer is IsSelected, Material, Category, MaterialList and CategoryList. The
 * edit layer is IsSelectedTemporary, SelectedMaterial, SelectedCategory, the temp lists and the
 * selected stations. SetTemporaryItems copies final values into the edit layer, the UI then edits
 * it, and SetTemporaryToFinal commits it back. Parents subscribe to private events on their
 * children, so a change re-aggregates up the tree while setters push values down without raising
 * those events.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using InsertCivilData.Annotations;
using InsertCivilData.Common;
using InsertCivilData.Entities.ComboBoxItemsCollectorNS;
using InsertCivilData.Entities.MainRevitEntitiesNS;
using InsertCivilData.Entities.MultilangManagerNS;
using InsertCivilData.Entities.RoadwayStaCollectorNS;
using InsertCivilData.Entities.Views.AddNewLinkFileViewNS.MVVM.ViewModel.Misc;
using InsertCivilData.Entities.Views.Misc.Components;
using InsertCivilData.Entities.Views.Misc.DTO;
using InsertCivilData.IoC;

namespace InsertCivilData.Entities.MainViewItemNS
{
    internal class ViewItem : INotifyPropertyChanged
    {
        /// <summary>
        /// Two station values closer than this (1e-05) count as equal when
        /// GetSelectedStationIntervalType picks between Whole and Intervals.
        /// </summary>
        private const double TOLERANCE = 1e-05;

        private Visibility _profileComboBoxVisibility;
        private string _type;
        /// <summary>
        /// Tri-state: null means the enabled children disagree, as produced by
        /// GetBoolValueFromItems.
        /// </summary>
        private bool? _isSelected;
        private ObservableCollection<ElementWithNameAndId> _materialList;
        private ObservableCollection<ElementWithNameAndId> _tempMaterialList;
        private ElementWithNameAndId _selectedMaterial;
        private IList<ElementWithNameAndId> _categoryList;
        private IList<ElementWithNameAndId> _tempCategoryList;
        private ElementWithNameAndId _selectedCategory;
        private string _loadDate;
        private Status _status;
        private bool _showAll;
        private string _name;
        private IList<ViewItem> _items;
        private bool _isEnabled;
        private string _filePath;
        private IList<ElementId> _elementIds;
        private bool _isFolded;
        private bool _isButtonVisible;
        private string _statusText;
        private SolidColorBrush _textColor;
        private bool _isVisibleInListBox;
        private string _typeToShow;
        private bool _isAlertImageVisible;
        private ElementWithNameAndId _material;
        private ElementWithNameAndId _category;
        private bool _isCategoryApplicable;
        private bool _isMaterialApplicable;
        private Visibility _isMaterialFieldVisible;
        private bool _isNotLoadedStatusVisible;
        /// <summary>
        /// Edit-layer counterpart of _isSelected. It is seeded by SetTemporaryItems and copied back
        /// by SetTemporaryToFinal.
        /// </summary>
        private bool? _isSelectedTemporary;
        private CommentStatus _commentStatus;
        private string _selectedMaterialName;
        private bool _isRestartButtonEnabled;
        /// <summary>
        /// The station fields are protected, so derived types fill them. The _absolute pair is the
        /// full range, the _selected pair is the range being edited, and
        /// _startStationSta/_endStationSta is the committed range.
        /// </summary>
        protected double _startStationSta;
        protected double _endStationSta;
        protected double _absoluteStartSta;
        protected double _absoluteEndSta;
        protected double _selectedStartSta;
        protected double _selectedEndSta;
        private IList<StationIntervalTypeItem> _stationIntervalTypeItems;
        protected IList<double> _allStas;
        private StationIntervalTypeItem _selectedStationIntervalTypeItem;
        private bool _isSetIntervalButtonEnabled;
        private bool _isStationIntervalsVisible;
        private ListCollectionView _profileNames;
        private ProfileWithType _selectedProfileName;
        private ProfileWithType _profileName;

        /// <summary>
        /// Lets derived types build a node without the child aggregation that the public
        /// constructor performs.
        /// </summary>
        protected ViewItem() {}
        /// <summary>
        /// Builds a group node from its children. CivilElementType is set before Type because the
        /// Type setter builds TypeToShow from it. Items is set before any Collect call because its
        /// setter wires the child handlers. IsEnabled is set before CollectIsSelectedFromItems
        /// because GetBoolValueFromItems returns false for a disabled node. The Deleted status is
        /// only a placeholder: CollectElementIdsFromItems assigns ElementIds, whose setter
        /// recomputes Status and Name.
        /// </summary>
        public ViewItem(string type, IList<ViewItem> items, CivilElementType civilElementType)
        {
            CivilElementType       = civilElementType;
            IsStationIntervalsVisible = false;
            Type                   = type;
            Items                  = items;
            Status                 = Status.Deleted;
            MaterialList           = IoCContainer.ResolveMain<IComboBoxItemsCollector>().GetMaterialsList();
            CategoryList           = IoCContainer.ResolveMain<IComboBoxItemsCollector>().GetCategoriesList();
            CollectMaterialFromItems();
            CollectCategoryFromItems();
            IsEnabled             = Items.Any(x => x.IsEnabled);
            CollectIsSelectedFromItems();
            CollectElementIdsFromItems();
            IsCategoryApplicable    = CollectIsCategoryApplicableFromItems();
            IsMaterialApplicable = CollectIsMaterialApplicableFromTheItems();
            SetIsProfileComboboxVisible();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The setters pass nameof explicitly. CallerMemberName only fills the name when the
        /// argument is omitted.
        /// </summary>
        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null) {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// These events are raised by a child and handled by its parent, as wired in
        /// SetHandlersToItems. Each parent handler re-aggregates and then raises the parent's own
        /// event, so a change climbs the tree one level at a time.
        /// </summary>
        private delegate void PropertyChange();
        private event PropertyChange IsSelectedChangedEvent;
        private event PropertyChange MaterialChangedEvent;
        private event PropertyChange CategoryChangedEvent;
        private event PropertyChange SelectedMaterialChangedEvent;
        private event PropertyChange IsSelectedTempChanged;
        private event PropertyChange SelectedCategoryChangedEvent; 
        private event PropertyChange ElementIdsChanged;
        public CivilElementType CivilElementType { get; protected set; }

        /// <summary>
        /// Wraps the localized "varies" text in angle brackets. GetNameFromElements shows it when
        /// the child comments differ.
        /// </summary>
        private string GetNameForVariedNames() {
            return "<"+IoCContainer.ResolveMain<IMultiLangManager>().GetValue(MultiLangKey.VariesName) +">";
        }

        private string GetNameForEmptyValue() {
            return "<" + IoCContainer.ResolveMain<IMultiLangManager>().GetValue(MultiLangKey.NotSetname) + ">";
        }

        /// <summary>
        /// The profile combo shows only for an enabled Roadway node whose edit selection is true or
        /// mixed (null). It reads the _isEnabled field directly.
        /// </summary>
        protected void SetIsProfileComboboxVisible() {
            ProfileComboBoxVisibility=_isEnabled&&CivilElementType.Equals(CivilElementType.Roadway)&&_isSelectedTemporary != false? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// True when at least one enabled child that is fully or partly selected accepts a
        /// material.
        /// </summary>
        private bool CollectIsMaterialApplicableFromTheItems() {
            return Items
                .Where(x => x.IsEnabled)
                .Where(x => x.IsAnyPartSelected())
                .Any(x => x.IsMaterialApplicable);
        }

        public Visibility ProfileComboBoxVisibility {
            get { return _profileComboBoxVisibility; }
            set {
                _profileComboBoxVisibility = value;
                OnPropertyChanged(nameof(ProfileComboBoxVisibility));
            }
        }

        public string Type {
            get => _type;
            set {
                _type = value;
                TypeToShow = SetTypeToShow();
                OnPropertyChanged(nameof(Type));
            }
        }

        /// <summary>
        /// Joins the element-type string and Type with ". ". For a type string "T" and Type "A" the
        /// result is "T. A".
        /// </summary>
        private string SetTypeToShow() {
            return CivilElementType.GetString() + ". " + Type;
        }

        /// <summary>
        /// The order matters. The new value is pushed to enabled descendants, then the parent is
        /// told so it can re-aggregate, then this node's own list visibility is recomputed.
        /// </summary>
        public bool? IsSelected {
            get => _isSelected;
            set {
                _isSelected = value;
                SetIsSelectedValueToItems();
                IsSelectedChangedEvent?.Invoke();
                IsVisibleInListBox = GetItemVisibility(this);
                OnPropertyChanged(nameof(IsSelected));
            }
        }

        /// <summary>
        /// Uses SetIsSelectedViaCode so descendants take the value without raising
        /// IsSelectedChangedEvent. The parent already holds the value, so re-aggregating would only
        /// repeat work. Disabled children and their subtrees keep their own value.
        /// </summary>
        private void SetIsSelectedValueToItems() {
            foreach (ViewItem viewItem in Items?.Where(x => x.IsEnabled) ?? new List<ViewItem>()) {
                viewItem.SetIsSelectedViaCode(IsSelected);
                viewItem.SetIsSelectedValueToItems();
            }
        }
        
        /// <summary>
        /// As with IsSelected, each enabled descendant takes the value silently. Each one also
        /// refreshes its station-interval and profile-combo visibility, which depend on the edit
        /// selection.
        /// </summary>
        private void SetIsSelectedTempValueToItems() {
            foreach (ViewItem viewItem in Items?.Where(x => x.IsEnabled) ?? new List<ViewItem>()) {
                viewItem.SetIsSelectedTempViaCode(IsSelectedTemporary);
                viewItem.CheckIsStationIntervalVisible();
                viewItem.SetIsSelectedTempValueToItems();
                viewItem.SetIsProfileComboboxVisible();
            }
        }

        /// <summary>
        /// Reads "selected" as true or mixed. Partly selected groups (null) count as selected, and
        /// disabled nodes never do.
        /// </summary>
        public bool IsAnyPartSelected() {
            if (!IsEnabled) {
                return false;
            }

            if (IsSelected==null) {
                return true;
            }

            return IsSelected ?? false;
        }
        
        /// <summary>
        /// Same rule as IsAnyPartSelected, applied to the edit-layer selection.
        /// </summary>
        public bool IsAnyPartTempSelected() {
            if (!IsEnabled) {
                return false;
            }

            if (IsSelectedTemporary == null) {
                return true;
            }

            return IsSelectedTemporary ?? false;
        }

        public ObservableCollection<ElementWithNameAndId> MaterialList {
            get => _materialList;
            set {
                _materialList = value;
                OnPropertyChanged(nameof(MaterialList));
            }
        }

        /// <summary>
        /// The reset button is enabled only when the temp list holds at least one Regular entry,
        /// that is, one that is neither ByType nor ByCategory.
        /// </summary>
        public ObservableCollection<ElementWithNameAndId> TempMaterialList 
        {
            get => _tempMaterialList;
            set {
                _tempMaterialList = value;
                IsRestartButtonEnabled = TempMaterialList.Any(x => x.Type.Equals(ElementWithNameAndIdType.Regular));
                OnPropertyChanged(nameof(TempMaterialList));
            }
        }

        /// <summary>
        /// A value with the same Id is ignored. This stops the push-down/re-aggregate cycle once
        /// values settle. A null current value never matches, so it is always replaced.
        /// </summary>
        public ElementWithNameAndId SelectedMaterial {
            get => _selectedMaterial;
            set {
                if (SelectedMaterial?.Id.Equals(value?.Id)==true) {
                    return;
                }
                // After storing, the value goes to temp-selected enabled descendants, the parent
                // re-aggregates through the event, and the displayed name is refreshed.
                _selectedMaterial = value; 
                SetSelectedMaterialToItems();
                SelectedMaterialChangedEvent?.Invoke(); 
                
                SetSelectedMaterialNameViaCode();
                OnPropertyChanged(nameof(SelectedMaterial));
            }
        }

        /// <summary>
        /// Writes the backing field rather than the SelectedMaterialName setter. The setter would
        /// look the name up and assign SelectedMaterial again. A null material shows as an empty
        /// string.
        /// </summary>
        private void SetSelectedMaterialNameViaCode() {
            string materialName = SelectedMaterial?.Name ?? string.Empty;
            _selectedMaterialName = materialName;
            OnPropertyChanged(nameof(SelectedMaterialName));
        }

        /// <summary>
        /// Only the first by-type entry is removed. Nothing happens when the list has none.
        /// </summary>
        private void DeleteByTypeElementFromCategoryList() {
            ElementWithNameAndId byTypeElement = CategoryList.FirstOrDefault(x => x.IsByTypeElement());
            if (byTypeElement == null) {
                return;
            }

            CategoryList.Remove(byTypeElement);
            
        }
        private void DeleteByTypeElementFromTempCategoryList() {
            ElementWithNameAndId byTypeElement = TempCategoryList.FirstOrDefault(x => x.IsByTypeElement());
            if (byTypeElement == null) {
                return;
            }

            TempCategoryList.Remove(byTypeElement);
            
        }

        /// <summary>
        /// Pushes to enabled children that are fully or partly temp-selected, recursing through
        /// their subtrees. It uses the silent setter, so children do not notify this node back.
        /// </summary>
        private void SetSelectedMaterialToItems() {
            foreach (ViewItem viewItem in Items
                                              .Where(x => x.IsEnabled)
                                              .Where(x => x.IsAnyPartTempSelected())) {
                viewItem.SetSelectedMaterialViaCode(SelectedMaterial);
                viewItem.SetSelectedMaterialNameViaCode();
                viewItem.SetSelectedMaterialToItems();
            }
        }

        private void SetSelectedMaterialViaCode(ElementWithNameAndId selectedMaterial) {
            _selectedMaterial = selectedMaterial;
            OnPropertyChanged(nameof(SelectedMaterial));
        }

        public IList<ElementWithNameAndId> CategoryList {
            get => _categoryList;
            set {
                _categoryList = value;
                OnPropertyChanged(nameof(CategoryList));
            }
        }

        public IList<ElementWithNameAndId> TempCategoryList {
            get => _tempCategoryList;
            set {
                _tempCategoryList = value;
                OnPropertyChanged(nameof(TempCategoryList));
            }
        }

        /// <summary>
        /// Same Id guard as SelectedMaterial. Once a concrete category is chosen, the synthetic
        /// by-type entry is dropped from TempCategoryList. GetSelectedCategoryValueFromItems
        /// inserts it again when children are mixed.
        /// </summary>
        public ElementWithNameAndId SelectedCategory {
            get => _selectedCategory;
            set {
                if (SelectedCategory?.Id.Equals(value?.Id) == true) {
                    return;
                }

                _selectedCategory = value;
                SetSelectedCategoryToItems();
                SelectedCategoryChangedEvent?.Invoke();
                if (SelectedCategory?.IsByTypeElement() == false) {
                    DeleteByTypeElementFromTempCategoryList();
                }

                OnPropertyChanged(nameof(SelectedCategory));
            }
        }

        /// <summary>
        /// Only enabled children that accept a category receive the value, recursively. The ToList
        /// snapshot fixes the set before any child is changed.
        /// </summary>
        private void SetSelectedCategoryToItems() {
            foreach (ViewItem viewItem in Items
                                              .Where(x => x.IsEnabled)
                                              .Where(x => x.IsCategoryApplicable)
                                              .ToList()) {
                viewItem.SetSelectedCategoryViaCode(SelectedCategory);
                viewItem.SetSelectedCategoryToItems();
            }
        }
        /// <summary>
        /// Silent counterpart of the SelectedCategory setter. It stores the value and trims this
        /// child's TempCategoryList when the value is not a by-category element, without raising
        /// events.
        /// </summary>
        private void SetSelectedCategoryViaCode(ElementWithNameAndId selectedCategory) {
            _selectedCategory = selectedCategory;
            if (SelectedCategory?.IsByCategoryElement() == false) {
                DeleteByTypeElementFromTempCategoryList();
            }

            OnPropertyChanged(nameof(SelectedCategory));
        }

        public string LoadDate {
            get => _loadDate;
           set {
                _loadDate = value;
                OnPropertyChanged(nameof(LoadDate));
           }
        }

        /// <summary>
        /// Derives every status-dependent display property. Incomplete shows the alert image.
        /// UnLoaded hides the button, shows the not-loaded marker and folds the node, which
        /// cascades to the children through IsFolded.
        /// </summary>
        public Status Status {
            get => _status;
            set {

                _status = value;
                StatusText = _status.GetString();
                TextColor = _status.GetBrush();
                IsAlertImageVisible = Status.Equals(Status.Incomplete); 
                IsButtonVisible = !Status.Equals(Status.UnLoaded);
                if (Status.Equals(Status.UnLoaded)) {
                    IsFolded = true;
                }
                IsNotLoadedStatusVisible = Status.Equals(Status.UnLoaded);

                OnPropertyChanged(nameof(Status));
            }
        }

        /// <summary>
        /// Recomputes the children's list visibility. GetItemVisibility does not read the flag
        /// itself.
        /// </summary>
        public bool ShowAll {
            get => _showAll;
            set {
                _showAll = value;
                ChangeItemsVisibility();
                OnPropertyChanged(nameof(ShowAll));
            }
        }


        /// <summary>
        /// A null or blank name is replaced by the localized "not set" text in angle brackets, so
        /// Name is never empty after this setter.
        /// </summary>
        public string Name {
            get => _name;
            set {
                string name = string.IsNullOrWhiteSpace(value)
                    ? GetNameForEmptyValue()
                    : value;
                _name = name;
                OnPropertyChanged(nameof(Name));
            }
        }

        /// <summary>
        /// Items must be non-null here, because the handler wiring enumerates it.
        /// </summary>
        public IList<ViewItem> Items {
            get => _items;
            set {
                _items = value;
                SetHandlersToItems();
                OnPropertyChanged(nameof(Items));
            }
        }
        /// <summary>
        /// Subscribes this parent's aggregation methods to each child's events. Handlers run in the
        /// order they are added. The IsSelectedTempChanged line uses plain assignment, so within
        /// this class it replaces any handlers already on that child's event before the rest are
        /// added.
        /// </summary>
        private void SetHandlersToItems() {
            foreach (ViewItem item in Items) {
                item.SelectedMaterialChangedEvent += CollectSelectedMaterialFromItems;
                item.IsSelectedTempChanged         = CollectIsCategoryApplicableTemp;
                item.IsSelectedTempChanged         += CollectSelectedMaterialFromItems;
                item.IsSelectedTempChanged         += CollectSelectedCategoryFromItems;
                item.SelectedCategoryChangedEvent  += CollectSelectedCategoryFromItems;
                item.IsSelectedTempChanged         += CollectIsSelectedTempFromItems;
                item.IsSelectedTempChanged         += CheckIsStationIntervalVisible;
                item.IsSelectedTempChanged         += SetIsProfileComboboxVisible;
                item.IsSelectedChangedEvent        += CollectIsCategoryApplicable;
                item.IsSelectedChangedEvent        += CollectIsSelectedFromItems;
                item.IsSelectedChangedEvent        += CollectCategoryFromItems;
                item.IsSelectedChangedEvent        += CollectMaterialFromItems;
                item.IsSelectedChangedEvent        += SetIsProfileComboboxVisible;
                item.CategoryChangedEvent          += CollectCategoryFromItems;
                item.MaterialChangedEvent          += CollectMaterialFromItems;
                item.ElementIdsChanged             += CollectElementIdsFromItems;
            }
        }
        
        private void CollectIsCategoryApplicable() {
            IsCategoryApplicable = CollectIsCategoryApplicableFromItems();
        }
        /// <summary>
        /// Uses the edit-layer selection of children, whereas CollectIsCategoryApplicable uses the
        /// final selection.
        /// </summary>
        private void CollectIsCategoryApplicableTemp() {
            IsCategoryApplicable = CollectIsCategoryApplicableFromTempItems();
        }
        /// <summary>
        /// Writes the field rather than the setter, so the aggregated value is not pushed back down
        /// to the children it came from. It then raises its own event so the grandparent
        /// re-aggregates.
        /// </summary>
        private void CollectSelectedCategoryFromItems() {
            _selectedCategory = GetSelectedCategoryValueFromItems();
            OnPropertyChanged(nameof(SelectedCategory));
            if (SelectedCategory?.IsByTypeElement() == false) {
                DeleteByTypeElementFromTempCategoryList();
            }

            SelectedCategoryChangedEvent?.Invoke();
        }

        /// <summary>
        /// Distinct reduces the enabled children's values to their set. For example, true and false
        /// give {true, false}, which becomes null (mixed), and true, true gives {true}, which
        /// becomes true.
        /// </summary>
        private void CollectIsSelectedTempFromItems() {
            List<bool?> itemsValues = Items
                                      .Where(x => x.IsEnabled)
                                      .Select(s => s.IsSelectedTemporary)
                                      .Distinct()
                                      .ToList();
            _isSelectedTemporary = GetBoolValueFromItems(itemsValues);

            CheckIsMaterialFieldVisible();
            OnPropertyChanged(nameof(IsSelectedTemporary));
            IsSelectedTempChanged?.Invoke();
            
        }
        protected void CollectElementIdsFromItems() {
            ElementIds            = CollectElementIds();
        }

        /// <summary>
        /// Stores the aggregate in the field directly to avoid pushing it down, then notifies the
        /// parent.
        /// </summary>
        protected void CollectMaterialFromItems() {
            _material             = GetMaterialValueFromItems();
            OnPropertyChanged(nameof(Material));
            MaterialChangedEvent?.Invoke();
        }

        /// <summary>
        /// A node without children keeps its own SelectedMaterial, because there is nothing to
        /// aggregate from.
        /// </summary>
        protected  void CollectSelectedMaterialFromItems() {
            if (!Items.Any()) {
                return;
            }
            
            _selectedMaterial = GetSelectedMaterialValueFromItems();
            SetSelectedMaterialNameViaCode();
            OnPropertyChanged(nameof(SelectedMaterial));
            SelectedMaterialChangedEvent?.Invoke();
        }

        /// <summary>
        /// Collects the distinct SelectedMaterial Ids of enabled, temp-selected,
        /// material-applicable children. One Id maps to its entry in TempMaterialList, or null if
        /// absent. Zero or several Ids give the ByType entry. Children on A and A give A, and
        /// children on A and B give ByType.
        /// </summary>
        private ElementWithNameAndId GetSelectedMaterialValueFromItems() {
            if (TempMaterialList == null) {
                return null;
            }
            List<ElementId> itemsValue = Items
                                         .Where(x => x.IsEnabled)
                                         .Where(x => x.IsAnyPartTempSelected())
                                         .Where(x => x.IsMaterialApplicable)
                                         .Select(s => s!.SelectedMaterial.Id)
                                         .Distinct()
                                         .ToList();
            if (itemsValue.Count != 1) {
                return TempMaterialList.FirstOrDefault(x => x.Type.Equals(ElementWithNameAndIdType.ByType));
            }

            return TempMaterialList.FirstOrDefault(x => x.Id.Equals(itemsValue[0]));
        }

        /// <summary>
        /// A concrete aggregate category removes the by-type placeholder from CategoryList before
        /// the parent is notified.
        /// </summary>
        protected void CollectCategoryFromItems() {
            _category             = GetCategoryValueFromItems();
            OnPropertyChanged(nameof(Category));
            if (Category?.IsByTypeElement()==false) {
                DeleteByTypeElementFromCategoryList();
            }
            CategoryChangedEvent?.Invoke();

        }

        /// <summary>
        /// The final-layer twin of GetSelectedMaterialValueFromItems. It reads Material and the
        /// final selection, and returns the ByType entry when the values differ or no child
        /// qualifies.
        /// </summary>
        private ElementWithNameAndId GetMaterialValueFromItems() {
            if (MaterialList == null) {
                return null;
            }
            List<ElementId> itemsValue = Items
                                         .Where(x => x.IsEnabled)
                                         .Where(x => x.IsMaterialApplicable)
                                         .Where(x => x.IsAnyPartSelected())
                                         .Select(s => s!.Material.Id)
                                         .Distinct()
                                         .ToList();
            if (itemsValue.Count != 1) {
                return MaterialList.FirstOrDefault(x => x.Type.Equals(ElementWithNameAndIdType.ByType));
            }

            return MaterialList.FirstOrDefault(x => x.Id.Equals(itemsValue[0]));
        }

        /// <summary>
        /// One distinct Id equal to ByTypeElementId gives the by-type entry, which is inserted at
        /// index 0 if the list lacks it. One other Id gives its entry, or the list's first entry
        /// when absent. Zero or several Ids also give the by-type entry, inserted if missing.
        /// </summary>
        private ElementWithNameAndId GetSelectedCategoryValueFromItems() {
            if (TempCategoryList == null) {
                return null;
            }
            List<ElementId> itemsValue = Items
                                         .Where(x => x.IsEnabled)
                                         .Where(x => x.IsAnyPartTempSelected()&&x.IsCategoryApplicable)
                                         .Select(s => s!.SelectedCategory.Id)
                                         .Distinct()
                                         .ToList();
            if (itemsValue.Count == 1) {
                if (itemsValue[0].Equals(ElementWithNameAndId.ByTypeElementId)) {
                    ElementWithNameAndId byTypeElement = TempCategoryList.FirstOrDefault(x => x.IsByTypeElement());
                    if (byTypeElement!=null) {
                        return byTypeElement;
                    }
                    byTypeElement = ElementWithNameAndId.GetByTypeElement();
                    TempCategoryList.Insert(0, byTypeElement);
                    return byTypeElement;
                }
                return TempCategoryList.FirstOrDefault(x => x.Id.Equals(itemsValue[0])) ??
                       TempCategoryList.FirstOrDefault();
            }

            ElementWithNameAndId elementWithName = TempCategoryList.FirstOrDefault(x => x.IsByTypeElement());
            if (elementWithName != null) {
                return elementWithName;
            }

            elementWithName = ElementWithNameAndId.GetByTypeElement();
            TempCategoryList.Insert(0, elementWithName);
            return elementWithName;
            
        }

        /// <summary>
        /// Same rules as GetSelectedCategoryValueFromItems, applied to CategoryList and the
        /// children's final Category and selection.
        /// </summary>
        private ElementWithNameAndId GetCategoryValueFromItems() {
            if (CategoryList == null) {
                return null;
            }
            List<ElementId> itemsValue = Items
                                         .Where(x => x.IsEnabled)
                                         .Where(x => x.IsAnyPartSelected()&&x.IsCategoryApplicable)
                                         .Select(s => s!.Category.Id)
                                         .Distinct()
                                         .ToList();
            if (itemsValue.Count == 1) {
                if (itemsValue[0].Equals(ElementWithNameAndId.ByTypeElementId)) {
                    ElementWithNameAndId byTypeElement = CategoryList.FirstOrDefault(x => x.IsByTypeElement());
                    if (byTypeElement!=null) {
                        return byTypeElement;
                    }
                    byTypeElement = ElementWithNameAndId.GetByTypeElement();
                    CategoryList.Insert(0, byTypeElement);
                    return byTypeElement;
                }
                return CategoryList.FirstOrDefault(x => x.Id.Equals(itemsValue[0])) ??
                       CategoryList.FirstOrDefault();
            }

            ElementWithNameAndId elementWithName = CategoryList.FirstOrDefault(x => x.IsByTypeElement());
            if (elementWithName != null) {
                return elementWithName;
            }

            elementWithName = ElementWithNameAndId.GetByTypeElement();
            CategoryList.Insert(0, elementWithName);
            return elementWithName;
            
        }

        /// <summary>
        /// The aggregate goes straight into the field, so it is not pushed back down. Visibility is
        /// refreshed and the parent is notified.
        /// </summary>
        protected void CollectIsSelectedFromItems() {
            List<bool?> itemsValues = Items
                                      .Where(x => x.IsEnabled)
                                      .Select(s => s.IsSelected)
                                      .Distinct()
                                        .ToList();
            _isSelected      = GetBoolValueFromItems(itemsValues);
            OnPropertyChanged(nameof(IsSelected));

            IsVisibleInListBox = GetItemVisibility(this);
            IsSelectedChangedEvent?.Invoke();
        }

        /// <summary>
        /// Expects already-distinct values. A disabled node or no enabled children give false, one
        /// value is returned as is, and two or more give null.
        /// </summary>
        private bool? GetBoolValueFromItems(List<bool?> itemsValue) {
            if (!IsEnabled) {
                return false;
            }

            if (!itemsValue.Any()) {
                return false;
            }

            if (itemsValue.Count == 1) {
                return itemsValue.FirstOrDefault();
            }

            return null;
        }

        /// <summary>
        /// Changing IsEnabled does not re-run any aggregation. Dependent values update on the next
        /// collect or temp-item pass.
        /// </summary>
        public bool IsEnabled {
            get => _isEnabled;
            set {
                _isEnabled = value;
                OnPropertyChanged(nameof(IsEnabled));
            }
        }

        /// <summary>
        /// Cascades to every child, enabled or not, through their setters, so the whole subtree
        /// gets the path. Items must be non-null.
        /// </summary>
        public string FilePath {
            get => _filePath;
            set {
                _filePath = value;
                SetFilePathToItems();
                OnPropertyChanged(nameof(FilePath));
            }
        }

        private void SetFilePathToItems() {
            foreach (ViewItem viewItem in Items) {
                viewItem.FilePath = FilePath;
            }
        }

        /// <summary>
        /// Silent setter used during push-down. It raises only PropertyChanged, not
        /// IsSelectedChangedEvent.
        /// </summary>
        protected void SetIsSelectedViaCode(bool? value) {
            _isSelected = value;
            OnPropertyChanged(nameof(IsSelected));
        }

        /// <summary>
        /// Silent edit-layer setter. It still refreshes the material field's visibility, which
        /// depends on the temp selection.
        /// </summary>
        protected void SetIsSelectedTempViaCode(bool? value) {
            _isSelectedTemporary = value;
            CheckIsMaterialFieldVisible();
            OnPropertyChanged(nameof(IsSelectedTemporary));
        }

        public void SetLoadDate(string date) {
            LoadDate = date;
        }

        /// <summary>
        /// Status and Name are derived from the new ids before the parent is told, so the parent
        /// sees the updated values when it re-collects.
        /// </summary>
        public IList<ElementId> ElementIds {
            get => _elementIds;
            set {
                _elementIds            = value;
                Status                 = GetStatusFromIds();
                Name                   = GetNameFromElements();
                ElementIdsChanged?.Invoke();
                OnPropertyChanged(nameof(ElementIds));
            }
        }

        /// <summary>
        /// ElementIds must be non-null. An empty list gives UnLoaded, all invalid ids give Deleted,
        /// and all valid ids give Complete. A mix such as one valid and one InvalidElementId gives
        /// Incomplete.
        /// </summary>
        private Status GetStatusFromIds() {
            if (!ElementIds.Any()) {
                return Status.UnLoaded;
            }

            if (ElementIds.All(x => x.Equals(ElementId.InvalidElementId))) {
                return Status.Deleted;
            }

            if (ElementIds.All(x => !x.Equals(ElementId.InvalidElementId))) {
                return Status.Complete;
            }

            return Status.Incomplete;
        }

        /// <summary>
        /// Flattens the children's ids. Null children, null id lists and a null Items all count as
        /// no ids, which yields UnLoaded.
        /// </summary>
        private IList<ElementId> CollectElementIds() {
            return Items?.SelectMany(s => s?.ElementIds ?? new List<ElementId>()).ToList() ??
                   new List<ElementId>();
        }

        /// <summary>
        /// A new command instance is created on every read of the property.
        /// </summary>
        public RelayCommand ChangeVisibilityCommand => new(ChangeVisibility);

        private void ChangeVisibility(object obj) {
            IsFolded = !IsFolded;
        }


        /// <summary>
        /// Refreshes the children's visibility from the new fold state, then folds or unfolds each
        /// child. Each child repeats this for its own children.
        /// </summary>
        public bool IsFolded {
            get => _isFolded;
            set {
                _isFolded = value;
                ChangeItemsVisibility();
                OnPropertyChanged(nameof(IsFolded));
                foreach (ViewItem viewItem in Items) {
                    viewItem.IsFolded = value;
                }
            }
        }

        public void ChangeItemsVisibility() {
            foreach (ViewItem viewItem in Items) {
                viewItem.IsVisibleInListBox = GetItemVisibility(viewItem);
            }
        }

        /// <summary>
        /// A LinkFile row is always shown. Otherwise a folded node hides the row, and an unfolded
        /// one shows it when its selection is true or mixed and hides it when false.
        /// </summary>
        protected bool GetItemVisibility(ViewItem item) {
            if (item is LinkFile) {
                return true;
            }

            if (IsFolded) {
                return false;
            }

            if (item.IsSelected.HasValue) {
                return (bool) item.IsSelected;
            }

            return true;
        }

        public bool IsButtonVisible {
            get => _isButtonVisible;
            set {
                _isButtonVisible = value;
                OnPropertyChanged(nameof(IsButtonVisible));
            }
        }

        public string StatusText {
            get => _statusText;
            set {
                _statusText = value;
                OnPropertyChanged(nameof(StatusText));
            }
        }

        public SolidColorBrush TextColor {
            get => _textColor;
            set {
                _textColor = value;
                OnPropertyChanged(nameof(TextColor));
            }
        }

        public bool IsVisibleInListBox {
            get => _isVisibleInListBox;
            set {
                _isVisibleInListBox = value;
                OnPropertyChanged(nameof(IsVisibleInListBox));
            }
        }

        public bool IsLinkFileItem { get; protected set; }
        /// <summary>
        /// The base implementation does nothing.
        /// </summary>
        public virtual void Delete(Document doc) { }

        /// <summary>
        /// Reads the instance-comments parameter of each valid element in the main document. A
        /// missing parameter counts as an empty string. The distinct values decide the result: none
        /// gives empty and NotSet, one gives that text (NotSet if blank, otherwise Single), and
        /// several give the bracketed "varies" text. For example, "A" plus an element with no
        /// comment makes two values, so the result is Varies.
        /// </summary>
        public string GetNameFromElements() {
            List<string> namesSet = ElementIds?
                                    .Where(x => !x.Equals(ElementId.InvalidElementId))
                                    .Select(x => IoCContainer.ResolveMain<IMainRevitEntities>().Document.GetElement(x))
                                    .Where(x => x?.IsValidObject ?? false)
                                    .Select(s => s.get_Parameter(BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS)?.AsString()??string.Empty)
                                    .Distinct().ToList() ?? 
                                  new List<string>();
            
            switch (namesSet.Count) {
                case 0:
                    CommentStatus =CommentStatus.NotSet;
                    return string.Empty;
                case 1:
                    string result=namesSet.FirstOrDefault();
                    CommentStatus = string.IsNullOrWhiteSpace(result) ? CommentStatus.NotSet : CommentStatus.Single;
                    return result;
                default:
                    CommentStatus = CommentStatus.Varies;
                    return GetNameForVariedNames();
            }
        }

        /// <summary>
        /// The base implementation reports NotSucceed.
        /// </summary>
        public virtual ViewResult Explode(Document doc) {
            return ViewResult.NotSucceed;
        }

        /// <summary>
        /// The base implementation returns null.
        /// </summary>
        public virtual ViewItem Copy() {
            return null;
        }

        public string TypeToShow {
            get => _typeToShow;
            set {
                _typeToShow = value;
                OnPropertyChanged(nameof(TypeToShow));
            }
        }

        public bool IsAlertImageVisible {
            get => _isAlertImageVisible;
            set {
                _isAlertImageVisible = value;
                OnPropertyChanged(nameof(IsAlertImageVisible));
            }
        }

        /// <summary>
        /// Same Id guard and push-down as SelectedMaterial, applied to the final layer.
        /// </summary>
        public ElementWithNameAndId Material {
            get => _material;
            set {
                if (Material?.Id.Equals(value?.Id) ==true) {
                    return;
                }
                _material = value;
                SetMaterialToItems();
                MaterialChangedEvent?.Invoke();
                OnPropertyChanged(nameof(Material));
            }
        }

        /// <summary>
        /// Targets enabled children that are fully or partly selected in the final layer, recursing
        /// silently through their subtrees.
        /// </summary>
        private void SetMaterialToItems() {
            foreach (ViewItem viewItem in Items
                                       .Where(x => x.IsEnabled)
                                       .Where(x => x.IsAnyPartSelected())) {
                viewItem.SetMaterialViaCode(Material);
                viewItem.SetMaterialToItems();
            }
        }

        private void SetMaterialViaCode(ElementWithNameAndId material) {
            _material = material;
            OnPropertyChanged(nameof(Material));
        }

        public ElementWithNameAndId Category {
            get => _category;
            set {
                if (Category?.Id.Equals(value?.Id) == true) {
                    return;
                }

                _category = value;
                SetCategoryToItems();
                CategoryChangedEvent?.Invoke();
                if (Category?.IsByTypeElement() == false) {
                    DeleteByTypeElementFromCategoryList();
                }

                OnPropertyChanged(nameof(Category));
            }
        }

        /// <summary>
        /// Only enabled, category-applicable children receive the value. Each one trims its own
        /// by-type placeholder through SetCategoryViaCode.
        /// </summary>
        private void SetCategoryToItems() {
            foreach (ViewItem viewItem in Items
                                              .Where(x => x.IsEnabled)
                                              .Where(x => x.IsCategoryApplicable)
                                              .ToList()) {
                viewItem.SetCategoryViaCode(Category);
                viewItem.SetCategoryToItems();
            }
        }

        private void SetCategoryViaCode(ElementWithNameAndId category) {
            _category = category;
            if (Category?.IsByTypeElement() == false) {
                DeleteByTypeElementFromCategoryList();
            }

            OnPropertyChanged(nameof(Category));
        }

        /// <summary>
        /// Seeds the edit layer from the final values through fields, so nothing is pushed down or
        /// raised. The lists are copied into new collections, so adding or removing entries in the
        /// temp lists leaves the final lists alone. The selected stations are set before
        /// CollectStationIntervalTypes because the Intervals item's name is built from them.
        /// Children are then seeded recursively, and the material field visibility is computed
        /// last.
        /// </summary>
        public void SetTemporaryItems() {
            _selectedMaterial         = Material;
            _selectedCategory         = Category;
            _isSelectedTemporary      = IsSelected;
            _tempMaterialList         = new ObservableCollection<ElementWithNameAndId>(MaterialList);
            _tempCategoryList         = new ObservableCollection<ElementWithNameAndId>(CategoryList);
            IsRestartButtonEnabled    = TempMaterialList.Any(x => x.Type.Equals(ElementWithNameAndIdType.Regular));
            SetSelectedMaterialNameViaCode();
            
            _selectedEndSta         = EndStationSta;
            _selectedStartSta    = StartStationSta;
            StationIntervalTypeItems = CollectStationIntervalTypes();
            SelectedStationIntervalTypeItem = GetSelectedStationIntervalType();
            CheckIsStationIntervalVisible();
            SetIsProfileComboboxVisible();
            foreach (ViewItem viewItem in Items ?? new List<ViewItem>()) {
                viewItem.SetTemporaryItems();
            }

            CheckIsMaterialFieldVisible();
        }

        /// <summary>
        /// Plain property. Callers recompute it with the Collect methods when selections change.
        /// </summary>
        public bool IsCategoryApplicable {
            get => _isCategoryApplicable;
            set {
                _isCategoryApplicable = value;
                OnPropertyChanged(nameof(IsCategoryApplicable));
            }
        }

        public bool IsMaterialApplicable {
            get => _isMaterialApplicable;
            set {
                _isMaterialApplicable = value;
                CheckIsMaterialFieldVisible();
                OnPropertyChanged(nameof(IsMaterialApplicable));
            }
        }

        public Visibility IsMaterialFieldVisible {
            get => _isMaterialFieldVisible;
            set {
                _isMaterialFieldVisible = value;
                OnPropertyChanged(nameof(IsMaterialFieldVisible));
            }
        }

        /// <summary>
        /// A mixed edit selection (null) is treated as selected, so the field shows for partly
        /// selected groups.
        /// </summary>
        private void CheckIsMaterialFieldVisible() {
            IsMaterialFieldVisible =
                IsMaterialApplicable && IsEnabled && (IsSelectedTemporary ?? true) 
                    ? Visibility.Visible
                    : Visibility.Collapsed;
        }

        protected bool CollectIsCategoryApplicableFromItems() {
            return Items
                   .Where(x => x.IsEnabled)
                   .Where(x => x.IsAnyPartSelected())
                   .Any(x => x.IsCategoryApplicable);
        }

        protected bool CollectIsCategoryApplicableFromTempItems() {
            return Items
                   .Where(x => x.IsEnabled)
                   .Where(x => x.IsAnyPartTempSelected())
                   .Any(x => x.IsCategoryApplicable);
        }

        public  virtual void Unload(Document doc) { }

        public bool IsNotLoadedStatusVisible  {
            get => _isNotLoadedStatusVisible;
            set {
                _isNotLoadedStatusVisible = value;
                OnPropertyChanged(nameof(IsNotLoadedStatusVisible));
            }
        }

        /// <summary>
        /// Returns the first ByCategory entry of MaterialList, or null if there is none.
        /// </summary>
        protected ElementWithNameAndId GetDefaultMaterial ()
        {
            return MaterialList.FirstOrDefault(x => x.Type.Equals(ElementWithNameAndIdType.ByCategory));
        }

        /// <summary>
        /// After pushing down and notifying the parent, an enabled node re-aggregates its edit
        /// material and refreshes the station and profile visibility. A disabled node skips these
        /// three steps.
        /// </summary>
        public bool? IsSelectedTemporary {
            get => _isSelectedTemporary;
            set {
                _isSelectedTemporary = value;
                SetIsSelectedTempValueToItems();
                OnPropertyChanged(nameof(IsSelectedTemporary));
                IsSelectedTempChanged?.Invoke();
                 CheckIsMaterialFieldVisible();
                 if (IsEnabled) {
                     CollectSelectedMaterialFromItems();
                 }

                 if (IsEnabled) {
                     CheckIsStationIntervalVisible();
                 }
                 if (IsEnabled) {
                     SetIsProfileComboboxVisible();
                 }
                 

            }
        }

        /// <summary>
        /// Station intervals apply only to Roadway nodes whose edit selection is true or mixed.
        /// </summary>
        private void CheckIsStationIntervalVisible() {
            IsStationIntervalsVisible = CivilElementType.Equals(CivilElementType.Roadway) && IsAnyPartTempSelected();
        }
        
        /// <summary>
        /// Commits through the public setters, so values are pushed down and events raised.
        /// SelectedStationIntervalTypeItem must be non-null: Intervals commits the selected range,
        /// any other type commits the absolute range. Children then commit their own edit values,
        /// which can overwrite what the push-down just wrote.
        /// </summary>
        public void SetTemporaryToFinal() {
            Material  = SelectedMaterial;
            Category  = SelectedCategory;
            IsSelected=IsSelectedTemporary;
            _startStationSta = SelectedStationIntervalTypeItem.Type.Equals(StationIntervalType.Intervals) ? _selectedStartSta : _absoluteStartSta;
            _endStationSta    = SelectedStationIntervalTypeItem.Type.Equals(StationIntervalType.Intervals) ? _selectedEndSta : _absoluteEndSta;
            ProfileName = SelectedProfileName;
            foreach (ViewItem viewItem in Items ?? new List<ViewItem>()) {
                viewItem.SetTemporaryToFinal();
            }
        }
        
        /// <summary>
        /// Set by GetNameFromElements. No change notification is raised.
        /// </summary>
        public CommentStatus CommentStatus {
            get => _commentStatus;
            set {
                _commentStatus = value;
            }
        }

        /// <summary>
        /// Typed text is matched by exact name against temp entries other than ByType. A name with
        /// no match only updates the text and leaves SelectedMaterial unchanged.
        /// </summary>
        public string SelectedMaterialName {
            get => _selectedMaterialName;
            set {
                _selectedMaterialName = value;
                TryToSetSelectedMaterial();
                OnPropertyChanged(nameof(SelectedMaterialName));
            }
        }
        private void TryToSetSelectedMaterial() {
            var elementWithNameAndId = TempMaterialList
                                      .Where(x => !x.Type.Equals(ElementWithNameAndIdType.ByType))
                                      .FirstOrDefault(x => x.Name.Equals(SelectedMaterialName));
            if (elementWithNameAndId == null) {
                return;
            }

            SelectedMaterial = elementWithNameAndId;
        }

        /// <summary>
        /// Syncs the material lists with the document's current materials. Selections that point at
        /// a removed material first fall back to the ByCategory entry. Then stale Regular entries
        /// are removed, new materials are appended, and names are refreshed. The same steps are
        /// applied to every enabled child.
        /// </summary>
        public void ResetMaterialItems(IList<Element> currentMaterials) {
            List<ElementId> currentMaterialIds = currentMaterials.Select(s => s.Id).ToList();
            CheckSelectedMaterial(currentMaterialIds);
            CheckMaterial(currentMaterialIds);
            DeleteDeletedMaterialsInTemp(currentMaterialIds);
            DeleteDeletedMaterials(currentMaterialIds);
            AddNewMaterialsToTemp(currentMaterials);
            AddNewMaterialsTo(currentMaterials);
            CheckNames();
            SetSelectedMaterialNameViaCode();
            IsRestartButtonEnabled = TempMaterialList.Any(x => x.Type.Equals(ElementWithNameAndIdType.Regular));
            foreach (ViewItem viewItem in Items.Where(x => x.IsEnabled).ToList()) {
                viewItem.ResetMaterialItems(currentMaterials);
            }
        }

        private void CheckNames() {
            foreach (ElementWithNameAndId elementWith in TempMaterialList) {
                elementWith.ResetName();
            }
            foreach (ElementWithNameAndId elementWithNameAndId in MaterialList) {
                elementWithNameAndId.ResetName();
            }
        }

        /// <summary>
        /// Appends one entry per material whose Id is not already in TempMaterialList. Existing
        /// entries are left in place.
        /// </summary>
        private void AddNewMaterialsToTemp(IList<Element> newMaterials) {
            List<ElementId> tempMatListIds = TempMaterialList.Select(s => s.Id).ToList();
            foreach (Element element in newMaterials.Where(x => !tempMatListIds.Contains(x.Id)).ToList()) {
                TempMaterialList.Add(new ElementWithNameAndId(element));
            }
        }
        private void AddNewMaterialsTo(IList<Element> newMaterials) {
            List<ElementId> matListIds = MaterialList.Select(s => s.Id).ToList();
            foreach (Element element in newMaterials.Where(x => !matListIds.Contains(x.Id)).ToList()) {
                MaterialList.Add(new ElementWithNameAndId(element));
            }
        }
        /// <summary>
        /// Only Regular entries can be removed, so the ByType and ByCategory entries always survive
        /// a reset.
        /// </summary>
        private void DeleteDeletedMaterialsInTemp(List<ElementId> matIds) {
            foreach (ElementWithNameAndId elementWithName in TempMaterialList.Where(x=>x.Type.Equals(ElementWithNameAndIdType.Regular))
                                             .Where(x => !matIds.Contains(x.Id))
                                             .ToList()) { 
                TempMaterialList.Remove(elementWithName);
            }
        }
        private void DeleteDeletedMaterials(List<ElementId> matIds) {
            foreach (ElementWithNameAndId elementWithName in MaterialList.Where(x=>x.Type.Equals(ElementWithNameAndIdType.Regular))
                                             .Where(x => !matIds.Contains(x.Id))
                                             .ToList()) {
                MaterialList.Remove(elementWithName);
            }
        }

        /// <summary>
        /// Runs only when the node accepts a material. By-type and by-category choices and
        /// materials still present are kept. Anything else is replaced with the ByCategory entry
        /// through the setter, which also pushes it down.
        /// </summary>
        private void CheckSelectedMaterial(List<ElementId> currentMaterialIds) {
            if (!IsMaterialApplicable) {
                return;
            }
            if (SelectedMaterial.IsByTypeElement()||SelectedMaterial.IsByCategoryElement()) {
                return;
            }
            if (currentMaterialIds.Any(x => x.Equals(SelectedMaterial.Id))) {
                return;
            }
            
            SelectedMaterial= TempMaterialList.FirstOrDefault(x => x.Type.Equals(ElementWithNameAndIdType.ByCategory));
        }
        /// <summary>
        /// Unlike CheckSelectedMaterial, this has no applicability check, so every node's final
        /// material is validated.
        /// </summary>
        private void CheckMaterial(List<ElementId> currentMaterialIds) {
            if (Material.IsByTypeElement()||Material.IsByCategoryElement()) {
                return;
            }
            if (currentMaterialIds.Any(x => x.Equals(Material.Id))) {
                return;
            }
            Material = MaterialList.FirstOrDefault(x => x.Type.Equals(ElementWithNameAndIdType.ByCategory));
        }

        /// <summary>
        /// The setter already pushes the value silently to enabled descendants. The loop then sets
        /// each enabled child again through its own setter, so each level also raises its events
        /// and refreshes its derived values.
        /// </summary>
        public void SetIsSelectedTempToSelfAndItems(bool value) {
            IsSelectedTemporary = value;
            foreach (ViewItem viewItem in Items.Where(x => x.IsEnabled).ToList()) {
                viewItem.SetIsSelectedTempToSelfAndItems(value);
            }
        }

        public bool IsRestartButtonEnabled {
            get => _isRestartButtonEnabled;
            set {
                _isRestartButtonEnabled = value;
                OnPropertyChanged(nameof(IsRestartButtonEnabled));
            }
        }

        /// <summary>
        /// The station getters are read-only. Derived types fill the protected fields, and this
        /// class changes only the selected and committed pairs.
        /// </summary>
        public double StartStationSta {
            get => _startStationSta;
        }

        public double EndStationSta {
            get => _endStationSta;
        }

        public double AbsoluteStartSta {
            get => _absoluteStartSta;
        }

        public double AbsoluteEndSta {
            get => _absoluteEndSta;
        }

        public double SelectedStartSta {
            get => _selectedStartSta;
        }

        public double SelectedEndSta {
            get => _selectedEndSta;
        }
        
        public IList<double> AllStas {
            get => _allStas;
        }

        public IList<StationIntervalTypeItem> StationIntervalTypeItems {
            get { return _stationIntervalTypeItems; }
            set {
                _stationIntervalTypeItems = value;
                OnPropertyChanged(nameof(StationIntervalTypeItems));
            }
        }

        /// <summary>
        /// The set-interval button is enabled only while the Intervals option is chosen. A null
        /// selection disables it.
        /// </summary>
        public StationIntervalTypeItem SelectedStationIntervalTypeItem {
            get { return _selectedStationIntervalTypeItem; }
            set {
                _selectedStationIntervalTypeItem = value;

                IsSetIntervalButtonEnabled = SelectedStationIntervalTypeItem?.Type.Equals(StationIntervalType.Intervals) == true;
                OnPropertyChanged(nameof(SelectedStationIntervalTypeItem));
            }
        }

        public bool IsSetIntervalButtonEnabled {
            get => _isSetIntervalButtonEnabled;
            set {
                _isSetIntervalButtonEnabled = value;
                OnPropertyChanged(nameof(IsSetIntervalButtonEnabled));
            }
        }

        /// <summary>
        /// Creates one item per StationIntervalType value. The Intervals item gets a name postfix
        /// built from the current selected start and end.
        /// </summary>
        private IList<StationIntervalTypeItem> CollectStationIntervalTypes() {
            List<StationIntervalTypeItem> stationIntervalTypeItems = Enum.GetValues(typeof(StationIntervalType))
                                       .Cast<StationIntervalType>()
                                       .Select(s => new StationIntervalTypeItem(s))
                                       .ToList();
            StationIntervalTypeItem intervalTypesItem = stationIntervalTypeItems.FirstOrDefault(x =>x.Type.Equals(StationIntervalType.Intervals));
            if (intervalTypesItem==null) {
                return stationIntervalTypeItems;
            }
            intervalTypesItem.AddPostFixToName(_selectedStartSta, _selectedEndSta);
            return stationIntervalTypeItems;
        }

        /// <summary>
        /// Stores the new range, then rebuilds the items so the Intervals name shows the new range,
        /// and re-picks the type from it.
        /// </summary>
        public void ResetStaInterval(double start, double end) {
            _selectedStartSta = start;
            _selectedEndSta = end;
            StationIntervalTypeItems = CollectStationIntervalTypes();
            SelectedStationIntervalTypeItem = GetSelectedStationIntervalType();
        }

        /// <summary>
        /// Picks Intervals when either end differs from the absolute range by more than TOLERANCE,
        /// otherwise Whole. With an absolute range of 0 to 500, a selection of 0 to 499.99
        /// (difference 0.01) gives Intervals, while 0 to 500.000001 gives Whole.
        /// </summary>
        private StationIntervalTypeItem GetSelectedStationIntervalType() {
            if (Math.Abs(_selectedEndSta - _absoluteEndSta)>TOLERANCE) {
                return StationIntervalTypeItems.FirstOrDefault(x => x.Type.Equals(StationIntervalType.Intervals));
            }

            if (Math.Abs(_selectedStartSta - _absoluteStartSta)>TOLERANCE) {
                return StationIntervalTypeItems.FirstOrDefault(x => x.Type.Equals(StationIntervalType.Intervals));
            }
            return StationIntervalTypeItems.FirstOrDefault(x => x.Type.Equals(StationIntervalType.Whole));
        }

        public bool IsStationIntervalsVisible {
            get => _isStationIntervalsVisible;
            set {
                _isStationIntervalsVisible = value;
                OnPropertyChanged(nameof(IsStationIntervalsVisible));
            }
        }

        public ListCollectionView ProfileNames {
            get => _profileNames;
            set {
                _profileNames = value;
                OnPropertyChanged(nameof(ProfileNames));
            }
        }

        /// <summary>
        /// Edit-layer profile choice. SetTemporaryToFinal copies it into ProfileName.
        /// </summary>
        public ProfileWithType SelectedProfileName {
            get => _selectedProfileName;
            set {
                _selectedProfileName = value;
                OnPropertyChanged(nameof(SelectedProfileName));
            }
        }

        public ProfileWithType ProfileName {
            get => _profileName;
            set {
                _profileName = value;
                OnPropertyChanged(nameof(ProfileName));
            }
        }
    }
}
