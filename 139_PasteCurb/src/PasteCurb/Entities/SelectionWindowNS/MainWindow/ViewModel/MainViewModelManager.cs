/*
 * Holds one SelectWindowViewModel in a static field shared by all callers, so the window's state
 * outlives any instance of this class. SetViewModel creates that model once from the view settings
 * stored in the active document. It binds the model as the window's DataContext and closes that
 * window when the model asks. Reset clears the model so the next SetViewModel builds a new one,
 * and the static accessors read the selected railing type, chain and option flags from it.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PasteCurb.Common.DTOClasses;
using PasteCurb.Entities.Storages;

namespace PasteCurb.Entities.SelectionWindowNS.MainWindow.ViewModel
{
    public class MainViewModelManager
    {
        private static SelectWindowViewModel _selectWindowViewModel;
        public MainViewModelManager()
        {
        }
        /// <summary>
        /// Null while no view model is set.
        /// </summary>
        public ElementType SelectedRailingType => _selectWindowViewModel?.SelectedType;

        public static void SetMainModel(SelectWindowViewModel mainViewModel)
        {
            _selectWindowViewModel = mainViewModel;
        }
        public static void ResetTypes()
        {
            _selectWindowViewModel?.ResetRailingTypes();
        }
        /// <summary>
        /// GetRailingId, IsBound, SetIsSomethingSelected, GetOptions and CloseView need a view
        /// model to be set first; GetOptions and GetRailingId also need a selected type.
        /// </summary>
        public static ElementId GetRailingId()
        {
            return _selectWindowViewModel.SelectedType.Id;
        }
        public static bool IsBound()
        {
            return _selectWindowViewModel.IsChain;
        }
        public static void SetIsSomethingSelected(bool value)
        {
            _selectWindowViewModel.IsSomethingSelected = value;
        }
        public static ViewInitialOptions GetOptions()
        {
            return new ViewInitialOptions(
              _selectWindowViewModel.IsChain,
              _selectWindowViewModel.SelectedType.Id,
              _selectWindowViewModel.Option,
              _selectWindowViewModel.IsBoundActive
            );
        }
        public static SelectWindowViewModel GetViewModel()
        {
            return _selectWindowViewModel;
        }
        public static void CloseView()
        {
            _selectWindowViewModel.CloseView();
        }
        public static void SetViewModel(System.Windows.Window view, UIApplication uiapp)
        {
            SetSelectWindowModel(uiapp);
            view.DataContext = _selectWindowViewModel;
            // The view model is reused across windows, so each call adds a close handler for the
            // window passed in.
            _selectWindowViewModel.OnRequestClose += (sender, args) => view.Close();
        }
        private static void SetSelectWindowModel(UIApplication uiapp)
        {
            // An existing model is kept, so the stored settings are read only on the first call
            // after start or after Reset.
            if (_selectWindowViewModel != null)
            {
                return;
            }

            var lastViewInitialOptions = StorageViewSettings.Get(uiapp.ActiveUIDocument.Document);
            _selectWindowViewModel = new SelectWindowViewModel(uiapp, lastViewInitialOptions);
        }
        public static void Reset()
        {
            _selectWindowViewModel = null;
        }
    }
}
