/*
 * Returns a fresh PublicColorSchemeService on each call, created directly rather than through
 * IoCContainer.
 */
namespace ColorAnalyseCommonSchemas.PublicClassesNS.ColorSchemePublicManagerProviderNS
{
    public static class ColorSchemePublicManagerProvider
    {
        public static IColorSchemePublicManager GetInstance()
        {
            return new PublicColorSchemeService();
        }
    }
}
