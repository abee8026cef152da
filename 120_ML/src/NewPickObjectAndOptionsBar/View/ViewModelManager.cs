/*
 * Creates one of three options bar views, builds the matching view model for the document, loads
 * saved settings into it through ModelLineSettingsProjectStorageReadAndWrite, and binds it as the
 * view's DataContext. Each call replaces ViewModel, so the manager only refers to the view model
 * it built last.
 */
using System.Collections.Generic;
using System.Windows;
using Autodesk.Revit.DB;
using ML.NewPickObjectAndOptionsBar.View.DBStorage;
using ML.NewPickObjectAndOptionsBar.View.OptionsBarViews;
using ML.NewPickObjectAndOptionsBar.View.ViewModels;

namespace ML.NewPickObjectAndOptionsBar.View
{
    public class ViewModelManager
    {
        /// <summary>
        /// The backing field is hidden from debugger windows; its value still shows through the
        /// ViewModel property.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private IViewModel _viewModel;

        public IViewModel ViewModel
        {
            get => _viewModel;
            set => _viewModel = value;
        }

        public FrameworkElement CreateAndSetupSetElevationWindow(Document doc)
        {
            FrameworkElement modelLineLineView = new SetElevationView();
            ViewModel = new SetElevationViewModel(doc);
            // Settings are read before the view model becomes the DataContext, so the view binds
            // to the loaded values from the start.
            ModelLineSettingsProjectStorageReadAndWrite.ReadSetElevation(doc, ViewModel as SetElevationViewModel);
            modelLineLineView.DataContext = ViewModel;
            return modelLineLineView;
        }

        public FrameworkElement CreateAndSetupCheckElevationWindow(Document doc)
        {
            FrameworkElement viewModels = new CheckElevationView();
            ViewModel = new CheckElevationViewModel(doc, false);
            // The same read-then-bind order applies here, using the check-elevation reader.
            ModelLineSettingsProjectStorageReadAndWrite.ReadCheckElevation(doc, ViewModel as CheckElevationViewModel);
            viewModels.DataContext = ViewModel;
            return viewModels;
        }
        public FrameworkElement CreateAndSetupModifyTextNoteWindow(Document doc, List<TextNote> selectedTextNoteList)
        {
            FrameworkElement modifyCheckElevation = new ModifyCheckElevationView();
            ViewModel = new ModifyCheckElevationViewModel(doc);
            // The selected notes are passed along so the read can take their data into account for
            // this view model.
            ModelLineSettingsProjectStorageReadAndWrite.ReadModifyCheckElevation(doc, ViewModel as ModifyCheckElevationViewModel, selectedTextNoteList);
            modifyCheckElevation.DataContext = ViewModel;
            return modifyCheckElevation;
        }
    }
}
