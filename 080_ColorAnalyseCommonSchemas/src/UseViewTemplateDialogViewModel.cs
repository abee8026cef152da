/*
 * Drives a warning dialog whose message comes from the MsgUseViewTemplateForFloor key. The
 * constructor resolves the translator from the IoC container and translates the title, message and
 * both button labels. OK and Cancel route to ExecuteOkCommand and ExecuteCancelCommand, and
 * _isConfirmed starts false.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using ColorAnalyseCommonSchemas.Entities.MultilangManagerNS;
using ColorAnalyseCommonSchemas.Entities.RevitWindowsNS;
using ColorAnalyseCommonSchemas.IoCContainerNS;

internal sealed partial class UseViewTemplateDialogViewModel : INotifyPropertyChanged
{
    private string _mainText;
    private string _okButtonText;
    private string _cancelButtonText;
    private string _windowTitle;
    private bool _isConfirmed;

    public event PropertyChangedEventHandler PropertyChanged;

    public UseViewTemplateDialogViewModel()
    {
        var rM = IoCContainer.ResolveMain<IMultilangTranslator>();

        WindowTitle = rM.Translate(MultiLangKey.WarningTitle);

        MainText = rM.Translate(MultiLangKey.MsgUseViewTemplateForFloor);
        // The OK button is labelled from the MsgRunAnalysis key, not from a button key.
        OkButtonText = rM.Translate(MultiLangKey.MsgRunAnalysis);
        CancelButtonText = rM.Translate(MultiLangKey.BtnCancel);
        _isConfirmed = false;
    }

    #region Commands

    /// <summary>
    /// Each read builds a new RelayCommand around the same handler, so two reads return two
    /// distinct command objects.
    /// </summary>
    public RelayCommand<IExecutable> OkCommand
    {
        get { return new RelayCommand<IExecutable>(ExecuteOkCommand); }
    }

    public RelayCommand<IExecutable> CancelCommand
    {
        get { return new RelayCommand<IExecutable>(ExecuteCancelCommand); }
    }

    #endregion

    #region Properties

    /// <summary>
    /// Every set raises PropertyChanged, including during construction, before any handler is
    /// attached.
    /// </summary>
    public string MainText
    {
        get => _mainText;
        set
        {
            _mainText = value;
            OnPropertyChanged();
        }
    }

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

    public string WindowTitle
    {
        get => _windowTitle;
        set
        {
            _windowTitle = value;
            OnPropertyChanged();
        }
    }
    #endregion;
}
