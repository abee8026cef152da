using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Globalization;
using System.Resources;

namespace RevitLegendGenerator; // the legend generator's own resource accessor: other parts hold global classes of the same name

[GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
[DebuggerNonUserCode]
internal sealed class LocalizedStrings
{
    private static ResourceManager _resourceManager;
    private static CultureInfo _culture;

    internal LocalizedStrings()
    {
    }

    internal static ResourceManager GetResourceManager()
    {
        if (_resourceManager == null)
        {
            _resourceManager = new ResourceManager("RevitLegendGenerator.Properties.Resources", typeof(LocalizedStrings).Assembly);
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

    internal static string HeightParameterName()
    {
        return GetResourceManager().GetString("RevitLegendGenerator_ThumbnailHeightName", _culture);
    }

    internal static string WidthGapParameterName()
    {
        return GetResourceManager().GetString("RevitLegendGenerator_ColumnWidthName", _culture);
    }

    internal static string HeightGapParameterName()
    {
        return GetResourceManager().GetString("RevitLegendGenerator_RowHeightName", _culture);
    }

    internal static string WidthParameterName()
    {
        return GetResourceManager().GetString("RevitLegendGenerator_ThumbnailWidthName", _culture);
    }

    internal static string LegendNamePrefix()
    {
        return GetResourceManager().GetString("RevitLegendGenerator_SymbolNamePrefix", _culture);
    }
}
