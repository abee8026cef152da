using System.Drawing;
using System.Globalization;
using System.Resources;

[System.CodeDom.Compiler.GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
[System.Diagnostics.DebuggerNonUserCode]
internal sealed class LocalizedImages
{
    private static ResourceManager resourceMan;
    private static CultureInfo resourceCulture;

    internal LocalizedImages() { }

    internal static ResourceManager GetResourceManager()
    {
        if (resourceMan == null)
            resourceMan = new ResourceManager("AssemblyContentParameterSettings.LocalizedImages", typeof(LocalizedImages).Assembly);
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

    internal static Icon GetIcon()
    {
        object _obj = GetResourceManager().GetObject("Icon", resourceCulture);
        return (Icon)_obj;
    }
}
