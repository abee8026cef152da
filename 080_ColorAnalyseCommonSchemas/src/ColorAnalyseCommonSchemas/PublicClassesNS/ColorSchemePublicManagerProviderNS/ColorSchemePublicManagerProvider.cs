/*
 * Hands out a new ColorSchemePublicManager on every call, built directly rather than resolved from
 * the container.
 */
namespace ColorAnalyseCommonSchemas.PublicClassesNS.ColorSchemePublicManagerProviderNS {
    public static class ColorSchemePublicManagerProvider {
        public static IColorSchemePublicManager GetInstance() {
            return new ColorSchemePublicManager();
        }
    }
}
