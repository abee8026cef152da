/*
 * Builds the views for the options bar. Each method creates its view and replaces ViewModel with a
 * matching new view-model. It then loads that view-model's saved settings from project storage and
 * binds it as the view's DataContext. The caller gets back the view to pass to
 * OptionsBarController. ViewModel keeps only the most recently created view-model.
 */
using System.Collections.Generic;
using System.Windows;
using Autodesk.Revit.DB;
using ML2.NewPickObjectAndOptionsBar.View.DBStorage;
using ML2.NewPickObjectAndOptionsBar.View.OptionsBarViews;
using ML2.NewPickObjectAndOptionsBar.View.ViewModels;

namespace ML2.NewPickObjectAndOptionsBar.View
{
    public class ViewModelManager
    {
        public ViewModels.IViewModel ViewModel { get; set; }

        public FrameworkElement CreateAndSetupSetElevationWindow(Document doc)
        {
            var optionsBarContainer = new SetElevationView();
            ViewModel = new SetElevationViewModel(doc);
            // Settings are loaded before DataContext is set, so the bindings first resolve against
            // the loaded values.
            ModelLineSettingsProjectStorageReadAndWrite.ReadSetElevation(doc, ViewModel as SetElevationViewModel);
            optionsBarContainer.DataContext = ViewModel;
            return optionsBarContainer;
        }

        public FrameworkElement CreateAndSetupCheckElevationWindow(Document doc)
        {
            var optionsBarContainer = new CheckElevationView();
            // The false flag passed here is the view-model's second constructor argument.
            ViewModel = new CheckElevationViewModel(doc, false);
            ModelLineSettingsProjectStorageReadAndWrite.ReadCheckElevation(doc, ViewModel as CheckElevationViewModel);
            optionsBarContainer.DataContext = ViewModel;
            return optionsBarContainer;
        }

        public FrameworkElement CreateAndSetupModifyTextNoteWindow(Document doc, List<TextNote> selectedTextNoteList)
        {
            var optionsBarContainer = new ModifyCheckElevationView();
            ViewModel = new ModifyCheckElevationViewModel(doc);
            // The selected notes are passed along so the settings read depends on those elements.
            ModelLineSettingsProjectStorageReadAndWrite.ReadModifyCheckElevation(doc, ViewModel as ModifyCheckElevationViewModel, selectedTextNoteList);
            optionsBarContainer.DataContext = ViewModel;
            return optionsBarContainer;
        }
    }
}
