using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Resources;

namespace CurbRampCreator; // the curb ramp tool's own classes: other parts hold global classes of the same names

[GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
[DebuggerNonUserCode]
internal sealed class Resources2
{
    private static ResourceManager _resourceManager;
    private static CultureInfo _culture;

    internal Resources2()
    {
    }

    internal static ResourceManager GetResourceManager()
    {
        bool isNotCreated = _resourceManager == null;
        if (isNotCreated)
        {
            ResourceManager resourceManager = new ResourceManager("CurbRampCreator.Properties.Resources2", typeof(Resources2).Assembly);
            _resourceManager = resourceManager;
        }
        return _resourceManager;
    }

    internal static CultureInfo GetCulture()
    {
        return _culture;
    }

    internal static void SetCulture(CultureInfo culture)
    {
        _culture = culture;
    }

    internal static Bitmap GetRampBitmap()
    {
        object resource = GetResourceManager().GetObject("RampImage", _culture);
        return (Bitmap)resource;
    }

    internal static Bitmap GetDirectionBitmap()
    {
        object resource = GetResourceManager().GetObject("DirectionImage", _culture);
        return (Bitmap)resource;
    }

    internal static Bitmap GetArrowBitmap()
    {
        object resource = GetResourceManager().GetObject("ArrowImage", _culture);
        return (Bitmap)resource;
    }

    internal static Icon GetAppIcon()
    {
        object resource = GetResourceManager().GetObject("AppIcon", _culture);
        return (Icon)resource;
    }
}
