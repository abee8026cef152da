/// <summary>
/// Refreshable host whose only state is the colour-scheme public manager.
/// </summary>
internal sealed class ColorSchemeHost : IRefreshable
{
    private ColorAnalyseCommonSchemas.PublicClassesNS.ColorSchemePublicManagerProviderNS.IColorSchemePublicManager publicManager;

}
