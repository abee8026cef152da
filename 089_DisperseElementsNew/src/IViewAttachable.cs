using System.Windows.Controls;

/// <summary>
/// Initialize is paired with binding a WPF view.
/// </summary>
internal interface IViewAttachable
{
    void Initialize();

    void AttachView(UserControl view);

    /// <summary>
    /// Whether the step handles the current mode of the window.
    /// </summary>
    bool CanExecute();

    void Start();
}
