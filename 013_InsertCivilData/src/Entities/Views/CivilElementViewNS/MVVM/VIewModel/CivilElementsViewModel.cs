/*
 * Holds the state behind the civil element window for one view item, which may be a single element
 * or a link file with child items. The constructor fills Items and calls SetTemporaryItems, so
 * edits happen on temporary values. Apply and OK copy those values to final with
 * SetTemporaryToFinal, while Cancel leaves them uncommitted. The result starts as NotSucceed and
 * becomes Succeed on OK or RestartToMaterialBrowser on a restart request; the showing class reads
 * it with GetResult after the modal dialog closes. Subclasses only preset which controls and
 * columns the window shows.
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
    class CivilElementsViewModel : INotifyPropertyChanged
    {
        private ViewResult _viewresult;
        protected readonly ViewItem _viewItem;
        /// <summary>
        /// The item whose tree node started a restart; SetMaterialToRestartSendedItem writes the
        /// browser's pick into it.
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
        /// Owner window handle that is passed on to the station interval view.
        /// </summary>
        private readonly IntPtr _handler;

        public CivilElementsViewModel(ViewItem viewItem, IntPtr handler)
        {
            Init(viewItem);
            _viewItem = viewItem;
            // From here on the window edits temporary values; nothing reaches the final state
            // until Apply or OK.
            _viewItem.SetTemporaryItems();
            _handler = handler;
        }

        /// <summary>
        /// Raised for restart requests, whose command receives a tree node rather than a closeable
        /// window, so the showing class closes the window from this event.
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

        private IList<ViewItem> GetItems(ViewItem viewItem)
        {
            // A single element becomes a one-item list; a link file shows its child items, or none
            // when the cast fails or the list is null.
            return !viewItem.IsLinkFileItem
                ? new List<ViewItem> {viewItem}
                : (viewItem as LinkFile)?.Items ?? new List<ViewItem>();
        }

        public IList<ViewItem> Items
        {
            get => _items;
            set
            {
                _items = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Each getter builds a new command instance; the parameter is the window to close, and a
        /// null parameter skips the close.
        /// </summary>
        public RelayCommand<ICloseable> CancelCommand => new RelayCommand<ICloseable>(Cancel);
        public RelayCommand<ICloseable> OkCommand => new RelayCommand<ICloseable>(Ok);
        public RelayCommand<ICloseable> ApplyCommand => new RelayCommand<ICloseable>(Apply);
        public RelayCommand<ICloseable> CheckAllCommand => new RelayCommand<ICloseable>(CheckAll);
        public RelayCommand<ICloseable> CheckNoneCommand => new RelayCommand<ICloseable>(CheckNone);

        public RelayCommand<TreeViewItem> RestartCommand => new RelayCommand<TreeViewItem>(PrepareToRestart);

        public RelayCommand<TreeViewItem> SetStaIntervalsCommand =>
            new RelayCommand<TreeViewItem>(SetStaIntervals);


        private void SetStaIntervals(TreeViewItem obj)
        {
            // Only roadway link elements have station intervals; any other node, or a null node,
            // is ignored.
            if (obj?.DataContext is RoadwayLinkElement roadwayLinkElement)
                IoCContainer.ResolveMain<IStationIntervalView>().Show(roadwayLinkElement, _handler);
        }

        private void PrepareToRestart(TreeViewItem obj)
        {
            // The node's DataContext is the item; a node bound to anything else leaves this null,
            // so the later material pick is dropped.
            _sentRestartItem = obj?.DataContext as ViewItem;

            _viewresult = ViewResult.RestartToMaterialBrowser;
            // The start mode is global state; the showing class sets it back to Start when it
            // reopens the window.
            IoCContainer.ResolveMain<ICurrentState>().StartMode = StartMode.RestartMaterials;
            CloseWindowEvent?.Invoke();
        }

        private void Apply(ICloseable obj)
        {
            // Commits without changing the result or closing the window, so a later Cancel still
            // returns NotSucceed while the applied values stay.
            _viewItem.SetTemporaryToFinal();
        }

        protected virtual void Ok(ICloseable obj)
        {
            _viewItem.SetTemporaryToFinal();

            _viewresult = ViewResult.Succeed;
            obj?.Close();
        }

        private void Cancel(ICloseable obj)
        {
            _viewresult = ViewResult.NotSucceed;
            obj?.Close();
        }

        private void CheckNone(ICloseable obj)
        {
            // Only enabled items change, and each one passes the value on to its own items; ToList
            // takes a snapshot before the loop.
            foreach (var item in Items.Where(x => x.IsEnabled).ToList()) item.SetIsSelectedTempToSelfAndItems(false);
        }

        private void CheckAll(ICloseable obj)
        {
            foreach (var item in Items.Where(x => x.IsEnabled).ToList()) item.SetIsSelectedTempToSelfAndItems(true);
        }

        public (ViewItem viewItem, ViewResult ViewResult) GetResult()
        {
            return (_viewItem, _viewresult);
        }

        public Visibility CheckAllCheckNoneButtonsVisibility
        {
            get => _checkAllCheckNoneButtonsVisibility;
            set
            {
                _checkAllCheckNoneButtonsVisibility = value;
                OnPropertyChanged();
            }
        }

        public Visibility ApplyButtonVisibility
        {
            get => _applyButtonVisibility;
            set
            {
                _applyButtonVisibility = value;
                OnPropertyChanged();
            }
        }

        public Visibility CheckBoxVisibility
        {
            get => _checkBoxVisibility;
            set
            {
                _checkBoxVisibility = value;
                OnPropertyChanged();
            }
        }

        public bool ShowNotLoaded
        {
            get => _showNotLoaded;
            set
            {
                _showNotLoaded = value;
                OnPropertyChanged();
            }
        }

        public bool IsCategoryColumnVisible
        {
            get => _isCategoryColumnVisible;
            set
            {
                _isCategoryColumnVisible = value;
                OnPropertyChanged();
            }
        }

        public bool IsMaterialColumnVisible
        {
            get => _isMaterialColumnVisible;
            set
            {
                _isMaterialColumnVisible = value;
                OnPropertyChanged();
            }
        }

        public bool ShowTopoInRoadCrossSections
        {
            get => _showTopoInRoadCrossSections;
            set
            {
                _showTopoInRoadCrossSections = value;
                OnPropertyChanged();
            }
        }

        public bool ShowNotSelected
        {
            get => _showNotSelected;
            set
            {
                _showNotSelected = value;
                OnPropertyChanged();
            }
        }

        public string Title
        {
            get => _title;
            set
            {
                _title = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The window position is kept in the view model so a restarted window can reopen at the
        /// same place.
        /// </summary>
        public double Top { get; set; }

        public double Left { get; set; }

        public void ResetViewResult()
        {
            // Called before each showing, so a result from an earlier showing does not carry over
            // into the next close.
            _viewresult = ViewResult.NotSucceed;
        }

        public void SetMaterialToRestartSendedItem(Material material)
        {
            if (_sentRestartItem == null)
                return;
            // The material is matched by element Id in the item's temporary material list; if no
            // entry matches, FirstOrDefault returns null and the selection is cleared.
            _sentRestartItem.SelectedMaterial =
                _sentRestartItem.TempMaterialList.FirstOrDefault(x => x.Id.Equals(material.Id));
        }

        public bool ShowStationControls
        {
            get => _showStationControls;
            set
            {
                _showStationControls = value;
                OnPropertyChanged();
            }
        }
    }
}
