using Autodesk.Revit.UI;
using ResultingSurfaceIoC.Services;
using UltimateTopographyEditTool.Entities.CommonToolsNS.PressKeyNS;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

/// <summary>
/// The container's ways in: the one instance, the start of the tool's facade, and the shared services that the
/// geometry classes ask for by themselves (the id counter, the line factory).
/// </summary>
internal sealed partial class DependencyContainer
{
    public static DependencyContainer GetInstance() => lazy.Value;

    public static ILineFactory RevitLineCreator => GetLineFactory();

    public static ICounterService GetCounter() => _counterService ?? (_counterService = lazy.Value.Resolve<ICounterService>());

    public static ILineFactory GetLineFactory() => lazy.Value.Resolve<ILineFactory>();

    public static ITriangleBuilder GetTriangleBuilder() => lazy.Value.Resolve<ITriangleBuilder>();

    public static ILineLoopGrouper GetLineLoopGrouper() => lazy.Value.Resolve<ILineLoopGrouper>();

    public static GeometryHelper GetGeometryHelper() => lazy.Value.Resolve<GeometryHelper>();

    public static ILineOffsetter GetLineOffsetter() => lazy.Value.Resolve<ILineOffsetter>();

    public static ITranslator GetTranslator() => lazy.Value.Resolve<ITranslator>();

    public static IUnitFormatter GetUnitFormatter() => lazy.Value.Resolve<IUnitFormatter>();

    public static IResultApplier GetResultApplier() => lazy.Value.Resolve<IResultApplier>();

    public static IPressKey GetPressKey() => lazy.Value.Resolve<IPressKey>();

    public static ICacheReset GetCacheReset() => lazy.Value.Resolve<ICacheReset>();

    public void OnStartUp(UIControlledApplication application, bool isCodeCalled) =>
        Resolve<IRevitApplicationFacade>().OnStartUp(application, isCodeCalled);

    /// <summary>
    /// The triangle filter of the priority (named registrations); null for a priority with none.
    /// </summary>
    public static ITriangleFilter GetTriangleFilter(Priority priority) => priority switch
    {
        Priority.Main => lazy.Value.Resolve<ITriangleFilter>(ResourceStrings.GetString(81267461)),
        Priority.Fallback => lazy.Value.Resolve<ITriangleFilter>(ResourceStrings.GetString(81267505)),
        _ => null
    };

    /// <summary>
    /// The triangle normalizer of the priority: the default registration first, then the named one.
    /// </summary>
    public static ITriangleNormalizer GetTriangleNormalizer(Priority priority) => priority switch
    {
        Priority.Main => lazy.Value.Resolve<ITriangleNormalizer>(),
        Priority.Fallback => lazy.Value.Resolve<ITriangleNormalizer>(ResourceStrings.GetString(81267505)),
        _ => null
    };
}
