/*
 * Backs the civil element window: it holds the items shown, the commands its buttons and tree
 * items call, the flags that decide which columns and controls appear, and the result the caller
 * reads after the window closes. The constructor calls SetTemporaryItems on the item. Apply and Ok
 * call SetTemporaryToFinal, while Cancel calls neither. A restart request records the clicked
 * item, sets the shared start mode and raises CloseWindowEvent, which the hosting views wire to
 * closing their window. Subclasses only set the display flags and the title in their constructors.
 */
using System;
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
using InsertCivilData.Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel;
using InsertCivilData.Entities.Views.Misc.Components;
using InsertCivilData.Entities.Views.SetStationIntervalViewNS;
using InsertCivilData.IoC;

namespace InsertCivilData.Entities.Views.CivilElementViewNS.MVVM.VIewModel
{
    internal class CivilElementsViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Starts as NotSucceed and changes only through Ok, Cancel, PrepareToRestart and
        /// ResetViewResult.
        /// </summary>
        private ViewResult _viewresult;

        /// <summary>
        ///     آیتم اصلی در ویوآر
        /// </summary>
        protected readonly ViewItem _viewItem;

        /// <summary>
        ///     آیتمی که باید متیریال برای آن دوباره انتخاب شود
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
        private bool _showStationControls;
        /// <summary>
        /// Owner handle passed on to the station interval dialog.
        /// </summary>
        private readonly IntPtr _handler;

        public CivilElementsViewModel(ViewItem viewItem,IntPtr handler)
        {
            // Items are built from the constructor argument before it is stored; SetTemporaryItems
            // then prepares the temporary state that Apply and Ok later make final.
            Init(viewItem);
            _viewItem = viewItem;
            _viewItem.SetTemporaryItems();
            _handler = handler;
        }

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

        private IList<ViewItem> GetItems(ViewItem viewItem)
        {
            // An item that is not a link file is shown alone; a link file shows its child items,
            // or nothing when that list is null.
            if (!viewItem.IsLinkFileItem) return new List<ViewItem>(){viewItem};
            return (viewItem as LinkFile)?.Items ?? new List<ViewItem>();
        }

        public IList<ViewItem> Items
        {
            get => _items;
            set
            {
                _items = value;
                OnPropertyChanged(nameof(Items));
            }
        }

        /// <summary>
        /// Each get builds a new command object bound to the matching private method.
        /// </summary>
        public RelayCommand<ICloseable> CancelCommand => new RelayCommand<ICloseable>(Cancel);

        public RelayCommand<ICloseable> OkCommand => new RelayCommand<ICloseable>(Ok);

        public RelayCommand<ICloseable> ApplyCommand => new RelayCommand<ICloseable>(Apply);

        public RelayCommand<ICloseable> CheckAllCommand => new RelayCommand<ICloseable>(CheckAll);

        public RelayCommand<ICloseable> CheckNoneCommand => new RelayCommand<ICloseable>(CheckNone);

        public RelayCommand<TreeViewItem> RestartCommand => new RelayCommand<TreeViewItem>(PrepareToRestart);

        public RelayCommand<TreeViewItem> SetStaIntervalsCommand => new RelayCommand<TreeViewItem>(SetStaIntervals);

        private void SetStaIntervals(TreeViewItem obj)
        {
            // Only a tree item whose data is a RoadwayLinkElement opens the station interval
            // dialog; any other item, or a null argument, does nothing.
            if(obj?.DataContext is not RoadwayLinkElement item) return;
            IoCContainer.ResolveMain<IStationIntervalView>().Show(item, _handler);
        }

        private void PrepareToRestart(TreeViewItem obj)
        {
            // Null when the clicked tree item's data is not a ViewItem, and then
            // SetMaterialToRestartSendedItem does nothing later.
            _sentRestartItem = obj?.DataContext as ViewItem;
            _viewresult = ViewResult.RestartToMaterialBrowser;
            IoCContainer.ResolveMain<ICurrentState>().StartMode = StartMode.RestartMaterials;
            // Closing goes through the event because this command receives a tree item, not the
            // window.
            CloseWindowEvent?.Invoke();
        }

