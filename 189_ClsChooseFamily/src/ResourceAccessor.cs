/*
 * Lazily creates and caches one ResourceManager for this assembly. GetIcon looks up its icon with
 * the culture set through SetResourceCulture, and a null culture means the current UI culture.
 */
using System.Drawing;
using System.Globalization;
using System.Resources;

internal static class ResourceAccessor
{
    private static ResourceManager resourceMan;
    private static CultureInfo resourceCulture;

    internal static ResourceManager GetResourceManager()
    {
        if (ReferenceEquals(resourceMan, null))
        {
            resourceMan = new ResourceManager("", typeof(ResourceAccessor).Assembly);
        }
        return resourceMan;
    }

    internal static CultureInfo GetResourceCulture()
    {
        return resourceCulture;
    }

    internal static void SetResourceCulture(CultureInfo culture)
    {
        resourceCulture = culture;
    }

    internal static Icon GetIcon()
    {
        return (Icon)GetResourceManager().GetObject("", resourceCulture);
    }
}
