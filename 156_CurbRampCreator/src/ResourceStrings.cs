using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Globalization;
using System.Resources;

namespace CurbRampCreator; // the curb ramp tool's own classes: other parts hold global classes of the same names

[GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
[DebuggerNonUserCode]
internal sealed class ResourceStrings
{
    private static ResourceManager _resourceManager;
    private static CultureInfo _resourceCulture;

    internal ResourceStrings()
    {
    }

    internal static ResourceManager GetResourceManager()
    {
        if (_resourceManager == null)
        {
            _resourceManager = new ResourceManager("", typeof(ResourceStrings).Assembly);
        }

        return _resourceManager;
    }

    internal static CultureInfo GetResourceCulture()
    {
        return _resourceCulture;
    }

    internal static void SetResourceCulture(CultureInfo culture)
    {
        _resourceCulture = culture;
    }

    internal static string GetResourceString01()
    {
        return GetResourceManager().GetString("", _resourceCulture);
    }

    internal static string GetResourceString02()
    {
        return GetResourceManager().GetString("", _resourceCulture);
    }

    internal static string GetResourceString03()
    {
        return GetResourceManager().GetString("", _resourceCulture);
    }

    internal static string GetResourceString04()
    {
        return GetResourceManager().GetString("", _resourceCulture);
    }

    internal static string GetResourceString05()
    {
        return GetResourceManager().GetString("", _resourceCulture);
    }

    internal static string GetResourceString06()
    {
        return GetResourceManager().GetString("", _resourceCulture);
    }

    internal static string GetResourceString07()
    {
        return GetResourceManager().GetString("", _resourceCulture);
    }

    internal static string GetResourceString08()
    {
        return GetResourceManager().GetString("", _resourceCulture);
    }

    internal static string GetResourceString09()
    {
        return GetResourceManager().GetString("", _resourceCulture);
    }

    internal static string GetResourceString10()
    {
        return GetResourceManager().GetString("", _resourceCulture);
    }

    internal static string GetResourceString11()
    {
        return GetResourceManager().GetString("", _resourceCulture);
    }

    internal static string GetResourceString12()
    {
        return GetResourceManager().GetString("", _resourceCulture);
    }

    internal static string GetResourceString13()
    {
        return GetResourceManager().GetString("", _resourceCulture);
    }

    internal static string GetResourceString14()
    {
        return GetResourceManager().GetString("", _resourceCulture);
    }

    internal static string GetResourceString15()
    {
        return GetResourceManager().GetString("", _resourceCulture);
    }

    internal static string GetResourceString16()
    {
        return GetResourceManager().GetString("", _resourceCulture);
    }

    internal static string GetResourceString17()
    {
        return GetResourceManager().GetString("", _resourceCulture);
    }

    internal static string GetResourceString18()
    {
        return GetResourceManager().GetString("", _resourceCulture);
    }

    internal static string GetResourceString19()
    {
        return GetResourceManager().GetString("", _resourceCulture);
    }

    internal static string GetResourceString20()
    {
        return GetResourceManager().GetString("", _resourceCulture);
    }

    internal static string GetResourceString21()
    {
        return GetResourceManager().GetString("", _resourceCulture);
    }

    internal static string GetResourceString22()
    {
        return GetResourceManager().GetString("", _resourceCulture);
    }

    internal static string GetResourceString23()
    {
        return GetResourceManager().GetString("", _resourceCulture);
    }

    internal static string GetResourceString24()
    {
        return GetResourceManager().GetString("", _resourceCulture);
    }

    internal static string GetResourceString25()
    {
        return GetResourceManager().GetString("", _resourceCulture);
    }

    internal static string GetResourceString26()
    {
        return GetResourceManager().GetString("", _resourceCulture);
    }

    internal static string GetResourceString27()
    {
        return GetResourceManager().GetString("", _resourceCulture);
    }

    internal static string GetResourceString28()
    {
        return GetResourceManager().GetString("", _resourceCulture);
    }

    internal static string GetResourceString29()
    {
        return GetResourceManager().GetString("", _resourceCulture);
    }

    internal static string GetResourceString30()
    {
        return GetResourceManager().GetString("", _resourceCulture);
    }

    internal static string GetResourceString31()
    {
        return GetResourceManager().GetString("", _resourceCulture);
    }
}
