/*
 * Models one node of a tree of selectable items bound to a WPF view, where a node with children
 * derives its selection, material, category, element ids, status and display name from its child
 * Items. A value set on a parent is pushed down to enabled children through the ...ViaCode
 * setters, which write the backing field and raise PropertyChanged without firing the private
 * events. Each child's private events, wired in SetHandlersToItems when Items is assigned, make
 * the parent recollect its value and fire its own events, so a change climbs the tree. Two
 * parallel sets of state exist: committed values (IsSelected, Material, Category, start and end
 * stations, ProfileName) and temporary editing values (IsSelectedTemporary, SelectedMaterial,
 * SelectedCategory, selected stations, SelectedProfileName). SetTemporaryItems copies committed
 * into temporary for the whole subtree, and SetTemporaryToFinal writes temporary back into
 * committed.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media;
using Autodesk.Revit.DB;
using InsertCivilData.Annotations;
using InsertCivilData.Common;
using InsertCivilData.Entities.ComboBoxItemsCollectorNS;
using InsertCivilData.Entities.MainRevitEntitiesNS;
using InsertCivilData.Entities.MultilangManagerNS;
using InsertCivilData.Entities.NotificationServiceNS;
using InsertCivilData.Entities.Views.AddNewLinkFileViewNS.MVVM.ViewModel.Misc;
using InsertCivilData.Entities.Views.Misc.Components;
using InsertCivilData.Entities.Views.Misc.DTO;
using InsertCivilData.IoC;
using InsertCivilData.Utils.HelpersNS;
using InsertCivilData.Utils.Loggs;

namespace InsertCivilData.Entities.MainViewItemNS
{
    /// <summary>
    /// The same class serves as a group node that aggregates its children and as a node that keeps
    /// its own values. Delete, Explode, Copy and Unload are virtual and do nothing here: Explode
    /// returns NotSucceed and Copy returns null. The station fields are protected so derived types
    /// can fill them.
    /// </summary>
    internal class ViewItem : INotifyPropertyChanged
    {
        private Visibility _profileComboBoxVisibility;

        private string _type;

        /// <summary>
        /// Null means the enabled children disagree, as produced by GetBoolValueFromItems.
        /// </summary>
        private bool? _isSelected;

        private ObservableCollection<ElementWithNameAndId> _materialList;

        /// <summary>
        /// Separate collection built by SetTemporaryItems over the same entries as MaterialList.
        /// Adding or removing entries here leaves MaterialList unchanged.
        /// </summary>
        private ObservableCollection<ElementWithNameAndId> _tempMaterialList;

        private ElementWithNameAndId _selectedMaterial;

        private IList<ElementWithNameAndId> _categoryList;

        /// <summary>
        /// Editing counterpart of _categoryList, created as a new ObservableCollection in
        /// SetTemporaryItems.
        /// </summary>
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
        /// Editing counterpart of _isSelected. It is copied from IsSelected in SetTemporaryItems
        /// and written back in SetTemporaryToFinal.
        /// </summary>
        private bool? _isSelectedTemporary;

        private CommentStatus _commentStatus;

        private string _selectedMaterialName;

        private bool _isRestartButtonEnabled;

        /// <summary>
        /// Committed station range. SetTemporaryToFinal fills it from either the selected range or
        /// the absolute range.
        /// </summary>
        protected double _startStationSta;

        protected double _endStationSta;

        /// <summary>
        /// Full available range. SetTemporaryToFinal copies it into the committed range when the
        /// Whole interval type is chosen.
        /// </summary>
        protected double _absoluteStartSta;

        protected double _absoluteEndSta;

        /// <summary>
        /// Range being edited; ResetStaInterval and SetTemporaryItems write it.
        /// </summary>
        protected double _selectedStartSta;

        protected double _selectedEndSta;

        private IList<StationIntervalTypeItem> _stationIntervalTypeItems;

        /// <summary>
        /// Not assigned in this class; it is exposed through AllStas.
        /// </summary>
        protected IList<double> _allStas;

        private StationIntervalTypeItem _selectedStationIntervalTypeItem;

        private bool _isSetIntervalButtonEnabled;

        private bool _isStationIntervalsVisible;

        private System.Windows.Data.ListCollectionView _profileNames;

        private RoadwayStaCollectorNS.ProfileWithType _selectedProfileName;

        private RoadwayStaCollectorNS.ProfileWithType _profileName;

        /// <summary>
        /// Leaves Items null. A derived type using this constructor must assign Items before any
        /// member that enumerates Items without a null check, such as IsFolded,
        /// ChangeItemsVisibility or the Collect methods.
        /// </summary>
        protected ViewItem()
        {
        }

        /// <summary>
        /// Order matters. CivilElementType comes first so the Type setter builds TypeToShow with
        /// it, and Items is set early so the child handlers are wired. The lists are resolved next
        /// because the material and category lookups return null while their list is null.
        /// IsEnabled is computed before CollectIsSelectedFromItems because a disabled node always
        /// resolves to false there.
        /// </summary>
        public ViewItem(string type, IList<ViewItem> items, CivilElementType civilElementType)
        {
            CivilElementType = civilElementType;
            IsStationIntervalsVisible = false;
            Type = type;
            Items = items;
            // This initial value is overwritten when CollectElementIdsFromItems below assigns
            // ElementIds, whose setter recomputes Status from the ids.
            Status = Status.Deleted;

            // Each node asks the collector for its own material and category lists. The Collect
            // calls below look up entries in these lists by id.
            MaterialList = IoCContainer.ResolveMain<IComboBoxItemsCollector>().GetMaterialsList();
            CategoryList = IoCContainer.ResolveMain<IComboBoxItemsCollector>().GetCategoriesList();

            CollectMaterialFromItems();
            CollectCategoryFromItems();
            // With no children, or only disabled ones, the node itself is disabled. Every later
            // aggregate then treats it as unselected.
            IsEnabled = Items.Any(x => x.IsEnabled);
            CollectIsSelectedFromItems();
            CollectElementIdsFromItems();
            IsCategoryApplicable = CollectIsCategoryApplicableFromItems();
            IsMaterialApplicable = CollectIsMaterialApplicableFromTheItems();
            // IsSelectedTemporary is still null at this point, and null counts as shown. An
            // enabled Roadway node therefore starts with a visible profile combo box.
            SetIsProfileComboboxVisible();
        }

        /// <summary>
        /// Parameterless signal used by the private events below. Listeners recompute from the
        /// children instead of reading arguments.
        /// </summary>
        private delegate void PropertyChange();

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Private, but another ViewItem instance can subscribe to it. A parent does this for each
        /// child in SetHandlersToItems.
        /// </summary>
        private event PropertyChange IsSelectedChangedEvent;

        private event PropertyChange MaterialChangedEvent;

        private event PropertyChange CategoryChangedEvent;

        private event PropertyChange SelectedMaterialChangedEvent;

        private event PropertyChange IsSelectedTempChanged;

        private event PropertyChange SelectedCategoryChangedEvent;

        private event PropertyChange ElementIdsChanged;

        public CivilElementType CivilElementType { get; protected set; }

        /// <summary>
        /// Wraps the localized label in square brackets. It is shown when the children's comments
        /// differ.
        /// </summary>
        private string GetNameForVariedNames()
        {
            return "[" + IoCContainer.ResolveMain<IMultiLangManager>().GetValue(MultiLangKey.VariesName) + "]";
        }

        /// <summary>
        /// Bracketed localized label that the Name setter uses in place of a blank name.
        /// </summary>
        private string GetNameForEmptyValue()
        {
            return "[" + IoCContainer.ResolveMain<IMultiLangManager>().GetValue(MultiLangKey.NotSetname) + "]";
        }

        /// <summary>
        /// Visible only if the node is enabled, is a Roadway, and its temporary selection is true
        /// or null (mixed). A temporary selection of false collapses it. For example, enabled
        /// Roadway with a mixed selection gives Visible, while a non-Roadway node always gives
        /// Collapsed.
        /// </summary>
        protected void SetIsProfileComboboxVisible()
        {
            ProfileComboBoxVisibility = IsEnabled && CivilElementType.Equals(CivilElementType.Roadway) &&
                                        ((IsSelectedTemporary.HasValue && IsSelectedTemporary.Value) ||
                                         !IsSelectedTemporary.HasValue)
                ? Visibility.Visible
                : Visibility.Collapsed;
        }

        /// <summary>
        /// True if at least one enabled child whose committed selection is true or mixed has
        /// material applicable. With no such child it is false.
        /// </summary>
        private bool CollectIsMaterialApplicableFromTheItems()
        {
            return Items.Where(x => x.IsEnabled).Where(x => x.IsAnyPartSelected()).Any(x => x.IsMaterialApplicable);
        }


        public Visibility ProfileComboBoxVisibility
        {
            get => _profileComboBoxVisibility;
            set
            {
                _profileComboBoxVisibility = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Setting Type also rebuilds the TypeToShow label. The label reads CivilElementType, so
        /// that property must be set first.
        /// </summary>
        public string Type
        {
            get => _type;
            set
            {
                _type = value;
                TypeToShow = SetTypeToShow();
                OnPropertyChanged();
            }
        }

        private string SetTypeToShow()
        {
            return CivilElementType.GetString() + " " + Type;
        }

        /// <summary>
        /// The new value is pushed down to the children before the event fires. That way the
        /// parent's recollection reads the children's updated values. Visibility is then recomputed
        /// with this node's own fold and show-all state.
        /// </summary>
        public bool? IsSelected
        {
            get => _isSelected;
            set
            {
                _isSelected = value;
                SetIsSelectedValueToItems();
                IsSelectedChangedEvent?.Invoke();
                IsVisibleInListBox = GetItemVisibility(this);
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Recursive push-down over enabled children only. Disabled children keep their value.
        /// SetIsSelectedViaCode fires no events, so parents are not asked to recollect once per
        /// child. A null Items list is treated as empty.
        /// </summary>
        private void SetIsSelectedValueToItems()
        {
            foreach (var item in Items?.Where(x => x.IsEnabled) ?? new List<ViewItem>())
            {
                item.SetIsSelectedViaCode(IsSelected);
                item.SetIsSelectedValueToItems();
            }
        }

        /// <summary>
        /// Besides copying the temporary selection, this refreshes each child's station-interval
        /// and profile-combo visibility. SetIsSelectedTempViaCode does not trigger those side
        /// effects itself.
        /// </summary>
        private void SetIsSelectedTempValueToItems()
        {
            foreach (var item in Items?.Where(x => x.IsEnabled) ?? new List<ViewItem>())
            {
                item.SetIsSelectedTempViaCode(IsSelectedTemporary);
                item.CheckIsStationIntervalVisible();
                item.SetIsSelectedTempValueToItems();
                item.SetIsProfileComboboxVisible();
            }
        }

        /// <summary>
        /// A disabled node counts as not selected. An enabled node counts if IsSelected is true or
        /// null (partly selected children).
        /// </summary>
        public bool IsAnyPartSelected()
        {
            if (IsEnabled)
            {
                return IsSelected == null || IsSelected.HasValue && IsSelected.Value;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Same rule as IsAnyPartSelected, applied to the temporary selection.
        /// </summary>
        public bool IsAnyPartTempSelected()
        {
            if (IsEnabled)
            {
                return IsSelectedTemporary == null || IsSelectedTemporary.HasValue && IsSelectedTemporary.Value;
            }
            else
            {
                return false;
            }
        }

        public ObservableCollection<ElementWithNameAndId> MaterialList
        {
            get => _materialList;
            set
            {
                _materialList = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The restart button is enabled only while the list holds at least one Regular entry. The
        /// setter reads the new list, so assigning null would throw here.
        /// </summary>
        public ObservableCollection<ElementWithNameAndId> TempMaterialList
        {
            get => _tempMaterialList;
            set
            {
                _tempMaterialList = value;
                IsRestartButtonEnabled = TempMaterialList.Any(x =>
                    x.Type.Equals(ElementWithNameAndIdType.Regular));
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Skips the update when the ids match. If the current value is null, the guard yields
        /// false and the assignment always goes ahead. Otherwise the value is pushed to the
        /// children, the parent is signalled, and the displayed name is refreshed.
        /// </summary>
        public ElementWithNameAndId SelectedMaterial
        {
            get => _selectedMaterial;
            set
            {
                if (SelectedMaterial?.Id.Equals(value?.Id) ?? false)
                {
                    return;
                }

                _selectedMaterial = value;
                SetSelectedMaterialToItems();
                SelectedMaterialChangedEvent?.Invoke();
                SetSelectedMaterialNameViaCode();
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Writes the name field directly. Going through the SelectedMaterialName setter would run
        /// TryToSetSelectedMaterial and could assign SelectedMaterial again. A null material gives
        /// an empty name.
        /// </summary>
        private void SetSelectedMaterialNameViaCode()
        {
            var value = SelectedMaterial?.Name ?? string.Empty;
            _selectedMaterialName = value;
            OnPropertyChanged(nameof(SelectedMaterialName));
        }

        /// <summary>
        /// Removes the first by-type entry, or does nothing if there is none.
        /// GetCategoryValueFromItems inserts this entry at index 0 when the children disagree or
        /// share it. It is removed here once a concrete category is resolved.
        /// </summary>
        private void DeleteByTypeElementFromCategoryList()
        {
            var byTypeElement = CategoryList.FirstOrDefault(x => x.IsByTypeElement());
            if (byTypeElement == null)
            {
                return;
            }

            CategoryList.Remove(byTypeElement);
        }

        /// <summary>
        /// Same removal as DeleteByTypeElementFromCategoryList, but on the temporary list used
        /// while editing.
        /// </summary>
        private void DeleteByTypeElementFromTempCategoryList()
        {
            var byTypeElement = TempCategoryList.FirstOrDefault(x => x.IsByTypeElement());
            if (byTypeElement == null)
            {
                return;
            }

            TempCategoryList.Remove(byTypeElement);
        }

        /// <summary>
        /// Targets enabled children whose temporary selection is true or mixed. Each child
        /// refreshes its own name text and passes the value on to its own children, all without
        /// firing events.
        /// </summary>
        private void SetSelectedMaterialToItems()
        {
            foreach (var item in Items.Where(x => x.IsEnabled).Where(x => x.IsAnyPartTempSelected()))
            {
                item.SetSelectedMaterialViaCode(SelectedMaterial);
                item.SetSelectedMaterialNameViaCode();
                item.SetSelectedMaterialToItems();
            }
        }

        private void SetSelectedMaterialViaCode(ElementWithNameAndId selectedMaterial)
        {
            _selectedMaterial = selectedMaterial;
            OnPropertyChanged(nameof(SelectedMaterial));
        }

        public IList<ElementWithNameAndId> CategoryList
        {
            get => _categoryList;
            set
            {
                _categoryList = value;
                OnPropertyChanged();
            }
        }

        public IList<ElementWithNameAndId> TempCategoryList
        {
            get => _tempCategoryList;
            set
            {
                _tempCategoryList = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The by-type entry is removed from the temporary list only when the new value is non-null
        /// and is not by-type. For a null value the ?? true makes the condition false, so the entry
        /// stays.
        /// </summary>
        public ElementWithNameAndId SelectedCategory
        {
            get => _selectedCategory;
            set
            {
                if (SelectedCategory?.Id.Equals(value?.Id) ?? false)
                {
                    return;
                }

                _selectedCategory = value;
                SetSelectedCategoryToItems();
                SelectedCategoryChangedEvent?.Invoke();

                if (!(SelectedCategory?.IsByTypeElement() ?? true))
                {
                    DeleteByTypeElementFromTempCategoryList();
                }

                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Unlike materials, categories go to every enabled child with category applicable,
        /// whatever its selection. ToList takes a snapshot before the recursion starts.
        /// </summary>
        private void SetSelectedCategoryToItems()
        {
            foreach (var item in Items.Where(x => x.IsEnabled).Where(x => x.IsCategoryApplicable).ToList())
            {
                item.SetSelectedCategoryViaCode(SelectedCategory);
                item.SetSelectedCategoryToItems();
            }
        }

        private void SetSelectedCategoryViaCode(ElementWithNameAndId selectedCategory)
        {
            _selectedCategory = selectedCategory;
            if (!(SelectedCategory?.IsByTypeElement() ?? true))
            {
                DeleteByTypeElementFromTempCategoryList();
            }

            OnPropertyChanged(nameof(SelectedCategory));
        }

        public string LoadDate
        {
            get => _loadDate;
            set
            {
                _loadDate = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Display values are derived from the status. Incomplete shows the alert icon. UnLoaded
        /// hides the button, shows the not-loaded marker and folds the node, and folding cascades
        /// to all children through IsFolded.
        /// </summary>
        public Status Status
        {
            get => _status;
            set
            {
                _status = value;
                StatusText = value.GetString();
                TextColor = value.GetBrush();
                IsAlertImageVisible = Status.Equals(Status.Incomplete);
                IsButtonVisible = !Status.Equals(Status.UnLoaded);
                if (Status.Equals(Status.UnLoaded))
                {
                    IsFolded = true;
                }

                IsNotLoadedStatusVisible = Status.Equals(Status.UnLoaded);
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Turning show-all on or off re-evaluates only the direct children's IsVisibleInListBox.
        /// </summary>
        public bool ShowAll
        {
            get => _showAll;
            set
            {
                _showAll = value;
                ChangeItemsVisibility();
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// A null, empty or whitespace value is stored as the bracketed not-set label. After any
        /// assignment, Name is therefore not blank.
        /// </summary>
        public string Name
        {
            get => _name;
            set
            {
                var newValue = string.IsNullOrWhiteSpace(value) ? GetNameForEmptyValue() : value;
                _name = newValue;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Assigning a list wires the parent handlers onto every child in it. A null list throws in
        /// SetHandlersToItems.
        /// </summary>
        public IList<ViewItem> Items
        {
            get => _items;
            set
            {
                _items = value;
                SetHandlersToItems();
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Temporary-state changes on a child make this node recollect category applicability,
        /// selected material and category, temporary selection, and interval and profile
        /// visibility. Committed changes make it recollect the committed values.
        /// IsSelectedTempChanged is first assigned with =, which replaces any handlers already on
        /// that child's event. The other subscriptions use += and accumulate if the same child is
        /// wired again.
        /// </summary>
        private void SetHandlersToItems()
        {
            foreach (var item in Items)
            {
                item.SelectedMaterialChangedEvent += CollectSelectedMaterialFromItems;
                item.IsSelectedTempChanged = CollectIsCategoryApplicableTemp;
                item.IsSelectedTempChanged += CollectSelectedMaterialFromItems;
                item.IsSelectedTempChanged += CollectSelectedCategoryFromItems;
                item.SelectedCategoryChangedEvent += CollectSelectedCategoryFromItems;
                item.IsSelectedTempChanged += CollectIsSelectedTempFromItems;
                item.IsSelectedTempChanged += CheckIsStationIntervalVisible;
                item.IsSelectedTempChanged += SetIsProfileComboboxVisible;
                item.IsSelectedChangedEvent += CollectIsCategoryApplicable;
                item.IsSelectedChangedEvent += CollectIsSelectedFromItems;
                item.IsSelectedChangedEvent += CollectCategoryFromItems;
                item.IsSelectedChangedEvent += CollectMaterialFromItems;
                item.IsSelectedChangedEvent += SetIsProfileComboboxVisible; ;
                item.CategoryChangedEvent += CollectCategoryFromItems;
                item.MaterialChangedEvent += CollectMaterialFromItems;
                item.ElementIdsChanged += CollectElementIdsFromItems;
            }
        }

        private void CollectIsCategoryApplicable()
        {
            IsCategoryApplicable = CollectIsCategoryApplicableFromItems();
        }

        private void CollectIsCategoryApplicableTemp()
        {
            IsCategoryApplicable = CollectIsCategoryApplicableFromTempItems();
        }

        /// <summary>
        /// Writes the field directly instead of using the setter. The setter would push the
        /// aggregate back down and overwrite the children's differing values. The node's own event
        /// then fires so its parent can recollect in turn.
        /// </summary>
        private void CollectSelectedCategoryFromItems()
        {
            _selectedCategory = GetSelectedCategoryValueFromItems();
            OnPropertyChanged(nameof(SelectedCategory));

            if (!(SelectedCategory?.IsByTypeElement() ?? true))
            {
                DeleteByTypeElementFromTempCategoryList();
            }

            SelectedCategoryChangedEvent?.Invoke();
        }

        /// <summary>
        /// Only enabled children are considered. For example, temporary values {true, false} give
        /// null, {true, true} give true, and no enabled children give false. Material-field
        /// visibility is refreshed before the event carries the change upward.
        /// </summary>
        private void CollectIsSelectedTempFromItems()
        {
            var itemValues = Items.Where(x => x.IsEnabled).Select(s => s.IsSelectedTemporary).Distinct().ToList();
            _isSelectedTemporary = GetBoolValueFromItems(itemValues);
            CheckIsMaterialFieldVisible();
            OnPropertyChanged(nameof(IsSelectedTemporary));
            IsSelectedTempChanged?.Invoke();
        }

        /// <summary>
        /// ElementIds is assigned through its setter, which also recomputes Status and Name and
        /// signals the parent.
        /// </summary>
        protected void CollectElementIdsFromItems()
        {
            ElementIds = CollectElementIds();
        }

        /// <summary>
        /// Same pattern as CollectSelectedCategoryFromItems. It writes the field to avoid a
        /// push-down, notifies the view, then signals the parent.
        /// </summary>
        protected void CollectMaterialFromItems()
        {
            _material = GetMaterialValueFromItems();
            OnPropertyChanged(nameof(Material));
            MaterialChangedEvent?.Invoke();
        }

        /// <summary>
        /// A node without children keeps its own selected material. Otherwise the aggregate would
        /// fall back to the by-type entry.
        /// </summary>
        protected void CollectSelectedMaterialFromItems()
        {
            if (!Items.Any())
            {
                return;
            }

            _selectedMaterial = GetSelectedMaterialValueFromItems();
            SetSelectedMaterialNameViaCode();
            OnPropertyChanged(nameof(SelectedMaterial));
            SelectedMaterialChangedEvent?.Invoke();
        }

        /// <summary>
        /// Reads the distinct SelectedMaterial ids of enabled children that are temporarily
        /// selected and have material applicable. For example, ids {A, A} return the
        /// TempMaterialList entry with id A, or null if none matches. Ids {A, B}, or no qualifying
        /// child, return the first ByType entry. Every qualifying child needs a non-null
        /// SelectedMaterial.
        /// </summary>
        private ElementWithNameAndId GetSelectedMaterialValueFromItems()
        {
            if (TempMaterialList == null)
            {
                return null;
            }

            var itemsValue = Items.Where(x => x.IsEnabled).Where(x => x.IsAnyPartTempSelected())
                                  .Where(x => x.IsMaterialApplicable)
                                  .Select(s => s.SelectedMaterial.Id).Distinct()
                                  .ToList();

            if (itemsValue.Count != 1)
            {
                return TempMaterialList.FirstOrDefault(x =>
                    x.Type.Equals(ElementWithNameAndIdType.ByType));
            }

            return TempMaterialList.FirstOrDefault(x =>
                x.Id.Equals(itemsValue[0]));
        }

        /// <summary>
        /// Resolves the committed category from the children. If the result is concrete, the
        /// by-type entry is dropped from CategoryList. The parent is then signalled.
        /// </summary>
        protected void CollectCategoryFromItems()
        {
            _category = GetCategoryValueFromItems();
            OnPropertyChanged(nameof(Category));

            if (!(Category?.IsByTypeElement() ?? true))
            {
                DeleteByTypeElementFromCategoryList();
            }

            CategoryChangedEvent?.Invoke();
        }

        /// <summary>
        /// Same rule as GetSelectedMaterialValueFromItems, but uses committed selection and
        /// Material against MaterialList. For example, committed materials {A, B} resolve to the
        /// ByType entry.
        /// </summary>
        private ElementWithNameAndId GetMaterialValueFromItems()
        {
            if (MaterialList == null)
            {
                return null;
            }

            var itemsValue = Items.Where(x => x.IsEnabled).Where(x => x.IsMaterialApplicable)
                                  .Where(x => x.IsAnyPartSelected()).Select(s => s.Material.Id)
                                  .Distinct().ToList();

            if (itemsValue.Count != 1)
            {
                return MaterialList.FirstOrDefault(x =>
                    x.Type.Equals(ElementWithNameAndIdType.ByType));
            }

            return MaterialList.FirstOrDefault(x =>
                x.Id.Equals(itemsValue[0]));
        }

        /// <summary>
        /// A single shared by-type id returns the existing by-type entry, or inserts a new one at
        /// index 0. A single concrete id returns its entry, falling back to the first list entry if
        /// it is missing. Zero or several ids take the by-type path below. This method can
        /// therefore grow TempCategoryList.
        /// </summary>
        private ElementWithNameAndId GetSelectedCategoryValueFromItems()
        {
            if (TempCategoryList == null)
            {
                return null;
            }

            var itemsValue = Items.Where(x => x.IsEnabled).Where(x => x.IsAnyPartTempSelected() && x.IsCategoryApplicable)
                                  .Select(s => s.SelectedCategory.Id).Distinct()
                                  .ToList();

            if (itemsValue.Count == 1)
            {
                if (itemsValue[0].Equals(ElementWithNameAndId.ByTypeElementId))
                {
                    var byTypeElement = TempCategoryList.FirstOrDefault(x => x.IsByTypeElement());
                    if (byTypeElement != null)
                    {
                        return byTypeElement;
                    }

                    byTypeElement = ElementWithNameAndId.GetByTypeElement();
                    TempCategoryList.Insert(0, byTypeElement); //adding byTypeElement
                    return byTypeElement;
                }

                var el = TempCategoryList.FirstOrDefault(x =>
                    x.Id.Equals(itemsValue[0]));

                if (el != null)
                {
                    return el;
                }

                return TempCategoryList.FirstOrDefault();
            }

            //we use else statement there because if element is invalid or not set, il will not appear in the itemsValue
            var byT = TempCategoryList.FirstOrDefault(x =>
                x.IsByTypeElement());
            if (byT != null)
            {
                return byT;
            }

            byT = ElementWithNameAndId.GetByTypeElement();
            TempCategoryList.Insert(0, byT); //adding byTypeElement
            return byT;
        }

        /// <summary>
        /// Committed twin of GetSelectedCategoryValueFromItems. It reads each child's Category and
        /// may insert a by-type entry at the front of CategoryList.
        /// </summary>
        private ElementWithNameAndId GetCategoryValueFromItems()
        {
            if (CategoryList == null)
            {
                return null;
            }

            var itemsValue = Items.Where(x => x.IsEnabled).Where(x => x.IsAnyPartSelected() && x.IsCategoryApplicable)
                                  .Select(s => s.Category.Id).Distinct()
                                  .ToList();

            if (itemsValue.Count == 1)
            {
                if (itemsValue[0].Equals(ElementWithNameAndId.ByTypeElementId))
                {
                    var byTypeElement = CategoryList.FirstOrDefault(x => x.IsByTypeElement());
                    if (byTypeElement != null)
                    {
                        return byTypeElement;
                    }

                    byTypeElement = ElementWithNameAndId.GetByTypeElement();
                    CategoryList.Insert(0, byTypeElement); //adding byTypeElement
                    return byTypeElement;
                }

                var el = CategoryList.FirstOrDefault(x =>
                    x.Id.Equals(itemsValue[0]));

                if (el != null)
                {
                    return el;
                }

                return CategoryList.FirstOrDefault();
            }

            //we use else statement there because if element is invalid or not set, il will not appear in the itemsValue
            var byT = CategoryList.FirstOrDefault(x =>
                x.IsByTypeElement());
            if (byT != null)
            {
                return byT;
            }

            byT = ElementWithNameAndId.GetByTypeElement();
            CategoryList.Insert(0, byT); //adding byTypeElement
            return byT;
        }

        /// <summary>
        /// Collects the committed selection the same way CollectIsSelectedTempFromItems collects
        /// the temporary one. It then refreshes this node's visibility before signalling the
        /// parent.
        /// </summary>
        protected void CollectIsSelectedFromItems()
        {
            var itemValues = Items.Where(x => x.IsEnabled).Select(s => s.IsSelected).Distinct().ToList();
            _isSelected = GetBoolValueFromItems(itemValues);
            OnPropertyChanged(nameof(IsSelected));
            IsVisibleInListBox = GetItemVisibility(this);
            IsSelectedChangedEvent?.Invoke();
        }

        /// <summary>
        /// A disabled node returns false. An empty list returns false. One distinct value is
        /// returned as is, so if every child is itself mixed, null is passed up. Two or more
        /// distinct values return null.
        /// </summary>
        private bool? GetBoolValueFromItems(List<bool?> itemsValue)
        {
            if (!IsEnabled)
            {
                return false;
            }

            if (!itemsValue.Any())
            {
                return false;
            }

            return itemsValue.Count == 1 ? itemsValue.FirstOrDefault() : (bool?)null;
        }

        public bool IsEnabled
        {
            get => _isEnabled;
            set
            {
                _isEnabled = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Assigns through each child's setter, so the path reaches every descendant, including
        /// disabled ones. Items must not be null.
        /// </summary>
        public string FilePath
        {
            get => _filePath;
            set
            {
                _filePath = value;
                SetFilePathToItems();
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Assignment through the property setter is what makes this recursive.
        /// </summary>
        private void SetFilePathToItems()
        {
            foreach (var item in Items)
            {
                item.FilePath = FilePath;
            }
        }

        /// <summary>
        /// Changes the value without pushing to children or firing IsSelectedChangedEvent.
        /// Push-down loops use it so they do not trigger recollection at every level.
        /// </summary>
        protected void SetIsSelectedViaCode(bool? value)
        {
            _isSelected = value;
            OnPropertyChanged(nameof(IsSelected));
        }

        /// <summary>
        /// Temporary counterpart of SetIsSelectedViaCode. It also refreshes material-field
        /// visibility, which depends on the temporary selection.
        /// </summary>
        protected void SetIsSelectedTempViaCode(bool? value)
        {
            _isSelectedTemporary = value;
            CheckIsMaterialFieldVisible();
            OnPropertyChanged(nameof(IsSelectedTemporary));
        }

        public void SetLoadDate(string date)
        {
            LoadDate = date;
        }

        /// <summary>
        /// Every assignment recomputes Status and the comment-based Name, then signals the parent
        /// so it reflattens its own ids.
        /// </summary>
        public IList<ElementId> ElementIds
        {
            get => _elementIds;
            set
            {
                _elementIds = value;
                Status = GetStatusFromIds();
                Name = GetNameFromElements();
                ElementIdsChanged?.Invoke();
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The empty case is checked first because All is true on an empty list. For example, []
        /// gives UnLoaded, [invalid, invalid] gives Deleted, [valid, valid] gives Complete, and
        /// [valid, invalid] gives Incomplete.
        /// </summary>
        private Status GetStatusFromIds()
        {
            if (!ElementIds.Any())
            {
                return Status.UnLoaded;
            }

            if (ElementIds.All(x => x.Equals(ElementId.InvalidElementId)))
            {
                return Status.Deleted;
            }

            if (ElementIds.All(x => !x.Equals(ElementId.InvalidElementId)))
            {
                return Status.Complete;
            }

            return Status.Incomplete;
        }

        /// <summary>
        /// Concatenates the children's ids in order without removing duplicates. A null child, a
        /// null id list or null Items each count as empty.
        /// </summary>
        private IList<ElementId> CollectElementIds()
        {
            var result = Items?.SelectMany(s => s?.ElementIds ?? new List<ElementId>())?.ToList() ??
                         new List<ElementId>();

            return result;
        }

        /// <summary>
        /// A new command object is created on each read of the property.
        /// </summary>
        public RelayCommand ChangeVisibilityCommand => new RelayCommand(ChangeVisibility);

        private void ChangeVisibility(object obj)
        {
            IsFolded = !IsFolded;
        }

        /// <summary>
        /// After updating visible children, the fold state is copied to every child, enabled or
        /// not. Each child's setter then repeats this down its own subtree.
        /// </summary>
        public bool IsFolded
        {
            get => _isFolded;
            set
            {
                _isFolded = value;
                ChangeItemsVisibility();
                OnPropertyChanged();
                foreach (var item in Items)
                {
                    item.IsFolded = value;
                }
            }
        }

        /// <summary>
        /// Applies this node's fold and show-all state to each direct child, through
        /// GetItemVisibility.
        /// </summary>
        public void ChangeItemsVisibility()
        {
            foreach (var item in Items)
            {
                item.IsVisibleInListBox = GetItemVisibility(item);
            }
        }

        protected bool GetItemVisibility(ViewItem item)
        {
            // Link-file nodes stay visible whether folded or unselected. Other nodes are hidden
            // while this node is folded, shown when show-all is on, and otherwise follow their
            // IsSelected value, with null shown.
            if (item is LinkFile)
            {
                return true;
            }

            if (IsFolded)
            {
                return false;
            }

            if (ShowAll)
            {
                return true;
            }

            if (item.IsSelected != null)
            {
                return item.IsSelected.Value;
            }

            return true;
        }

        public bool IsButtonVisible
        {
            get => _isButtonVisible;
            set
            {
                _isButtonVisible = value;
                OnPropertyChanged();
            }
        }

        public string StatusText
        {
            get => _statusText;
            set
            {
                _statusText = value;
                OnPropertyChanged();
            }
        }

        public SolidColorBrush TextColor
        {
            get => _textColor;
            set
            {
                _textColor = value;
                OnPropertyChanged();
            }
        }

        public bool IsVisibleInListBox
        {
            get => _isVisibleInListBox;
            set
            {
                _isVisibleInListBox = value;
                OnPropertyChanged();
            }
        }

        public bool IsLinkFileItem { get; protected set; }

        public virtual void Delete(Document doc)
        {
        }

        /// <summary>
        /// Invalid ids are skipped, along with elements that are missing or no longer valid. A
        /// missing comments parameter counts as "". For example, comments "A", "A", "" give
        /// distinct ["A", ""], which produces Varies and the varies label. The Document is resolved
        /// once when the GetElement delegate is created. Null ElementIds skips the whole chain and
        /// yields NotSet with "".
        /// </summary>
        public string GetNameFromElements()
        {
            var elementsValue = ElementIds
                ?.Where(x => !x.Equals(ElementId.InvalidElementId))
                .Select(IoCContainer.ResolveMain<IMainRevitEntities>().Document.GetElement)
                .Where(x => x?.IsValidObject ?? false)
                .Select(s => s.get_Parameter(BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS)
                              ?.AsString() ?? string.Empty)
                .Distinct().ToList() ?? new List<string>();

            if (!elementsValue.Any())
            {
                CommentStatus = CommentStatus.NotSet;
                return string.Empty;
            }

            if (elementsValue.Count == 1)
            {
                var firstVal = elementsValue.FirstOrDefault();
                CommentStatus = string.IsNullOrWhiteSpace(firstVal)
                    ? CommentStatus.NotSet
                    : CommentStatus.Commented;

                // A single blank comment returns "" with NotSet. The Name setter then turns it
                // into the not-set label.
                return firstVal;
            }

            CommentStatus = CommentStatus.Varies;

            return GetNameForVariedNames();
        }

        public virtual ViewResult Explode(Document doc)
        {
            return ViewResult.NotSucceed;
        }

        public virtual ViewItem Copy()
        {
            return null;
        }

        public string TypeToShow
        {
            get => _typeToShow;
            set
            {
                _typeToShow = value;
                OnPropertyChanged();
            }
        }

        public bool IsAlertImageVisible
        {
            get => _isAlertImageVisible;
            set
            {
                _isAlertImageVisible = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Committed counterpart of SelectedMaterial, with the same equal-id guard. The push-down
        /// reaches children with a committed selection.
        /// </summary>
        public ElementWithNameAndId Material
        {
            get => _material;
            set
            {
                if (Material?.Id.Equals(value?.Id) ?? false)
                {
                    return;
                }

                _material = value;
                SetMaterialToItems();
                MaterialChangedEvent?.Invoke();
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Goes to enabled children whose committed selection is true or mixed, recursing without
        /// firing events.
        /// </summary>
        private void SetMaterialToItems()
        {
            foreach (var item in Items.Where(x => x.IsEnabled).Where(x => x.IsAnyPartSelected()))
            {
                item.SetMaterialViaCode(Material);
                item.SetMaterialToItems();
            }
        }

        private void SetMaterialViaCode(ElementWithNameAndId material)
        {
            _material = material;
            OnPropertyChanged(nameof(Material));
        }

        /// <summary>
        /// The by-type entry is removed from CategoryList only when the new value is non-null and
        /// not by-type.
        /// </summary>
        public ElementWithNameAndId Category
        {
            get => _category;
            set
            {
                if (Category?.Id.Equals(value?.Id) ?? false)
                {
                    return;
                }

                _category = value;
                SetCategoryToItems();
                CategoryChangedEvent?.Invoke();

                if (!(Category?.IsByTypeElement() ?? true))
                {
                    DeleteByTypeElementFromCategoryList();
                }

                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Goes to enabled children with category applicable, on a snapshot list, recursing without
        /// events.
        /// </summary>
        private void SetCategoryToItems()
        {
            foreach (var item in Items.Where(x => x.IsEnabled).Where(x => x.IsCategoryApplicable).ToList())
            {
                item.SetCategoryViaCode(Category);
                item.SetCategoryToItems();
            }
        }

        private void SetCategoryViaCode(ElementWithNameAndId category)
        {
            _category = category;
            if (!(Category?.IsByTypeElement() ?? true))
            {
                DeleteByTypeElementFromCategoryList();
            }

            OnPropertyChanged(nameof(Category));
        }

        /// <summary>
        /// Copies committed values into the temporary fields directly, so nothing is pushed down
        /// and their own PropertyChanged is not raised. The selected station range must be set
        /// before CollectStationIntervalTypes, because the Intervals label and the Whole/Intervals
        /// choice read it. Children are prepared before the final material-field visibility check.
        /// MaterialList and CategoryList must be non-null.
        /// </summary>
        public void SetTemporaryItems()
        {
            _selectedMaterial = Material;
            _selectedCategory = Category;
            _isSelectedTemporary = IsSelected;
            _tempMaterialList = new ObservableCollection<ElementWithNameAndId>(MaterialList);
            _tempCategoryList = new ObservableCollection<ElementWithNameAndId>(CategoryList);
            IsRestartButtonEnabled = TempMaterialList.Any(x =>
                x.Type.Equals(ElementWithNameAndIdType.Regular));
            SetSelectedMaterialNameViaCode();
            _selectedEndSta = EndStationSta;
            _selectedStartSta = StartStationSta;
            StationIntervalTypeItems = CollectStationIntervalTypes();
            SelectedStationIntervalTypeItem = GetSelectedStationIntervalType();
            CheckIsStationIntervalVisible();
            SetIsProfileComboboxVisible();

            foreach (var item in Items ?? new List<ViewItem>())
            {
                item.SetTemporaryItems();
            }

            CheckIsMaterialFieldVisible();
        }

        public bool IsCategoryApplicable
        {
            get => _isCategoryApplicable;
            set
            {
                _isCategoryApplicable = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Applicability feeds into material-field visibility, so that is refreshed on every
        /// change.
        /// </summary>
        public bool IsMaterialApplicable
        {
            get => _isMaterialApplicable;
            set
            {
                _isMaterialApplicable = value;
                CheckIsMaterialFieldVisible();
                OnPropertyChanged();
            }
        }

        public Visibility IsMaterialFieldVisible
        {
            get => _isMaterialFieldVisible;
            set
            {
                _isMaterialFieldVisible = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Collapsed if material is not applicable, the node is disabled, or the temporary
        /// selection is explicitly false. For example, applicable, enabled and mixed (null) gives
        /// Visible.
        /// </summary>
        private void CheckIsMaterialFieldVisible()
        {
            IsMaterialFieldVisible = !IsMaterialApplicable || !IsEnabled ||
                                     (IsSelectedTemporary.HasValue && !IsSelectedTemporary.Value)
                ? Visibility.Collapsed
                : Visibility.Visible;
        }


        /// <summary>
        /// Category is applicable if any enabled child with a committed selection of true or mixed
        /// has it. With no children this is false.
        /// </summary>
        protected bool CollectIsCategoryApplicableFromItems()
        {
            return Items.Where(x => x.IsEnabled).Where(x => x.IsAnyPartSelected()).Any(x => x.IsCategoryApplicable);
        }

        /// <summary>
        /// Same test, using each child's temporary selection instead of its committed one.
        /// </summary>
        protected bool CollectIsCategoryApplicableFromTempItems()
        {
            return Items.Where(x => x.IsEnabled).Where(x => x.IsAnyPartTempSelected()).Any(x => x.IsCategoryApplicable);
        }
        
        public virtual void Unload(Document doc)
        {
        }

        public bool IsNotLoadedStatusVisible
        {
            get => _isNotLoadedStatusVisible;
            set
            {
                _isNotLoadedStatusVisible = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Returns the first ByCategory entry of MaterialList, or null if there is none.
        /// </summary>
        protected ElementWithNameAndId GetDefaultMaterial()
        {
            return MaterialList.FirstOrDefault(x =>
                x.Type.Equals(ElementWithNameAndIdType.ByCategory));
        }

        /// <summary>
        /// Order matters. The value is pushed down, the view is notified, then the parent is
        /// signalled so it recollects from updated children. The material, interval and profile
        /// refreshes run only for an enabled node. A disabled node keeps its previous values for
        /// those.
        /// </summary>
        public bool? IsSelectedTemporary
        {
            get => _isSelectedTemporary;
            set
            {
                _isSelectedTemporary = value;
                SetIsSelectedTempValueToItems();
                OnPropertyChanged();
                IsSelectedTempChanged?.Invoke();
                CheckIsMaterialFieldVisible();
                if (IsEnabled)
                {
                    CollectSelectedMaterialFromItems();
                }

                if (IsEnabled)
                {
                    CheckIsStationIntervalVisible();
                }

                if (IsEnabled)
                {
                    SetIsProfileComboboxVisible();
                }
            }
        }

        /// <summary>
        /// Shown for Roadway nodes whose temporary selection is true or mixed, and only when the
        /// node is enabled.
        /// </summary>
        private void CheckIsStationIntervalVisible()
        {
            IsStationIntervalsVisible = CivilElementType.Equals(CivilElementType.Roadway) && IsAnyPartTempSelected();
        }

        /// <summary>
        /// Goes through the public setters, so unchanged ids are skipped and changed values are
        /// pushed to the children. The recursion afterwards then applies each child's own temporary
        /// choices, so a child's SelectedMaterial overrides the value the parent pushed.
        /// SelectedStationIntervalTypeItem must be non-null here.
        /// </summary>
        public void SetTemporaryToFinal()
        {
            Material = SelectedMaterial;
            Category = SelectedCategory;
            IsSelected = IsSelectedTemporary;
            // Example: selected range 100–250 and absolute range 0–500. Intervals commits 100 and
            // 250, while Whole commits 0 and 500.
            _startStationSta = SelectedStationIntervalTypeItem.Type.Equals(StationIntervalType.Intervals)
                ? _selectedStartSta
                : _absoluteStartSta;
            _endStationSta = SelectedStationIntervalTypeItem.Type.Equals(StationIntervalType.Intervals)
                ? _selectedEndSta
                : _absoluteEndSta;
            ProfileName = SelectedProfileName;
            foreach (var item in Items ?? new List<ViewItem>())
            {
                item.SetTemporaryToFinal();
            }
        }

        /// <summary>
        /// Set as a side effect of GetNameFromElements, and raises no PropertyChanged.
        /// </summary>
        public CommentStatus CommentStatus
        {
            get => _commentStatus;
            set => _commentStatus = value;
        }

        /// <summary>
        /// Bound to editable text. The SelectedMaterial setter runs only when the text exactly
        /// matches the name of an entry that is not ByType. Other text leaves the selected material
        /// unchanged.
        /// </summary>
        public string SelectedMaterialName
        {
            get => _selectedMaterialName;
            set
            {
                _selectedMaterialName = value;
                TryToSetSelectedMaterial();
                OnPropertyChanged();
            }
        }

        private void TryToSetSelectedMaterial()
        {
            // TempMaterialList must be non-null. The name match uses ordinal string equality and
            // is case-sensitive.
            var x = TempMaterialList.Where(x => !x.Type.Equals(ElementWithNameAndIdType.ByType))
                .FirstOrDefault(x => x.Name.Equals(SelectedMaterialName));

            if (x == null)
            {
                return;
            }

            SelectedMaterial = x;
        }

        /// <summary>
        /// Brings both lists in line with the materials that currently exist. Selections pointing
        /// at a vanished material first fall back to the ByCategory entry. Regular entries not in
        /// currentMaterials are removed and new ones are appended, names are reset, and the name
        /// text and restart button are refreshed. The same is then applied to each enabled child.
        /// </summary>
        public void ResetMaterialItems(IList<Element> currentMaterials)
        {
            var currentMaterialIds = currentMaterials.Select(s => s.Id).ToList();
            CheckSelectedMaterial(currentMaterialIds);
            CheckMaterial(currentMaterialIds);

            DeleteDeletedMaterialsInTemp(currentMaterialIds);
            DeleteDeletedMaterials(currentMaterialIds);

            AddNewMaterialsToTemp(currentMaterials);
            AddNewMaterialsTo(currentMaterials);

            CheckNames();
            SetSelectedMaterialNameViaCode();
            IsRestartButtonEnabled = TempMaterialList.Any(x =>
                x.Type.Equals(ElementWithNameAndIdType.Regular));

            foreach (var item in Items.Where(x => x.IsEnabled).ToList())
            {
                item.ResetMaterialItems(currentMaterials);
            }
        }

        private void CheckNames()
        {
            foreach (var tempMat in TempMaterialList)
            {
                tempMat.ResetName();
            }

            foreach (var mat in MaterialList)
            {
                mat.ResetName();
            }
        }

        private void AddNewMaterialsToTemp(IList<Element> newMaterials)
        {
            var tempMatListIds = TempMaterialList.Select(s => s.Id).ToList();
            foreach (var mat in newMaterials.Where(x => !tempMatListIds.Contains(x.Id)).ToList())
            {
                TempMaterialList.Add(new ElementWithNameAndId(mat));
            }
        }

        private void AddNewMaterialsTo(IList<Element> newMaterials)
        {
            var matListIds = MaterialList.Select(s => s.Id).ToList();
            foreach (var mat in newMaterials.Where(x => !matListIds.Contains(x.Id)).ToList())
            {
                MaterialList.Add(new ElementWithNameAndId(mat));
            }
        }

        /// <summary>
        /// Only Regular entries are removed. ByType and ByCategory entries are never dropped here.
        /// </summary>
        private void DeleteDeletedMaterialsInTemp(List<ElementId> matIds)
        {
            foreach (var mat in TempMaterialList.Where(x => x.Type.Equals(ElementWithNameAndIdType.Regular))
                                                       .Where(x => !matIds.Contains(x.Id)).ToList())
            {
                TempMaterialList.Remove(mat);
            }
        }

        private void DeleteDeletedMaterials(List<ElementId> matIds)
        {
            foreach (var mat in MaterialList.Where(x => x.Type.Equals(ElementWithNameAndIdType.Regular))
                                                  .Where(x => !matIds.Contains(x.Id)).ToList())
            {
                MaterialList.Remove(mat);
            }
        }

        /// <summary>
        /// Keeps the selection if material is not applicable, if it is a by-type or by-category
        /// entry, or if its id is still current. Otherwise it assigns the first ByCategory entry
        /// through the setter, which also pushes to children. SelectedMaterial must be non-null.
        /// </summary>
        private void CheckSelectedMaterial(List<ElementId> currentMaterialIds)
        {
            if (!IsMaterialApplicable)
            {
                return;
            }

            if (SelectedMaterial.IsByTypeElement() || SelectedMaterial.IsByCategoryElement())
            {
                return;
            }

            if (currentMaterialIds.Any(x => x.Equals(SelectedMaterial.Id)))
            {
                return;
            }

            SelectedMaterial = TempMaterialList.FirstOrDefault(x =>
                x.Type.Equals(ElementWithNameAndIdType.ByCategory));
        }

        /// <summary>
        /// Committed counterpart of CheckSelectedMaterial, without the applicability check.
        /// Material must be non-null.
        /// </summary>
        private void CheckMaterial(List<ElementId> currentMaterialIds)
        {
            if (Material.IsByTypeElement() || Material.IsByCategoryElement())
            {
                return;
            }

            if (currentMaterialIds.Any(x => x.Equals(Material.Id)))
            {
                return;
            }

            Material = MaterialList.FirstOrDefault(x =>
                x.Type.Equals(ElementWithNameAndIdType.ByCategory));
        }

        /// <summary>
        /// The setter already copies the value to enabled children without events. This loop then
        /// runs each child's full setter, so every level also fires its events and refreshes
        /// material, interval and profile state.
        /// </summary>
        public void SetIsSelectedTempToSelfAndItems(bool value)
        {
            IsSelectedTemporary = value;
            foreach (var itm in Items.Where(x => x.IsEnabled).ToList())
            {
                itm.SetIsSelectedTempToSelfAndItems(value);
            }
        }

        public bool IsRestartButtonEnabled
        {
            get => _isRestartButtonEnabled;
            set
            {
                _isRestartButtonEnabled = value;
                OnPropertyChanged();
            }
        }

        public double StartStationSta => _startStationSta;

        public double EndStationSta => _endStationSta;

        public double AbsoluteStartSta => _absoluteStartSta;

        public double AbsoluteEndSta => _absoluteEndSta;

        public double SelectedStartSta => _selectedStartSta;

        public double SelectedEndSta => _selectedEndSta;

        public IList<double> AllStas => _allStas;

        public IList<StationIntervalTypeItem> StationIntervalTypeItems
        {
            get => _stationIntervalTypeItems;
            set
            {
                _stationIntervalTypeItems = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Choosing Intervals enables the set-interval button. Any other type, or null, disables
        /// it.
        /// </summary>
        public StationIntervalTypeItem SelectedStationIntervalTypeItem
        {
            get => _selectedStationIntervalTypeItem;
            set
            {
                _selectedStationIntervalTypeItem = value;
                IsSetIntervalButtonEnabled = SelectedStationIntervalTypeItem?.Type.Equals(StationIntervalType.Intervals) ?? false;
                OnPropertyChanged();
            }
        }

        public bool IsSetIntervalButtonEnabled
        {
            get => _isSetIntervalButtonEnabled;
            set
            {
                _isSetIntervalButtonEnabled = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Builds one item per StationIntervalType value. The Intervals item gets a suffix built
        /// from the current selected range.
        /// </summary>
        private IList<StationIntervalTypeItem> CollectStationIntervalTypes()
        {
            var result =
                ((IEnumerable<StationIntervalType>)Enum.GetValues(typeof(StationIntervalType)))
               .Select(s => new StationIntervalTypeItem(s)).ToList();

            var interval = result.FirstOrDefault(x => x.Type.Equals(StationIntervalType.Intervals));
            interval?.AddPostFixToName(_selectedStartSta, _selectedEndSta);

            return result;
        }

        /// <summary>
        /// The items are rebuilt so the Intervals label reflects the new range, and the type is
        /// then reselected from it.
        /// </summary>
        public void ResetStaInterval(double start, double end)
        {
            _selectedStartSta = start;
            _selectedEndSta = end;
            StationIntervalTypeItems = CollectStationIntervalTypes();
            SelectedStationIntervalTypeItem = GetSelectedStationIntervalType();
        }

        /// <summary>
        /// Differences of up to 0.00001 count as equal. For example, with absolute range 0–500, a
        /// selected range of 0–500.000001 picks Whole, while 0–450 picks Intervals.
        /// </summary>
        private StationIntervalTypeItem GetSelectedStationIntervalType()
        {
            if (Math.Abs(_selectedEndSta - _absoluteEndSta) > 0.00001)
            {
                return StationIntervalTypeItems.FirstOrDefault(x => x.Type.Equals(StationIntervalType.Intervals));
            }

            if (Math.Abs(_selectedStartSta - _absoluteStartSta) > 0.00001)
            {
                return StationIntervalTypeItems.FirstOrDefault(x => x.Type.Equals(StationIntervalType.Intervals));
            }

            return StationIntervalTypeItems.FirstOrDefault(x => x.Type.Equals(StationIntervalType.Whole));
        }

        public bool IsStationIntervalsVisible
        {
            get => _isStationIntervalsVisible;
            set
            {
                _isStationIntervalsVisible = value;
                OnPropertyChanged();
            }
        }

        public System.Windows.Data.ListCollectionView ProfileNames
        {
            get => _profileNames;
            set
            {
                _profileNames = value;
                OnPropertyChanged();
            }
        }

        public RoadwayStaCollectorNS.ProfileWithType SelectedProfileName
        {
            get => _selectedProfileName;
            set
            {
                _selectedProfileName = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Committed profile. SetTemporaryToFinal assigns it from SelectedProfileName.
        /// </summary>
        public RoadwayStaCollectorNS.ProfileWithType ProfileName
        {
            get => _profileName;
            set
            {
                _profileName = value;
                OnPropertyChanged();
            }
        }
    }
}
