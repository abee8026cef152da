/*
 * Backs a confirmation dialog whose title, message and button texts come from the multilanguage
 * provider when it is built. Each text setter raises PropertyChanged through a handler field that
 * subscriptions update lock-free. The OK command sets a result flag before running the view's
 * refresh command, and Cancel only runs that command. IsOkPressed reports the flag once the dialog
 * is done.
 */
using System;
using System.ComponentModel;
using System.Threading;
using ColorAnalyseCommonSchemas.Entities.MultilangManagerNS;

internal sealed class ConfirmDialogViewModel : INotifyPropertyChanged
{
    private PropertyChangedEventHandler? _handler;
    private string _mainText = null!;
    private string _okButtonText = null!;
    private string _cancelButtonText = null!;
    private string _windowTitle = null!;
    private bool _isDialogResultOk;


    public ConfirmDialogViewModel()
    {
        var multiLangManager = ColorAnalyseCommonSchemas.IoCContainerNS.IoCContainer.ResolveMain<IMultilangProvider>();
        WindowTitle = multiLangManager.GetText(MultiLangKey.WarningTitle);
        MainText = multiLangManager.GetText(MultiLangKey.MsgUseViewTemplateForFloor);
        OkButtonText = multiLangManager.GetText(MultiLangKey.MsgRunAnalysis);
        CancelButtonText = multiLangManager.GetText(MultiLangKey.BtnCancel);

        _isDialogResultOk = false;
    }


    /// <summary>
    /// Each accessor retries Delegate.Combine or Remove until CompareExchange finds _handler
    /// unchanged, so concurrent subscriptions are not lost.
    /// </summary>
    public event PropertyChangedEventHandler? PropertyChanged
    {
        add
        {
            PropertyChangedEventHandler? original;
            PropertyChangedEventHandler? newHandler;
            do
            {
                original = _handler;
                newHandler = (PropertyChangedEventHandler?)Delegate.Combine(original, value);

            } while (Interlocked.CompareExchange(ref _handler, newHandler, original) != original);
        }
        remove
        {
            PropertyChangedEventHandler? original;
            PropertyChangedEventHandler? newHandler;
            do
            {
                original = _handler;
                newHandler = (PropertyChangedEventHandler?)Delegate.Remove(original, value);

            } while (Interlocked.CompareExchange(ref _handler, newHandler, original) != original);
        }
    }

    private void RAiseProperyChanged(string propertyName)
    {
        // With no subscribers the handler is null and nothing is raised.
        _handler?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }


    /// <summary>
    /// Each read returns a new command instance bound to OkMethod.
    /// </summary>
    public ColorAnalyseCommonSchemas.Entities.RevitWindowsNS.RelayCommand<IRefreshCommand> OkCommand
    {
        get { return new ColorAnalyseCommonSchemas.Entities.RevitWindowsNS.RelayCommand<IRefreshCommand>(OkMethod); }
    }

    public ColorAnalyseCommonSchemas.Entities.RevitWindowsNS.RelayCommand<IRefreshCommand> CancelCommand
    {
        get { return new ColorAnalyseCommonSchemas.Entities.RevitWindowsNS.RelayCommand<IRefreshCommand>(CancelMethod); }
    }

    private void CancelMethod(IRefreshCommand view)
    {
        // Cancel leaves the flag false; a null view is ignored.
        view?.Execute();
    }

    private void OkMethod(IRefreshCommand view)
    {
        // The flag is set before Execute, so it already reads true when the view's command runs.
        _isDialogResultOk = true;

        view?.Execute();
    }

    public string MainText
    {
        get { return _mainText; }
        set
        {
            _mainText = value;
            RAiseProperyChanged("MainText");
        }
    }

    public string OkButtonText
    {
        get { return _okButtonText; }
        set
        {
            _okButtonText = value;
            RAiseProperyChanged("OkButtonText");
        }
    }

    public string CancelButtonText
    {
        get { return _cancelButtonText; }
        set
        {
            _cancelButtonText = value;
            RAiseProperyChanged("CancelButtonText");
        }
    }

    public string WindowTitle
    {
        get { return _windowTitle; }
        set
        {
            _windowTitle = value;
            RAiseProperyChanged("WindowTitle");
        }
    }

    /// <summary>
    /// Becomes true only through the OK command and never resets on this instance.
    /// </summary>
    public bool IsOkPressed()
    {
        return _isDialogResultOk;
    }
}