        private void Apply(ICloseable obj)
        {
            // Makes the temporary state final but keeps the window open and leaves the result
            // unchanged.
            _viewItem.SetTemporaryToFinal();
        }

        protected virtual void Ok(ICloseable obj)
        {
            _viewItem.SetTemporaryToFinal();
            _viewresult = ViewResult.Succeed;
            // The window closes through the ICloseable the view passes in; a null argument sets
            // the result without closing anything.
            obj?.Close();
        }

        private void Cancel(ICloseable obj)
        {
            _viewresult = ViewResult.NotSucceed;
            obj?.Close();
        }

        private void CheckNone(ICloseable obj)
        {
            // Only enabled items change, and the filtered items are copied to a list before any
            // selection changes.
            foreach (var item in Items.Where(x => x.IsEnabled).ToList())
            {
                item.SetIsSelectedTempToSelfAndItems(false);
            }
        }

        private void CheckAll(ICloseable obj)
        {
            foreach (var item in Items.Where(x => x.IsEnabled).ToList())
            {
                item.SetIsSelectedTempToSelfAndItems(true);
            }
        }

        public (ViewItem viewItem,ViewResult viewResult) GetResult()
        {
            // Returns the root item the view model was built on, not the item chosen for a
            // restart.
            return (_viewItem,_viewresult);
        }

        public Visibility CheckAllCheckNoneButtonsVisibility
        {
            get => _checkAllCheckNoneButtonsVisibility;
            set 
            {
                _checkAllCheckNoneButtonsVisibility = value;
                OnPropertyChanged(nameof(CheckAllCheckNoneButtonsVisibility));
            }
        }

        public Visibility ApplyButtonVisibility
        {
            get => _applyButtonVisibility;
            set
            { 
                _applyButtonVisibility = value;
                OnPropertyChanged(nameof(ApplyButtonVisibility));
            }
        }

        public Visibility CheckBoxVisibility
        {
            get => _checkBoxVisibility;
            set
            {
                _checkBoxVisibility = value;
                OnPropertyChanged(nameof(CheckBoxVisibility));
            }
        }

        public bool ShowNotLoaded
        {
            get => _showNotLoaded;
            set
            {
                _showNotLoaded = value;
                OnPropertyChanged(nameof(ShowNotLoaded));
            }
        }

        public bool IsCategoryColumnVisible
        {
            get => _isCategoryColumnVisible;
            set
            {
                _isCategoryColumnVisible = value;
                OnPropertyChanged(nameof(IsCategoryColumnVisible));
            }
        }

        public bool IsMaterialColumnVisible
        {
            get => _isMaterialColumnVisible;
            set
            {
                _isMaterialColumnVisible = value;
                OnPropertyChanged(nameof(IsMaterialColumnVisible));
            }
        }

        public bool ShowTopoInRoadCrossSections
        {
            get => _showTopoInRoadCrossSections;
            set
            {
                _showTopoInRoadCrossSections = value;
                OnPropertyChanged(nameof(ShowTopoInRoadCrossSections));
            }
        }

        public bool ShowNotSelected
        {
            get => _showNotSelected;
            set
            {
                _showNotSelected = value;
                OnPropertyChanged(nameof(ShowNotSelected));
            }
        }

        public string Title
        {
            get => _title;
            set
            {
                _title = value;
                OnPropertyChanged(nameof(Title));
            }
        }

        /// <summary>
        /// Top and Left are plain properties with no change notification; the views read them to
        /// reopen a window at the same position.
        /// </summary>
        public double Top { get; set; }

        public double Left { get; set; }

        public void ResetViewResult()
        {
            _viewresult = ViewResult.NotSucceed;
        }

        public void SetMaterialToRestartSendedItem(Material material)
        {
            if (_sentRestartItem == null) return;
            // Looks up the browser's material by element id in the item's temporary material list;
            // if the material with id 5 is not in that list, SelectedMaterial becomes null.
            _sentRestartItem.SelectedMaterial = _sentRestartItem.TempMaterialList.FirstOrDefault(x => x.Id.Equals(material.Id));
        }

        public bool ShowStationControls
        {
            get => _showStationControls;
            set
            {
                _showStationControls = value;
                OnPropertyChanged(nameof(ShowStationControls));
            }
        }
    }
}
