using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using System.Diagnostics;
using System.Reflection;
using System.Resources;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.CodeDom.Compiler;

[StandardModule]
[HideModuleName]
[DebuggerNonUserCode]
[GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
internal sealed partial class ResourceStrings
{
    private static ResourceManager resourceMan;
    private static CultureInfo resourceCulture;

    internal static ResourceManager GetResourceManager()
    {
        if (object.ReferenceEquals(ResourceStrings.resourceMan, null))
        {
            ResourceManager _temp_resourceMan = new ResourceManager("NordeZa_2022.Resources", typeof(ResourceStrings).Assembly);
            ResourceStrings.resourceMan = _temp_resourceMan;
        }

        return ResourceStrings.resourceMan;
    }

    internal static CultureInfo GetCulture()
    {
        return ResourceStrings.resourceCulture;
    }

    internal static void SetCulture(CultureInfo value)
    {
        ResourceStrings.resourceCulture = value;
    }
}
