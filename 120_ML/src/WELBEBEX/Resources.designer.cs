using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Globalization;
using System.Resources;

namespace WELBEBEX;

/// <summary>
/// Строго типизированный класс ресурсов для поиска строк.
/// </summary>
[GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
[DebuggerNonUserCode]
internal sealed class Resources
{
    private static ResourceManager _resourceManager;
    private static CultureInfo _culture;

    internal Resources()
    {
    }

    /// <summary>
    /// Возвращает кэшированный экземпляр ResourceManager.
    /// </summary>
    internal static ResourceManager ResourceManager
    {
        get
        {
            if (_resourceManager == null)
            {
                _resourceManager = new ResourceManager("WELBEBEX.ClassHomeTask.WELBEBEX", typeof(Resources).Assembly);
            }

            return _resourceManager;
        }
    }

    /// <summary>
    /// Культура, используемая при поиске ресурсов.
    /// </summary>
    internal static CultureInfo Culture
    {
        get { return _culture; }
        set { _culture = value; }
    }

    internal static string Value01 => ResourceManager.GetString("Value01", _culture);

    /// <summary>
    /// Идентификатор схемы хранилища данных разрезов.
    /// </summary>
    internal static string CrossLineSchemaId => ResourceManager.GetString("CrossLineSchemaId", _culture);

    internal static string Value03 => ResourceManager.GetString("Value03", _culture);

    internal static string Value04 => ResourceManager.GetString("Value04", _culture);

    internal static string Value05 => ResourceManager.GetString("Value05", _culture);

    internal static string Value06 => ResourceManager.GetString("Value06", _culture);

    internal static string Value07 => ResourceManager.GetString("Value07", _culture);

    internal static string Value08 => ResourceManager.GetString("Value08", _culture);

    internal static string Value09 => ResourceManager.GetString("Value09", _culture);

    internal static string Value10 => ResourceManager.GetString("Value10", _culture);

    internal static string Value11 => ResourceManager.GetString("Value11", _culture);

    /// <summary>
    /// Идентификатор схемы хранилища данных линий.
    /// </summary>
    internal static string CurveSchemaId => ResourceManager.GetString("CurveSchemaId", _culture);

    internal static string Value13 => ResourceManager.GetString("Value13", _culture);
}
