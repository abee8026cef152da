/*
 * Drives a warning dialog. The constructor resolves the translator from the IoC container once and
 * fills the title, the formatted message inlines, both button labels and the checkbox label. The
 * OK and Cancel commands route to ExecuteAllowEditCommand and ExecuteCancelCommand. The checkbox
 * starts unchecked and _isConfirmed starts false.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Documents;
using ColorAnalyseCommonSchemas.Entities.MultilangManagerNS;
using ColorAnalyseCommonSchemas.Entities.RevitWindowsNS;
using ColorAnalyseCommonSchemas.IoCContainerNS;


internal sealed partial class SaveChoiceDialogViewModel : INotifyPropertyChanged
{
    #region Fields

    private string _okButtonText;
    private string _cancelButtonText;
    private string _checkBoxText;
    private bool _isChecked;
    private bool _isConfirmed;
    private ObservableCollection<Inline> _inlineCollection;
    private string _windowTitle;

    #endregion

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// The same translator is passed to GenerateInlineCollection, so the message and the labels are
    /// translated by one instance. These property sets raise PropertyChanged before any handler can
    /// be attached.
    /// </summary>
    public SaveChoiceDialogViewModel()
    {
        var rM = IoCContainer.ResolveMain<IMultilangTranslator>();
        WindowTitle = rM.Translate(MultiLangKey.WarningTitle);

        InlineCollection = GenerateInlineCollection(rM);
        // The OK label is taken from the BtnUseViewTemplate key.
        OkButtonText = rM.Translate(MultiLangKey.BtnUseViewTemplate);
        CancelButtonText = rM.Translate(MultiLangKey.BtnCancel);
        CheckBoxText = rM.Translate(MultiLangKey.MsgSaveChoice);
        IsChecked = false;
        // The field is set directly, so no change notification is raised for it.
        _isConfirmed = false;
    }

    #region Commands

    /// <summary>
    /// Each read builds a new RelayCommand around the same handler, so two reads return two
    /// distinct command objects.
    /// </summary>
    public RelayCommand<IExecutable> OkCommand
    {
        get { return new RelayCommand<IExecutable>(ExecuteAllowEditCommand); }
    }

    public RelayCommand<IExecutable> CancelCommand
    {
        get { return new RelayCommand<IExecutable>(ExecuteCancelCommand); }
    }

    #endregion

    #region Properties

    public string OkButtonText
    {
        get => _okButtonText;
        set
        {
            _okButtonText = value;
            OnPropertyChanged();
        }
    }

    public string CancelButtonText
    {
        get => _cancelButtonText;
        set
        {
            _cancelButtonText = value;
            OnPropertyChanged();
        }
    }

    public string CheckBoxText
    {
        get => _checkBoxText;
        set
        {
            _checkBoxText = value;
            OnPropertyChanged();
        }
    }

    public bool IsChecked // Property to hold the state of the checkbox
    {
        get => _isChecked;
        set
        {
            _isChecked = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Assigning a new collection raises PropertyChanged here. Adding or removing inlines in the
    /// existing collection is reported by the ObservableCollection itself.
    /// </summary>
    public ObservableCollection<Inline> InlineCollection
    {
        get => _inlineCollection;
        set
        {
            _inlineCollection = value;
            OnPropertyChanged();
        }
    }

    public string WindowTitle
    {
        get => _windowTitle;
        set
        {
            _windowTitle = value;
            OnPropertyChanged();
        }
    }

    #endregion
}
