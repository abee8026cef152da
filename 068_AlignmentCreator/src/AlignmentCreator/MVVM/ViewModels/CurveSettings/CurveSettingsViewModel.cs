/*
 * Edits a CurveSettings object through a modal window. EditInDialog loads the curve parameters
 * into the settings, keeps a clone as a snapshot, shows the window with a new view model and
 * returns a clone of the edited settings only if the user confirmed and something differs. Inside
 * the view model the selected curve-type item and CurrentCurveSettings.CurveType are kept in step:
 * selecting an item writes its type into the settings, and assigning settings reselects the
 * matching item. In EditInDialog the object initializer runs after the constructor, so the
 * constructor's Arc selection is written into the default settings, which are then replaced by the
 * caller's settings.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;
using AlignmentCreator.Common.Data.Entities;
using AlignmentCreator.Common.Data.Entities.CurveSettingsData;
using AlignmentCreator.MVVM.Views.UserControls.Windows;
using AlignmentCreator.Common.Data.Enums;

namespace AlignmentCreator.MVVM.ViewModels.CurveSettings
{
    using CurveSettings = global::AlignmentCreator.Common.Data.Entities.CurveSettings;

    /// <summary>
    /// Backs the curve settings window. The available curve types exclude Various, and the initial
    /// selection is Arc.
    /// </summary>
    public class CurveSettingsViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private CurveSettingsWindow _curveSettingsWindow;

        public CurveSettingsViewModel(Document doc, CurveSettingsWindow curveSettingsWindow)
        {
            _curveSettingsWindow = curveSettingsWindow;
            Document = doc;
            // The Select is an identity projection; the collection is new but holds the same item
            // objects.
            AssociatedCurveTypes = new ObservableCollection<AssociatedCurveTypeItem>
                (AllAssociatedCurveTypes.CurveTypes.Where(x => x.CurveType != AssociatedSpiralType.Various).Select(x => x));

            // If Arc is missing from the list, FirstOrDefault returns null, the setter
            // ignores it, and the settings keep their default curve type.
            SelectedCurveType = AssociatedCurveTypes?
                .FirstOrDefault(t => t.CurveType == AssociatedSpiralType.Arc);
        }

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private Document _document;
        /// <summary>
        /// Рабочий файл (документ)
        /// </summary>
        public Document Document
        {
            get => _document;
            set
            {
                _document = value;
                OnPropertyChanged();
            }
        }

        private ObservableCollection<AssociatedCurveTypeItem> _associatedCurveTypes = new ObservableCollection<AssociatedCurveTypeItem>();
        public ObservableCollection<AssociatedCurveTypeItem> AssociatedCurveTypes
        {
            get => _associatedCurveTypes;
            set
            {
                _associatedCurveTypes = value;
                OnPropertyChanged();
            }
        }

        private CurveSettings _curveSettings = new CurveSettings();
        public CurveSettings CurrentCurveSettings
        {
            get
            {
                return _curveSettings;
            }
            set
            {
                // Assignments are ignored when no window was given to the constructor.
                if (_curveSettingsWindow == null)
                    return;

                _curveSettings = value;
                // If the new settings' CurveType is missing from the list, FirstOrDefault yields
                // null, the setter ignores it, and the previous item stays selected while the
                // settings keep their own type.
                SelectedCurveType = AssociatedCurveTypes?
                    .FirstOrDefault(t => t.CurveType == value.CurveType);

                OnPropertyChanged();
            }
        }

        private AssociatedCurveTypeItem _selectedItem;
        public AssociatedCurveTypeItem SelectedCurveType
        {
            get
            {
                return _selectedItem;
            }
            set
            {
                // Null is ignored, so the selection cannot be cleared; a non-null item writes its
                // type into the current settings object, which in EditInDialog is the caller's own
                // instance.
                if (value != null)
                {
                    _selectedItem = value;
                    CurrentCurveSettings.CurveType = value.CurveType;
                    OnPropertyChanged();
                }
            }
        }

        public CurveSettings GetCurveSettings()
        {
            // Returns a clone, so later edits through the view model do not reach the result; null
            // settings give new default settings.
            return CurrentCurveSettings?.Clone() ?? new CurveSettings();
        }

        /// <summary>
        /// Opens the dialog on the curve of the given parameters (loaded into settings first);
        /// returns the settings chosen, or null when the dialog is cancelled or nothing changed.
        /// </summary>
        public static CurveSettings EditInDialog(Document document, CurveSettings settings, AlignmentCreator.Common.Modes.Core.CurveParameters parameters, bool isTypeEditable = true)
        {
            // Settings are overwritten from the parameters before the snapshot, so the later
            // comparison sees only changes made in the dialog.
            settings.CurveType = parameters.CurveType;
            settings.SpiralInLength = parameters.TransitionCreationOptions.SpiralLengthIn;
            settings.CurveRadius = parameters.TransitionCreationOptions.Radius;
            settings.SpiralOutLength = parameters.TransitionCreationOptions.SpiralLengthOut;
            var previous = settings.Clone();
            // The UIDocument wrapper supplies the application object the window constructor needs.
            var window = new CurveSettingsWindow(new Autodesk.Revit.UI.UIDocument(document).Application);
            var viewModel = new CurveSettingsViewModel(document, window) { IsEnabledTypeCombobox = isTypeEditable, CurrentCurveSettings = settings };
            window.DataContext = viewModel;
            window.ShowDialog();
            if (!window.IsOk) return null;
            var chosen = viewModel.GetCurveSettings();
            // The result is null when the returned clone equals the snapshot under
            // CurveSettings.Equals.
            return previous.Equals(chosen) ? null : chosen;
        }

        private bool _isEnabledTypeCombobox = true;
        public bool IsEnabledTypeCombobox
        {
            get => _isEnabledTypeCombobox;
            set
            {
                _isEnabledTypeCombobox = value;
                OnPropertyChanged();
            }
        }
    }
}
