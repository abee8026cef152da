/*
 * View model behind the highlight toggle: its setter checks the settings view model's dirty flag,
 * may refuse the request with a dialog, then tells the settings host to highlight or unhighlight
 * and notifies the view.
 */
using System.ComponentModel;
using Autodesk.Revit.UI;
using DisperseElementsNew.MVVM;

internal sealed partial class HighlightViewModel : INotifyPropertyChanged
{
    private ProfileSettingsViewModel _settingsViewModel;
    private bool _isHighlight = false;

    public HighlightViewModel(ProfileSettingsViewModel settingsViewModel)
    {
        _settingsViewModel = settingsViewModel;
        CreateNewCommand = new RelayCommand(CreateNew, null);
    }

    public event PropertyChangedEventHandler PropertyChanged;

    public bool IsHighlight
    {
        get => _isHighlight;
        set
        {
            // A missing settings view model yields null, which GetValueOrDefault treats as false,
            // so the dialog branch runs.
            bool? isHostDirty = _settingsViewModel?.isHostDirty;
            if (!isHostDirty.GetValueOrDefault())
            {
                AppState.MainWindow?.Disable();
                TaskDialog.Show(
                    LocalizationStrings.GetString(StringTable.Get(-364301662)),
                    LocalizationStrings.GetString(StringTable.Get(-364304845)));
                AppState.MainWindow?.Enable();
                // Forces the toggle off; the host is then unhighlighted, and the notification
                // below pushes false back to the view.
                value = false;
            }

            _isHighlight = value;
            if (_isHighlight)
                _settingsViewModel?.settingsHost?.Highlight();
            else
                _settingsViewModel?.settingsHost?.Unhighlight();

            OnPropertyChanged(StringTable.Get(-364304409));
        }
    }

    public RelayCommand CreateNewCommand { get; set; }
}
