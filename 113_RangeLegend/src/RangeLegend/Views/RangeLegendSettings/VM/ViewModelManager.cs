/*
 * Static holder for the current settings view model, so code without a reference to it can replace
 * its material tag list. SetInstance must run first, or SetMaterialTagListAndSelectedMat throws on
 * the null field. Each SetInstance call replaces the previous view model.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Autodesk.Revit.DB;

namespace RangeLegend.Views.RangeLegendSettings.VM
{
    public class ViewModelManager
    {
        private static RangeLegendSettingsViewModel rangeLegendSettingsViewModel;

        public ViewModelManager()
        {

        }

        public static void SetInstance(RangeLegendSettingsViewModel viewModel)
        {
            rangeLegendSettingsViewModel = viewModel;
        }

        public static void SetMaterialTagListAndSelectedMat(ObservableCollection<Element> elemList, string defaultName)
        {
            rangeLegendSettingsViewModel.MaterialTagList = elemList;
            // Selects the tag whose Name equals defaultName, and keeps the previous selection when
            // none matches.
            rangeLegendSettingsViewModel.SelectedMaterialTag = rangeLegendSettingsViewModel.MaterialTagList.FirstOrDefault(sm => sm.Name.Equals(defaultName)) ?? rangeLegendSettingsViewModel.SelectedMaterialTag;
        }
    }
}
