using System.ComponentModel;

namespace PlantingAreaSchedule; // the planting area schedule's own classes: other parts hold global classes of the same names

internal sealed partial class CategoryFilterViewModel : INotifyPropertyChanged
{
    #region Fields

    /// <summary>
    /// Text shown for the chosen categories; setting it raises PropertyChanged so the dialog
    /// refreshes.
    /// </summary>
    private string _CategoriesText;            
        
    #endregion

    public event PropertyChangedEventHandler PropertyChanged;

    #region Commands

    public GenericRelayCommand<ICommandRunner> OkCommand
    {
        get
        {
            return new GenericRelayCommand<ICommandRunner>(OnOk);
        }
    }

    #endregion

    public string CategoriesText
    {
        get => _CategoriesText;
        set
        {
            _CategoriesText = value;
            OnPropertyChanged();
        }
    }
}
