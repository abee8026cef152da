using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.HighlightedPointsManagerNS;

namespace UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.FilterWindowNS.MVVM.ViewModel
{
    /// <summary>
    /// One row of the filter window: a category of highlighted elements, their count, and whether
    /// the row is checked (all rows start checked, as every element in them is highlighted).
    /// Each change of the check is reported through IsCheckedChanged.
    /// </summary>
    internal class ListViewItem : INotifyPropertyChanged
    {
        private bool _isChecked = true;

        public ListViewItem(FilterWindowCategories category, IList<IHighlightElement> elements)
        {
            Category = category;
            Elements = elements;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public event Action IsCheckedChanged;

        public FilterWindowCategories Category { get; }

        public IList<IHighlightElement> Elements { get; }

        public int Count => Elements.Count;

        public string Name => Category.GetName();

        public bool IsChecked
        {
            get => _isChecked;
            set
            {
                if (_isChecked == value) return;
                _isChecked = value;
                OnPropertyChanged();
                IsCheckedChanged?.Invoke();
            }
        }

        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
