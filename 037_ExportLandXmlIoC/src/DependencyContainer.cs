using ExportLandXmlIoC.Entities;
using ExportLandXmlIoC.Entities.CurrentStateNS;
using Unity;
namespace ExportLandXmlIoC; // the export's own classes: other parts hold global classes of the same names

/// <summary>
/// The export's services, one of each per process: the window, its view model and the controller share one window state,
/// and the start prepares the same element source, localizer, key hook and version reader that the controller uses.
/// </summary>
internal sealed partial class DependencyContainer
{
    public static T Resolve<T>() => _instance.Value._container.Resolve<T>();

    public static ICurrentState GetCurrentState() => Resolve<ICurrentState>();

    public static IStartupHandler GetMasterHost() => Resolve<IStartupHandler>();

    public static IElementCreator GetShapeCreator() => Resolve<IElementCreator>();

    public static ViewSetup GetHighlighter() => Resolve<ViewSetup>();

    private void RegisterTypes()
    {
        _container
            .RegisterSingleton<ICurrentState, CurrentState>()
            .RegisterSingleton<IStartupHandler, AppStartupHandler>()
            .RegisterSingleton<Pickers, ApplicationInitializer>()
            .RegisterSingleton<CommandBase, LandXmlSelectionController>()
            .RegisterSingleton<SelectionFilterProvider, ElementFilterProvider>()
            .RegisterSingleton<ElementSource, ReferenceCache>()
            .RegisterSingleton<PickItemFactory, EmptyExportConfig>()
            .RegisterSingleton<ViewSetup, DirectShapeUpdater>()
            .RegisterSingleton<IElementCreator, DirectShapeFactory>()
            .RegisterSingleton<ExportWorkerBase, LandXmlExporter>()
            .RegisterSingleton<SurfaceExporter, AlignmentExporter>()
            .RegisterSingleton<IRevitVersionDetector, RevitVersionReader>()
            .RegisterSingleton<ViewInitializer, KeyInterceptionHook>()
            .RegisterSingleton<ModelUpdater, GuidSetting>()
            .RegisterSingleton<ExportPathStore, LabelProvider>()
            .RegisterSingleton<Localizer, LocalizationProvider>();
    }
}
