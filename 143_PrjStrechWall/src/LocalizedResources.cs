/*
 * Serves resources from one lazily created ResourceManager bound to this assembly, with a culture
 * held in a static field that callers may set. GetWinIcon fetches its icon object through that
 * manager using that culture.
 */
using MultiLan;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Resources;
using System.Runtime.CompilerServices;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

[StandardModule, GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0"), DebuggerNonUserCode, HideModuleName]
internal sealed class LocalizedResources
{
    // Fields
    private static ResourceManager resourceManager;
    private static CultureInfo resourceCulture;

    // Properties
    internal static ResourceManager GetResourceManager()
    {
        // The manager is created on the first call and cached, so later calls reuse the same
        // instance.
        if (object.ReferenceEquals(LocalizedResources.resourceManager, null))
        {
            LocalizedResources.resourceManager = new ResourceManager(StringResolver.bu(1845481319), typeof(LocalizedResources).Assembly);
        }
        return LocalizedResources.resourceManager;
    }

    internal static CultureInfo GetResourceCulture()
    {
        return LocalizedResources.resourceCulture;
    }
    internal static void SetResourceCulture(CultureInfo value)
    {
        LocalizedResources.resourceCulture = value;
    }

    internal static Icon GetWinIcon()
    {
        // With a null culture the manager uses the current UI culture, and the cast throws if the
        // stored object is not an Icon.
        return (Icon) RuntimeHelpers.GetObjectValue(GetResourceManager().GetObject(StringResolver.bu(1845481324), LocalizedResources.resourceCulture));
    }
}
