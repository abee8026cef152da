namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names
/// <summary>
/// Refreshable host whose only state is the colour-scheme public manager.
/// </summary>
internal sealed class ColorSchemeHost : IRefreshable
{
    private ColorAnalyseCommonSchemas.PublicClassesNS.ColorSchemePublicManagerProviderNS.IColorSchemePublicManager publicManager;

}
