/*
 * View model that a results window binds to, exposing the test results as one list and raising
 * PropertyChanged when that list is replaced.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using UltimateTopographyEditTool.Tests.Common;

namespace UltimateTopographyEditTool.Tests.ResultsViewNS.MVVM.ViewModel
{
    internal class ResultsViewModel : INotifyPropertyChanged
    {
        public IList<TestResult> Items
        {
            get { return _items; }
            set
            {
                // Only assigning a new list notifies bindings; adding to or removing from the
                // current list raises nothing here.
                _items = value;
                OnPropertyChanged("Items");
            }
        }

        public ResultsViewModel(IList<TestResult> results)
        {
            Items = results;
        }

        private IList<TestResult> _items;
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged( [CallerMemberName] string propertyName = null)
        {
            // Copying the handler to a local keeps a subscriber that leaves between the null check
            // and the call from causing a null invocation.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler == null) return;
            handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
