/*
 * Backs a warning dialog that offers to switch the display style. The constructor fills every
 * bound text from the language provider and splits one message into plain text plus a trailing
 * hyperlink. The OK and Cancel commands receive the window's refresh hook and run it, and only OK
 * raises the flag that IsOkPressed reports. The caller reads that flag after the dialog closes.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows.Documents;
using ColorAnalyseCommonSchemas.Entities.MultilangManagerNS;
using ColorAnalyseCommonSchemas.Entities.RevitWindowsNS;
using ColorAnalyseCommonSchemas.IoCContainerNS;

internal sealed class DialogViewModel : INotifyPropertyChanged
{
    /// <summary>
    /// Becomes true only in Ok and is never reset, so a cancelled or closed dialog reports false.
    /// </summary>
    private bool canExecuteUpdate = false;
    private string okButtonText;
    private string cancelButtonText;
    private string checkBoxText;
    private bool isChecked;
    private ObservableCollection<Inline> inlineCollection;
    private string windowTitle;
    public event PropertyChangedEventHandler PropertyChanged;

    protected void OnPropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    public DialogViewModel()
    {
        var multiLangService = IoCContainer.ResolveMain<IMultilangProvider>();
        WindowTitle = multiLangService.GetText(MultiLangKey.WarningTitle);

        InlineCollection = CreateInlineCollection(multiLangService);
        OkButtonText = multiLangService.GetText(MultiLangKey.BtnUseViewTemplate);
        CancelButtonText = multiLangService.GetText(MultiLangKey.BtnCancel);
        CheckBoxText = multiLangService.GetText(MultiLangKey.MsgSaveChoice);
        IsChecked = false;
        canExecuteUpdate = false;
    }

    /// <summary>
    /// Each read of this property builds a new command instance, so a binding gets its own instance
    /// per evaluation.
    /// </summary>
    public RelayCommand<IRefreshCommand> OkCommand => new RelayCommand<IRefreshCommand>(Ok);

    public RelayCommand<IRefreshCommand> CancelCommand => new RelayCommand<IRefreshCommand>(Cancel);

    private void Cancel(IRefreshCommand window)
    {
        // The parameter is the window's refresh hook, and a null parameter simply skips it.
        window?.Execute();
    }

    private void Ok(IRefreshCommand window)
    {
        // The flag is set before Execute, so it is already true while the window's refresh runs.
        canExecuteUpdate = true;
        window?.Execute();
    }

    private ObservableCollection<Inline> CreateInlineCollection(IMultilangProvider multiLangService)
    {
        var inlineCollection = new ObservableCollection<Inline>();

        // Splits the message on spaces: every word but the last becomes plain text, and the last
        // word becomes the link text. For example, "Open the editor" gives the run "Open the " and
        // the link "editor". A one-word message gives a run of just a space.
        var strings = multiLangService.GetText(MultiLangKey.MsgChangeDisplayStyle).Split(' ').ToList();
        var head = strings.GetRange(0, strings.Count - 1);
        var headString = string.Join(" ", head);
        var tailString = strings.LastOrDefault();


        // The trailing space keeps the last plain word apart from the link text.
        inlineCollection.Add(new Run(headString + " "));

        var hyperlink = new Hyperlink();
        hyperlink.Inlines.Add(tailString);
        hyperlink.NavigateUri = new Uri(@"http://color-analyse.cn/#/learn/colorcandidatesEditor");
        // Navigation is handled here rather than by the hyperlink itself, which would not open
        // anything outside a navigation host.
        hyperlink.RequestNavigate += Hyperlink_RequestNavigate; ;

        inlineCollection.Add(hyperlink);


        return inlineCollection;
    }

    private void Hyperlink_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
    {
        // Opens the absolute URI through the shell, which means the default browser. Marking the
        // event handled stops further navigation handling.
        Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri) { UseShellExecute = true });
        e.Handled = true;
    }

    #region 界面绑定的属性

    public string OkButtonText
    {
        get => okButtonText;
        set
        {
            okButtonText = value;
            OnPropertyChanged(nameof(OkButtonText));
        }
    }

    public string CancelButtonText
    {
        get => cancelButtonText;
        set
        {
            cancelButtonText = value;
            OnPropertyChanged(nameof(CancelButtonText));
        }
    }

    public string CheckBoxText
    {
        get => checkBoxText;
        set
        {
            checkBoxText = value;
            OnPropertyChanged(nameof(CheckBoxText));
        }
    }

    public bool IsChecked
    {
        get => isChecked;
        set
        {
            isChecked = value;
            OnPropertyChanged(nameof(IsChecked));
        }
    }

    public ObservableCollection<Inline> InlineCollection
    {
        get => inlineCollection;
        set
        {
            inlineCollection = value;
            OnPropertyChanged(nameof(InlineCollection));
        }
    }

    public string WindowTitle
    {
        get => windowTitle;
        set
        {
            windowTitle = value;
            OnPropertyChanged(nameof(WindowTitle));
        }
    }




    #endregion

    /// <summary>
    /// True only if the OK command ran on this instance.
    /// </summary>
    public bool IsOkPressed()
    {
        return canExecuteUpdate;
    }
}
