/*
 * Backs a checklist dialog of items carrying element ids. The constructor subscribes to each
 * item's CheckedChange so OK is enabled only while at least one item is checked. The bulk commands
 * flip item flags, which also re-evaluate OK through those subscriptions. OK closes the dialog and
 * sets IsSucceed. The caller then reads IsSucceed and GetSelectedLayerIds.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.MVVM.Misc;

namespace UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InsertCadLayersViewNS.MVVM.ViewModel
{
    internal class InsertCadLayersViewModel : INotifyPropertyChanged
    {
        private IList<ListViewElement> _source;

        /// <summary>
        /// Stays false unless Ok runs, so closing through Cancel or the window leaves it false.
        /// </summary>
        private bool _isSucceed;

        private bool _isOkEnabled;

        #region PropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            var handler = PropertyChanged;
            if (handler is null)
            {
                return;
            }
            handler(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion PropertyChanged

        #region Commands

        public RelayCommand<ICloseable> OkCommand => new(Ok);

        public RelayCommand<ICloseable> CancelCommand => new(Cancel);

        public RelayCommand CheckAllCommand => new(CheckAll, null);

        public RelayCommand UncheckAllCommand => new(UncheckAll, null);

        public RelayCommand InvertAllCommand => new(InvertAll, null);

        /// <summary>
        /// Flips each item independently, so with two of three items checked, one ends up checked.
        /// </summary>
        private void InvertAll(object obj)
        {
            foreach (var item in Source)
            {
                item.IsChecked = !item.IsChecked;
            }
        }

        private void UncheckAll(object obj)
        {
            foreach (var item in Source)
            {
                item.IsChecked = false;
            }
        }

        private void CheckAll(object obj)
        {
            foreach (var item in Source)
            {
                item.IsChecked = true;
            }
        }

        private void Cancel(ICloseable obj) => obj?.Close();

        /// <summary>
        /// Only this path marks success; Cancel just closes.
        /// </summary>
        private void Ok(ICloseable obj)
        {
            obj.Close();
            _isSucceed = true;
        }
        #endregion Commands

        public IList<ListViewElement> Source
        {
            get => _source;
            set
            {
                _source = value;
                OnPropertyChanged();
            }
        }

        public bool IsOkEnabled
        {
            get => _isOkEnabled;
            set
            {
                _isOkEnabled = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The order matters: Source must be assigned before WriteToEvent and CheckIsOkEnabled
        /// enumerate it, so a null list throws here.
        /// </summary>
        public InsertCadLayersViewModel(IList<ListViewElement> styles)
        {
            _isSucceed = false;

            Source = styles;

            WriteToEvent();

            IsOkEnabled = false;

            CheckIsOkEnabled();
        }

        /// <summary>
        /// Subscribes only the items present at construction, so items in a list assigned to Source
        /// later are not tracked.
        /// </summary>
        private void WriteToEvent()
        {
            foreach (var item in Source)
            {
                item.CheckedChange += CheckIsOkEnabled;
            }
        }

        private void CheckIsOkEnabled()
        {
            // An empty list gives false.
            IsOkEnabled = Source.Any(x => x.IsChecked);
        }

        public bool IsSucceed => _isSucceed;

        /// <summary>
        /// Builds a new list on every read, in Source order, and returns an empty list when nothing
        /// is checked.
        /// </summary>
        public IList<ElementId> GetSelectedLayerIds
        {
            get
            {
                return Source.Where(x => x.IsChecked)
                    .Select(s => s.ElementId)
                    .ToList();
            }
        }
    }
}
