internal sealed partial class ColorSchemeCreator : IEnabledCheck
{
}
