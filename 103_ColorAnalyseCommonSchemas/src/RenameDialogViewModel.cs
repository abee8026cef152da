/*
 * View model for a name dialog whose title and layout depend on the conflict case it is opened
 * for. The constructor picks a localised title, shows the previous-name field only for Rename, and
 * fills both the old and the new name with the given name. OkCommand and CancelCommand both run
 * the refresh command passed to them, but only Ok marks the dialog as confirmed, which IsOkClicked
 * then reports.
 */
using ColorAnalyseCommonSchemas.Entities.RevitWindowsNS;
using System;
using ColorAnalyseCommonSchemas.Entities.MultilangManagerNS;
using static ColorAnalyseCommonSchemas.Entities.MultilangManagerNS.MultiLangKey;
using System.ComponentModel;
using System.Windows;
using ColorAnalyseCommonSchemas.IoCContainerNS;

internal sealed class RenameDialogViewModel : INotifyPropertyChanged
{
    private bool _isChecked;
    private string _previousText;
    private string _newName;
    private string _title;
    private Visibility _previousTextVisibility;
    public RenameDialogViewModel(string systName, NameConflictAction caseToShow)
    {
        Title = GetTitle(caseToShow);
        PreviousTextVisibility = caseToShow.Equals(NameConflictAction.Rename) ? Visibility.Visible : Visibility.Collapsed;
        PreviousText = systName;
        NewName = systName;
        _isChecked = false;
    }
    public event PropertyChangedEventHandler PropertyChanged;
    protected void RaisePropertyChanged(string propName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propName));
    }
    public bool IsOkClicked()
    {
        return _isChecked;
    }
    private string GetTitle(NameConflictAction caseToShow)
    {
        var msg = CaseToShowToMultiLang(caseToShow);
        // The provider is resolved from the container on each call, so the container must be set
        // up before this view model is built.
        var multilangProvider = IoCContainer.ResolveMain<IMultilangProvider>();
        return multilangProvider.GetText(msg);
    }
    private MultiLangKey CaseToShowToMultiLang(NameConflictAction caseToShow)
    {
        switch (caseToShow)
        {
            case NameConflictAction.Rename:
                return TitleRename;
            case NameConflictAction.Duplicate:
                return TitleName;
            default:
                // Any case other than Rename or Duplicate throws, so the constructor fails for it.
                throw new ArgumentOutOfRangeException(nameof(caseToShow), caseToShow, null);
        }
    }
    public string PreviousText
    {
        get => _previousText;
        set
        {
          _previousText = value;
            RaisePropertyChanged(nameof(_title));
        }
    }
    public string NewName
    {
        get => _newName;
        set
        {
            _newName = value;
            RaisePropertyChanged(nameof(_newName));
        }
    }
    /// <summary>
    /// Each read of these properties builds a new command object.
    /// </summary>
    public RelayCommand<IRefreshCommand> CancelCommand => new RelayCommand<IRefreshCommand>(Cancel);
    public RelayCommand<IRefreshCommand> OkCommand => new RelayCommand<IRefreshCommand>(Ok);
    private void Ok(IRefreshCommand obj)
    {
        obj?.Execute();
        // The flag is set only after the refresh command runs, so if that command throws, the
        // dialog is not marked as confirmed.
        _isChecked = true;
    }
    private void Cancel(IRefreshCommand obj)
    {
        obj?.Execute();
    }
    public string Title
    {
        get => _title;
        set
        {
            _title = value;
            RaisePropertyChanged(nameof(_title));
        }
    }
    public Visibility PreviousTextVisibility
    {
        get => _previousTextVisibility;
        set
        {
            _previousTextVisibility = value;
            RaisePropertyChanged(nameof(_previousTextVisibility));
        }
    }
}
