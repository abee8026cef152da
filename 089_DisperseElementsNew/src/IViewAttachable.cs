using System.Windows.Controls;

/// <summary>
/// Initialize is paired with binding a WPF view.
/// </summary>
internal interface IViewAttachable
{
    void Initialize();

    void AttachView(UserControl view);
}
