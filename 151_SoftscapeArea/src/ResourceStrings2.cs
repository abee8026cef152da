namespace SoftscapeArea; // the tool's own global classes: other parts hold global classes of the same names
using System.Resources;
using System.Globalization;

[System.CodeDom.Compiler.GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
[System.Diagnostics.DebuggerNonUserCode]
internal sealed class ResourceStrings2
{
    private static ResourceManager resourceMan;
    private static CultureInfo resourceCulture;

    internal ResourceStrings2()
    {
    }

    internal static ResourceManager GetResourceManager()
    {
        if (resourceMan == null)
        {
            resourceMan = new ResourceManager(ResourceStrings.ahr(-1037882990), typeof(ResourceStrings2).Assembly);
        }
        return resourceMan;
    }

    internal static CultureInfo GetCulture()
    {
        return resourceCulture;
    }

    internal static void SetCulture(CultureInfo culture)
    {
        resourceCulture = culture;
    }

    internal static string ResourceString01()
    {
        return GetResourceManager().GetString(ResourceStrings.ahr(-1037884379), resourceCulture);
    }

    internal static string ResourceString02()
    {
        return GetResourceManager().GetString(ResourceStrings.ahr(-1037882993), resourceCulture);
    }

    internal static string ResourceString03()
    {
        return GetResourceManager().GetString(ResourceStrings.ahr(-1037884329), resourceCulture);
    }

    internal static string ResourceString04()
    {
        return GetResourceManager().GetString(ResourceStrings.ahr(-1037884394), resourceCulture);
    }

    internal static string ResourceString05()
    {
        return GetResourceManager().GetString(ResourceStrings.ahr(-1037883597), resourceCulture);
    }

    internal static string ResourceString06()
    {
        return GetResourceManager().GetString(ResourceStrings.ahr(-1037883009), resourceCulture);
    }

    internal static string ResourceString07()
    {
        return GetResourceManager().GetString(ResourceStrings.ahr(-1037883025), resourceCulture);
    }

    internal static string ResourceString08()
    {
        return GetResourceManager().GetString(ResourceStrings.ahr(-1037884177), resourceCulture);
    }

    internal static string ResourceString09()
    {
        return GetResourceManager().GetString(ResourceStrings.ahr(-1037883062), resourceCulture);
    }

    internal static string ResourceString10()
    {
        return GetResourceManager().GetString(ResourceStrings.ahr(-1037883229), resourceCulture);
    }

    internal static string ResourceString11()
    {
        return GetResourceManager().GetString(ResourceStrings.ahr(-1037883198), resourceCulture);
    }

    internal static string ResourceString12()
    {
        return GetResourceManager().GetString(ResourceStrings.ahr(-1037883351), resourceCulture);
    }

    internal static string ResourceString13()
    {
        return GetResourceManager().GetString(ResourceStrings.ahr(-1037883091), resourceCulture);
    }

    internal static string ResourceString14()
    {
        return GetResourceManager().GetString(ResourceStrings.ahr(-1037883127), resourceCulture);
    }

    internal static string ResourceString15()
    {
        return GetResourceManager().GetString(ResourceStrings.ahr(-1037883783), resourceCulture);
    }

    internal static string ResourceString16()
    {
        return GetResourceManager().GetString(ResourceStrings.ahr(-1037882890), resourceCulture);
    }

    internal static string ResourceString17()
    {
        return GetResourceManager().GetString(ResourceStrings.ahr(-1037882935), resourceCulture);
    }

    internal static string ResourceString18()
    {
        return GetResourceManager().GetString(ResourceStrings.ahr(-1037884357), resourceCulture);
    }

    internal static string ResourceString19()
    {
        return GetResourceManager().GetString(ResourceStrings.ahr(-1037879553), resourceCulture);
    }

    internal static string ResourceString20()
    {
        return GetResourceManager().GetString(ResourceStrings.ahr(-1037883908), resourceCulture);
    }

    internal static string ResourceString21()
    {
        return GetResourceManager().GetString(ResourceStrings.ahr(-1037879592), resourceCulture);
    }

    internal static string ResourceString22()
    {
        return GetResourceManager().GetString(ResourceStrings.ahr(-1037883478), resourceCulture);
    }

    internal static string ResourceString23()
    {
        return GetResourceManager().GetString(ResourceStrings.ahr(-1037883609), resourceCulture);
    }

    internal static string ResourceString24()
    {
        return GetResourceManager().GetString(ResourceStrings.ahr(-1037883404), resourceCulture);
    }

    internal static string ResourceString25()
    {
        return GetResourceManager().GetString(ResourceStrings.ahr(-1037884290), resourceCulture);
    }

    internal static string ResourceString26()
    {
        return GetResourceManager().GetString(ResourceStrings.ahr(-1037883735), resourceCulture);
    }

    internal static string ResourceString27()
    {
        return GetResourceManager().GetString(ResourceStrings.ahr(-1037883532), resourceCulture);
    }

    internal static string ResourceString28()
    {
        return GetResourceManager().GetString(ResourceStrings.ahr(-1037883497), resourceCulture);
    }

    internal static string ResourceString29()
    {
        return GetResourceManager().GetString(ResourceStrings.ahr(-1037879611), resourceCulture);
    }

    internal static string ResourceString30()
    {
        return GetResourceManager().GetString(ResourceStrings.ahr(-1037879645), resourceCulture);
    }

    internal static string ResourceString31()
    {
        return GetResourceManager().GetString(ResourceStrings.ahr(-1037879666), resourceCulture);
    }

    internal static string ResourceString32()
    {
        return GetResourceManager().GetString(ResourceStrings.ahr(-1037879692), resourceCulture);
    }

    internal static string ResourceString33()
    {
        return GetResourceManager().GetString(ResourceStrings.ahr(-1037879725), resourceCulture);
    }

    internal static string ResourceString34()
    {
        return GetResourceManager().GetString(ResourceStrings.ahr(-1037879746), resourceCulture);
    }

    internal static string ResourceString35()
    {
        return GetResourceManager().GetString(ResourceStrings.ahr(-1037879777), resourceCulture);
    }

    internal static string ResourceString36()
    {
        return GetResourceManager().GetString(ResourceStrings.ahr(-1037879300), resourceCulture);
    }

    internal static string ResourceString37()
    {
        return GetResourceManager().GetString(ResourceStrings.ahr(-1037879336), resourceCulture);
    }

    internal static string ResourceString38()
    {
        return GetResourceManager().GetString(ResourceStrings.ahr(-1037883881), resourceCulture);
    }

    internal static string ResourceString39()
    {
        return GetResourceManager().GetString(ResourceStrings.ahr(-1037883562), resourceCulture);
    }

    internal static string ResourceString40()
    {
        return GetResourceManager().GetString(ResourceStrings.ahr(-1037879355), resourceCulture);
    }

    internal static string ResourceString41()
    {
        return GetResourceManager().GetString(ResourceStrings.ahr(-1037879384), resourceCulture);
    }

    internal static string ResourceString42()
    {
        return GetResourceManager().GetString(ResourceStrings.ahr(-1037883634), resourceCulture);
    }

    internal static string ResourceString43()
    {
        return GetResourceManager().GetString(ResourceStrings.ahr(-1037879412), resourceCulture);
    }

    internal static string ResourceString44()
    {
        return GetResourceManager().GetString(ResourceStrings.ahr(-1037879442), resourceCulture);
    }

    internal static string ResourceString45()
    {
        return GetResourceManager().GetString(ResourceStrings.ahr(-1037879480), resourceCulture);
    }

    internal static string ResourceString46()
    {
        return GetResourceManager().GetString(ResourceStrings.ahr(-1037879500), resourceCulture);
    }

    internal static string ResourceString47()
    {
        return GetResourceManager().GetString(ResourceStrings.ahr(-1037879535), resourceCulture);
    }

    internal static string ResourceString48()
    {
        return GetResourceManager().GetString(ResourceStrings.ahr(-1037880079), resourceCulture);
    }
}
