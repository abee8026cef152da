internal sealed partial class SelectionViewModelFactory : IElementSettings
{
    /// <summary>
    /// One SelectionViewModel per factory instance. It is not readonly, so it can be replaced
    /// later.
    /// </summary>
    private SelectionViewModel viewModel;
}
