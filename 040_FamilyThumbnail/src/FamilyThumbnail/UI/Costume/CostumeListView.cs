/*
 * A ListView that copies its current multi-selection into a bindable dependency property.
 * SelectedItems itself is not a dependency property, so a view model gets the selected
 * FamilySymbolModel items through this copy instead.
 */
using FamilyThumbnail.UI.ImageCreation.ViewModel.FamilyModels;
using PluginLib.Utils;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace FamilyThumbnail.UI.Costume
{
    public class CostumeListView : ListView
    {
        public CostumeListView()
        {
            this.SelectionChanged += CostumeListView_SelectionChanged;
        }

        /// <summary>
        /// The registered type is ObservableCollection&lt;FamilySymbolModel&gt; while the wrapper
        /// property is typed object, so any value set must still match the registered type.
        /// </summary>
        public static readonly DependencyProperty SelectedItemsListProperty = DependencyProperty.Register(
            nameof(SelectedItemsList), typeof(ObservableCollection<FamilySymbolModel>), typeof(CostumeListView),
            new PropertyMetadata(SelectedItems_PropertyChanged));

        public object SelectedItemsList
        {
            get { return (object)GetValue(SelectedItemsListProperty); }
            set { this.SetValue(SelectedItemsListProperty, value); }
        }

        private static void SelectedItems_PropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
        }

        private void CostumeListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Each selection change builds a new collection instead of editing the old one, so
            // bindings receive a new value and a change notification.
            SelectedItemsList = SelectedItems.CastToList<FamilySymbolModel>().ToObservCollection();
        }
    }
}
