/*
 * Backs the edit-area panel. The view model keeps the document and profile settings, exposes
 * EditAreaCommand bound to ExecuteEditArea, and raises PropertyChanged so bound controls follow
 * IsAllowApply, IsSelectionActive and ButtonText.
 */
using Autodesk.Revit.DB;
using WizardPickObjects.MultiPickObject;
using System.ComponentModel;
using DisperseElementsNew.MVVM;

sealed partial class EditAreaViewModel : INotifyPropertyChanged
{
    #region Private fields

    private Document _doc;
    private RelayCommand _editAreaCommand;
    private bool _isAllowApply = true;
    private bool _areaEditIsActive = false;
    /// <summary>
    /// Translated once, when the view model is built.
    /// </summary>
    private string _buttonText = LocalizationStrings.Translate("Добавить область");

    private PickProcessor _pickProcessor;

    private ProfileSettingsViewModel _settings;

    private bool _autoScattering = false;

    #endregion

    public event PropertyChangedEventHandler PropertyChanged;


    public EditAreaViewModel(Document doc, ProfileSettingsViewModel settings)
    {
        _doc = doc;
        _settings = settings;
        // No second delegate is passed to the command.
        EditAreaCommand = new RelayCommand(ExecuteEditArea, null);
    }

    #region Public properties


    public RelayCommand EditAreaCommand
    {
        get => _editAreaCommand;
        set => _editAreaCommand = value;
    }

    public bool IsAllowApply
    {
        get => _isAllowApply;
        // Raises PropertyChanged on every assignment, even when the value is unchanged.
        set
        {
            _isAllowApply = value;
            OnPropertyChanged();
        }
    }

    public bool IsSelectionActive
    {
        get => _areaEditIsActive;
        set
        {
            _areaEditIsActive = value;
            // Setting the selection state also resets ButtonText, which raises its own
            // notification before this one.
            ButtonText = value
                ? LocalizationStrings.Translate("Добавить область")
                : LocalizationStrings.Translate("Добавить область");
            OnPropertyChanged();
        }
    }

    public string ButtonText
    {
        get => _buttonText;
        set
        {
            _buttonText = value;
            OnPropertyChanged();
        }
    }
    #endregion
}
