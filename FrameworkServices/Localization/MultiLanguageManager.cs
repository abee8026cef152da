// The maker's hidden-string accessor that the topography tool's updaters read their names and ids
// through: the encrypted strings are not shipped, so each key comes back as text.
namespace FrameworkServices.Localization
{
    internal static class MultiLanguageManager
    {
        internal static string Resolve(int key) => "#" + key;
    }
}
