using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Globalization;
using System.Resources;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

[StandardModule]
[GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
[DebuggerNonUserCode]
[HideModuleName]
internal sealed class ResourceStrings
{
    private static ResourceManager resourceManager;

    private static CultureInfo resourceCulture;

    internal static ResourceManager GetResourceManager()
    {
        if (object.ReferenceEquals(ResourceStrings.resourceManager, null))
        {
            ResourceStrings.resourceManager = new ResourceManager(StringResolver.GetString(657137707), typeof(ResourceStrings).Assembly);
        }

        return ResourceStrings.resourceManager;
    }

    internal static CultureInfo GetCulture()
    {
        return ResourceStrings.resourceCulture;
    }

    internal static void SetCulture(CultureInfo culture)
    {
        ResourceStrings.resourceCulture = culture;
    }
}
