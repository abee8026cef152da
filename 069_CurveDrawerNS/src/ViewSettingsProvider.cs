internal sealed partial class ViewSettingsProvider : ISelectionFilterFactory
{
}
