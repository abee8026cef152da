/*
 * Gathers items from a Revit document and returns the category and material lists as observable
 * collections of name-and-id elements for combo boxes.
 */
using System.Collections.ObjectModel;
using Autodesk.Revit.DB;
using InsertCivilData.Entities.Views.AddNewLinkFileViewNS.MVVM.ViewModel.Misc;

namespace InsertCivilData.Entities.ComboBoxItemsCollectorNS
{
    internal interface IComboBoxItemsCollector
    {
        void Collect(Document doc);
        ObservableCollection<ElementWithNameAndId> GetCategoriesList();
        ObservableCollection<ElementWithNameAndId> GetMaterialsList();
    }
}
