/*
 * Keeps one shared MainViewModel in a static field and offers static getters and setters that pass
 * through to its flags and wall count. SetViewModel, or the property setter, must run before any
 * other call, because each accessor reads and writes through the field directly. Every caller
 * shares the same instance, so a value set from one place is what every later Get returns.
 */
using Autodesk.Revit.DB;

namespace VALRARO.MVVM.VM
{
    public class ViewModelManager
    {
        /// <summary>
        /// Replacing this reference sends every later Set or Get call to the new view model.
        /// </summary>
        private static MainViewModel _mainViewModel;

        public static MainViewModel MainViewModel { get => _mainViewModel; set => _mainViewModel = value; }

        public static void SetViewModel(MainViewModel mainViewModel)
        {
            _mainViewModel = mainViewModel;
        }

        public static void SetOkEnabled(bool b)
        {
                _mainViewModel.IsOkEnabled = b;
        }
        public static void SetApply(bool b)
        {
                _mainViewModel.IsApply = b;
        }
        public static bool GetApply()
        {
            bool b = _mainViewModel.IsApply;
            return b;
        }

        public static bool GetCloseButton()
        {
            bool b = _mainViewModel.IsCloseButton;
            return b;
        }

        public static void SetWallsCount(int count)
        {
           _mainViewModel.SelectedWallsCount = count;
        }

        /// <summary>
        /// The argument is stored as PickWallsMode, and GetPickMode reads back that same flag.
        /// </summary>
        public static void SetPickMode(bool needToSelectWalls)
        {
            _mainViewModel.PickWallsMode = needToSelectWalls;
        }
        public static bool GetPickMode()
        {
            bool needToSelectWalls = _mainViewModel.PickWallsMode;
            return needToSelectWalls;
        }

    }
}
