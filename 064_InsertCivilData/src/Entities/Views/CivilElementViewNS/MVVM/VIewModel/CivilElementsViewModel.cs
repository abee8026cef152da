/*
 * Backs the civil-element window for a link file or a single item, exposing the items, commands
 * and display switches the view binds to, and raising PropertyChanged for each switch. Edits
 * happen on temporary values that SetTemporaryToFinal moves into the item on Apply or Ok.
 * _viewresult records how the dialog ended, for the views that read GetResult. A restart request
 * stores the clicked item, marks the result and closes the window, so the owner can reopen this
 * same instance and fill in that item's material. The subclasses differ only in the switches and
 * title their constructors set.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using Autodesk.Revit.DB;
using InsertCivilData.Annotations;
using InsertCivilData.Common;
using InsertCivilData.Entities.CurrentStateNS;
using InsertCivilData.Entities.MainViewItemNS;
using InsertCivilData.Entities.Views.AddNewLinkFileViewNS.MVVM.ViewModel.Misc;
using InsertCivilData.Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel;
using InsertCivilData.Entities.Views.Misc.Components;
using InsertCivilData.Entities.Views.SetStationIntervalViewNS;
using InsertCivilData.IoC;

namespace InsertCivilData.Entities.Views.CivilElementViewNS.MVVM.VIewModel
{
    internal class CivilElementsViewModel : INotifyPropertyChanged
    {
        private ViewResult _viewresult;
        /// <summary>
        /// The item the dialog edits; Apply, Ok and GetResult all work on it.
        /// </summary>
        protected readonly ViewItem _viewItem;
        /// <summary>
        /// Item whose restart command was invoked; SetMaterialToRestartSendedItem writes the chosen
        /// material into it.
        /// </summary>
        private ViewItem _sentRestartItem;
        private IList<ViewItem> _items;
        private Visibility _checkAllCheckNoneButtonsVisibility;
        private Visibility _applyButtonVisibility;
        private Visibility _checkBoxVisibility;
        private bool _showNotLoaded;
        private bool _isCategoryColumnVisible;
        private bool _isMaterialColumnVisible;
        private bool _showTopoInRoadCrossSections;
        private bool _showNotSelected;
        private string _title;
        private ViewItem _selectedItem;
        private bool _showStationControls;
        /// <summary>
        /// Owner handle for the station interval window opened from this dialog.
        /// </summary>
        private readonly nint _handler;

        /// <summary>
        /// Items and the NotSucceed result are set first, then the item is stored and asked to
        /// prepare the temporary values the dialog edits.
        /// </summary>
        public CivilElementsViewModel(ViewItem viewItem, nint handler)
        {
            Init(viewItem);
            _viewItem = viewItem;
            _viewItem.SetTemporaryItems();
            _handler = handler;
        }


        /// <summary>
        /// Raised by PrepareToRestart; the views attach handlers that close their window.
        /// </summary>
        public event ExternalCivilDataViewModel.VoidDelegate CloseWindowEvent;
        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private void Init(ViewItem viewItem)
        {
            Items = GetItems(viewItem);
            _viewresult = ViewResult.NotSucceed;
        }

        /// <summary>
        /// A single item becomes a one-item list, a link file gives its Items, and a failed cast or
        /// a null list gives an empty list.
        /// </summary>
        private IList<ViewItem> GetItems(ViewItem viewItem)
        {
            if (!viewItem.IsLinkFileItem)
            {
                IList<ViewItem> viewItems = new List<ViewItem> {viewItem};
                return viewItems;
            }

            return (viewItem as LinkFile)?.Items ?? new List<ViewItem>();
        }

        public IList<ViewItem> Items
        {
            get { return _items; }
            set
            {
                _items = value;
                OnPropertyChanged(nameof(Items));
            }
        }

        /// <summary>
        /// Each read of a command property builds a new RelayCommand bound to the matching handler.
        /// </summary>
        public RelayCommand<ICloseable> CancelCommand
        {
            get { return new RelayCommand<ICloseable>(Cancel); }
        }

        public RelayCommand<ICloseable> OkCommand
        {
            get { return new RelayCommand<ICloseable>(Ok); }
        }

        public RelayCommand<ICloseable> ApplyCommand
        {
            get { return new RelayCommand<ICloseable>(Apply); }
        }

        public RelayCommand<ICloseable> CheckAllCommand
        {
            get { return new RelayCommand<ICloseable>(CheckAll); }
        }

        public RelayCommand<ICloseable> CheckNoneCommand
        {
            get { return new RelayCommand<ICloseable>(CheckNone); }
        }

        public RelayCommand<TreeViewItem> RestartCommand
        {
            get { return new RelayCommand<TreeViewItem>(PrepareToRestart); }
        }

        public RelayCommand<TreeViewItem> SetStaIntervalsCommand
        {
            get { return new RelayCommand<TreeViewItem>(SetStaIntervals); }
        }

        private void SetStaIntervals(TreeViewItem obj)
        {
            // Only a RoadwayLinkElement as the row's data context opens the interval window; any
            // other data context, or none, is ignored.
            if (obj?.DataContext is not RoadwayLinkElement viewItem) return;
            IoCContainer.ResolveMain<IStationIntervalView>().Show(viewItem, _handler);
        }

        /// <summary>
        /// Sets the result to RestartToMaterialBrowser and the global StartMode to RestartMaterials
        /// before closing, so ChangeMaterialView skips its document writes. A row without a
        /// ViewItem data context stores null, and SetMaterialToRestartSendedItem then changes
        /// nothing.
        /// </summary>
        private void PrepareToRestart(TreeViewItem obj)
        {
            _sentRestartItem = obj?.DataContext as ViewItem;
            _viewresult = ViewResult.RestartToMaterialBrowser;
            IoCContainer.ResolveMain<ICurrentState>().StartMode = StartMode.RestartMaterials;
            CloseWindowEvent?.Invoke();
        }

        /// <summary>
        /// Moves temporaries into the item without touching the result. After Apply and then Cancel
        /// the values are final but the result is NotSucceed, so ChangeMaterialView still skips
        /// PostProcess.
        /// </summary>
        private void Apply(ICloseable obj)
        {
            _viewItem.SetTemporaryToFinal();
        }

        /// <summary>
        /// Moves temporaries into the item, records Succeed and closes the window passed in; with a
        /// null argument the result is still set but nothing is closed here.
        /// </summary>
        protected virtual void Ok(ICloseable obj)
        {
            _viewItem.SetTemporaryToFinal();
            _viewresult = ViewResult.Succeed;
            obj?.Close();
        }

        /// <summary>
        /// Leaves the item's final values as they are and only records NotSucceed before closing.
        /// </summary>
        private void Cancel(ICloseable obj)
        {
            _viewresult = ViewResult.NotSucceed;
            obj?.Close();
        }

        /// <summary>
        /// Only enabled top-level items are cleared, each together with its child items; the
        /// enabled items are copied to a list before the loop.
        /// </summary>
        private void CheckNone(ICloseable obj)
        {
            var items = Items.Where(x => x.IsEnabled).ToList();
            foreach (var item in items)
            {
                item.SetIsSelectedTempToSelfAndItems(false);
            }
        }

        private void CheckAll(ICloseable obj)
        {
            var items = Items.Where(x => x.IsEnabled).ToList();
            foreach (var item in items)
            {
                item.SetIsSelectedTempToSelfAndItems(true);
            }
        }

        /// <summary>
        /// Pairs the edited item with the current result; the views read this after ShowDialog
        /// returns.
        /// </summary>
        public (ViewItem, ViewResult) GetResult()
        {
            return (_viewItem, _viewresult);
        }

        public Visibility CheckAllCheckNoneButtonsVisibility
        {
            get { return _checkAllCheckNoneButtonsVisibility; }
            set
            {
                _checkAllCheckNoneButtonsVisibility = value;
                OnPropertyChanged(nameof(CheckAllCheckNoneButtonsVisibility));
            }
        }

        public Visibility ApplyButtonVisibility
        {
            get { return _applyButtonVisibility; }
            set
            {
                _applyButtonVisibility = value;
                OnPropertyChanged(nameof(ApplyButtonVisibility));
            }
        }

        public Visibility CheckBoxVisibility
        {
            get { return _checkBoxVisibility; }
            set
            {
                _checkBoxVisibility = value;
                OnPropertyChanged(nameof(CheckBoxVisibility));
            }
        }

        public bool ShowNotLoaded
        {
            get { return _showNotLoaded; }
            set
            {
                _showNotLoaded = value;
                OnPropertyChanged(nameof(ShowNotLoaded));
            }
        }

        public bool IsCategoryColumnVisible
        {
            get { return _isCategoryColumnVisible; }
            set
            {
                _isCategoryColumnVisible = value;
                OnPropertyChanged(nameof(IsCategoryColumnVisible));
            }
        }

        public bool IsMaterialColumnVisible
        {
            get { return _isMaterialColumnVisible; }
            set
            {
                _isMaterialColumnVisible = value;
                OnPropertyChanged(nameof(IsMaterialColumnVisible));
            }
        }

        public bool ShowTopoInRoadCrossSections
        {
            get { return _showTopoInRoadCrossSections; }
            set
            {
                _showTopoInRoadCrossSections = value;
                OnPropertyChanged(nameof(ShowTopoInRoadCrossSections));
            }
        }

        public bool ShowNotSelected
        {
            get { return _showNotSelected; }
            set
            {
                _showNotSelected = value;
                OnPropertyChanged(nameof(ShowNotSelected));
            }
        }

        public string Title
        {
            get { return _title; }
            set
            {
                _title = value;
                OnPropertyChanged(nameof(Title));
            }
        }

        /// <summary>
        /// Plain properties without change notification; the views read them to reopen a restarted
        /// window at the same position.
        /// </summary>
        public double Top { get; set; }
        public double Left { get; set; }

        public ViewItem SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                _selectedItem = value;
                OnPropertyChanged(nameof(SelectedItem));
            }
        }

        /// <summary>
        /// The views call this before every ShowDialog, so a result from an earlier showing does
        /// not carry into the next one.
        /// </summary>
        public void ResetViewResult()
        {
            _viewresult = ViewResult.NotSucceed; 
        }

        /// <summary>
        /// Matches by element Id in the item's TempMaterialList. With no match, FirstOrDefault sets
        /// SelectedMaterial to the default value, and with no stored item nothing changes.
        /// </summary>
        public void SetMaterialToRestartSendedItem(Material material)
        {
            if (_sentRestartItem == null) return;
            _sentRestartItem.SelectedMaterial = _sentRestartItem.TempMaterialList.FirstOrDefault(x => x.Id.Equals(material.Id));
        }

        public bool ShowStationControls
        {
            get { return _showStationControls; }
            set
            {
                _showStationControls = value;
                OnPropertyChanged(nameof(ShowStationControls));
            }
        }
    }
}
