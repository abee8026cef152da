/*
 * Builds one process-wide Unity container that maps the add-in's interfaces to concrete classes
 * and hands out instances of them. The container is created lazily on the first call to
 * ResolveMain or ApplicationFacade, and SetupContainer makes every registration before any resolve
 * can run. Each registration either shares one instance per container or builds a new one per
 * resolve. Unity fills constructor parameters from the same registrations, so resolving
 * IRevitFacade builds its whole object graph. Because the container sits behind a static field,
 * shared instances and the state they hold carry over from one command run to the next.
 */
using System;
using InsertCivilData.Entities.LinkFileManagerNS;
using InsertCivilData.Entities.LinkFileManagerNS.Storages.CrossSectionWithMaterialStorageNS;
using InsertCivilData.Entities.LinkFileManagerNS.Storages.LinkElementStorageNS;
using InsertCivilData.Entities.LinkFileManagerNS.Storages.LinkFileStorageNS;
using InsertCivilData.Entities.Views.ChangeMaterialViewNS;
using InsertCivilData.Entities.Views.ChangePathViewNS;
using InsertCivilData.Entities.Views.ExplodeViewNS;
using InsertCivilData.Entities.Views.ExternalCivilDataViewNS;
using InsertCivilData.Entities.Views.SetStationIntervalViewNS;
using InsertCivilData.Entities.CrossSectionMergerNS;
using InsertCivilData.Entities.CrossSectionSorterNS;
using InsertCivilData.Entities.DirectShapeCreatorNS;
using InsertCivilData.Entities.InitialSettingsStorageNS;
using InsertCivilData.Entities.LinkElementComparerNS;
using InsertCivilData.Entities.LinkFileImporterNS;
using InsertCivilData.Entities.LinkFileReloaderNS;
using InsertCivilData.Entities.MessagesManagerNS;
using InsertCivilData.Entities.MessagesManagerNS.FileDoesntContainValidDataNS;
using InsertCivilData.Entities.MessagesManagerNS.GapedRoadMessageNS;
using InsertCivilData.Entities.MessagesManagerNS.LinkFileWillBeDeletedMessageNS;
using InsertCivilData.Entities.RoadExploderNS;
using InsertCivilData.Entities.RoadExploderNS.SolidSorterNS;
using InsertCivilData.Entities.RoadwayCreatorNS;
using InsertCivilData.Entities.RoadwayStaCollectorNS;
using InsertCivilData.Entities.SolidCreatorNS;
using InsertCivilData.Services;
using InsertCivilData.Entities.TopoBordersDefinerNS;
using Unity;
using InsertCivilData.Entities.TopoExploderNS;
using InsertCivilData.Entities.TopoSplitByShortcutManagerNS;
using InsertCivilData.Entities.VisibleElementsReassignerNS;
using InsertCivilData.Entities.FiltersFactoryNS;
using Unity.Lifetime;
using InsertCivilData.Entities.CurveEndsMergerNS;
using InsertCivilData.Entities.CurrentStateNS;
using InsertCivilData.Entities.InterfaceManagerNS;
using InsertCivilData.Entities.LineComparerNS;
using InsertCivilData.Entities.ListBoxItemDeleterNS;
using InsertCivilData.Entities.PreviewCreatorNS;
using InsertCivilData.Entities.RectangleCreatorNS;
using InsertCivilData.Entities.ReturnEventNS;
using InsertCivilData.Entities.Storages.LinkElementMarkStorageNS;
using InsertCivilData.Entities.TopoBorderPointsComparerNS;
using InsertCivilData.Entities.SolidMaterialChangerNS;
using InsertCivilData.Entities.Updaters;
using InsertCivilData.Entities.Views.CivilElementViewNS.ViewModelFactoryNS;
using InsertCivilData.Entities.TopoExploderPostProcessorNS;
using InsertCivilData.Entities.Views.AddNewLinkFileViewNS;
using InsertCivilData.Entities.Views.CivilElementViewNS;
using InsertCivilData.Entities.Views.RenameVIewNS;
using InsertCivilData.Entities.PressKeyNS;
using InsertCivilData.Entities.ComboBoxItemsCollectorNS;
using InsertCivilData.Entities.ReBuilderNS;
using InsertCivilData.Entities.TopoInteriorPointsRemoverNS;
using InsertCivilData.Entities.UnitsConverter;
using InsertCivilData.Entities.XmlCoordinateTransformerNS;
using InsertCivilData.Entities.XmlNodeValuesExtractorNS;
using InsertCivilData.Entities.SynchronisationManagerNS;
using InsertCivilData.Entities.TopoExploderNS.TopoBordersModifierNS;
using InsertCivilData.Entities.SplitTopoFinishEventNS;
using InsertCivilData.Entities.EachTopoSplitEventNS;
using InsertCivilData.Entities.CoordinateTransformerNS;
using InsertCivilData.Entities.CrossSectionDeleterNS;
using InsertCivilData.Entities.MaterialChangerNS;
using InsertCivilData.Entities.ClickerNS;
using InsertCivilData.Entities.CrossSectionDuplicateRemoverNS;
using InsertCivilData.Entities.IdCounterNS;
using InsertCivilData.Entities.RevitAlignmentCreator.JSONFeatures.JSONCurveFactoryNS;
using InsertCivilData.Entities.LineFilletMasterNS;
using InsertCivilData.Entities.MainRevitEntitiesNS;
using InsertCivilData.Entities.MultilangManagerNS;
using InsertCivilData.Entities.RevitAlignmentCreator;
using InsertCivilData.Entities.ResourceFactoryNS;
using InsertCivilData.Entities.RoadwayCrossSectionCollectorNS;
using InsertCivilData.Entities.ViewItemsUnloaderNS;
using InsertCivilData.Entities.RTreeXYZComparerNS;
using InsertCivilData.Entities.SplitViewManagerNS;
using InsertCivilData.Entities.TopoBordersSorterNS;
using InsertCivilData.Entities.TopoExpanderNS;
using InsertCivilData.Entities.TopographyComparerNS;
using InsertCivilData.Entities.TopoExploderNS.TopoSplitterNS;
using InsertCivilData.Entities.TopoExploderNS.TopoSplitterNS.ShortcutManagerNS;
using InsertCivilData.Entities.TopoFromSetOfCurveLoopCreatorNS;
using InsertCivilData.Entities.VersionCheckerNS;
using InsertCivilData.Entities.SpiralManagerNS;
using InsertCivilData.Entities.StartNewDocumentEventNS;

namespace InsertCivilData.IoC;

/// <summary>
/// The private constructor and static members mean every resolve goes through the single
/// Lazy-created instance, so callers never see more than one container or more than one copy of a
/// shared registration.
/// </summary>
internal class IoCContainer
{
    /// <summary>
    /// Lazy with its default thread-safety mode runs the factory at most once, even if two threads
    /// reach it together. If the constructor or SetupContainer throws, Lazy caches that exception
    /// and rethrows it on every later access instead of retrying the setup, so one failed build
    /// stays failed while the static lives.
    /// </summary>
    private static readonly Lazy<IoCContainer> InstanceObj = new(() => new IoCContainer());
    /// <summary>
    /// Owned by this instance and never exposed; the lifetime manager of each registration in it
    /// decides whether a resolve returns a shared or a fresh object.
    /// </summary>
    private readonly IUnityContainer _container;

    /// <summary>
    /// Runs only once, through the Lazy factory, so the setup below happens once per static
    /// instance.
    /// </summary>
    private IoCContainer()
    {
        // The container must exist before SetupContainer, because the registration chain starts
        // from this field and would throw on null.
        _container = new UnityContainer();
        // Registration finishes inside the constructor, so by the time Lazy publishes the instance
        // every mapping is in place and no resolve can see a half-filled container.
        SetupContainer();
    }

    /// <summary>
    /// Generic entry for other code. The lifetime of the returned object follows its registration:
    /// a T registered with ContainerControlledLifetimeManager yields the same object on every call,
    /// while a transient T yields a new one each time. Asking for an interface with no mapping
    /// makes Unity throw a resolution error.
    /// </summary>
    public static T ResolveMain<T>() => InstanceObj.Value.Resolve<T>();

    /// <summary>
    /// Resolves on every access rather than caching the result, yet returns the same RevitFacade
    /// each time because IRevitFacade is registered with a container-controlled lifetime. The first
    /// access also triggers the whole container build.
    /// </summary>
    public static IRevitFacade ApplicationFacade => InstanceObj.Value.Resolve<IRevitFacade>();

    /// <summary>
    /// Kept private so outside code resolves only through the static members, which always go
    /// through the Lazy instance.
    /// </summary>
    private T Resolve<T>()
    {
        // Unity builds the requested type through its constructor and resolves each parameter from
        // the registrations below, recursively. A missing or failing mapping anywhere in that
        // chain fails the whole resolve, not only the inner dependency.
        return _container.Resolve<T>();
    }

    /// <summary>
    /// Maps each interface to the class Unity should build for it. RegisterType returns the
    /// container, which is what lets the calls chain in one expression. The order of the calls does
    /// not affect resolving, since nothing is resolved until all of them have run. Registering the
    /// same interface again without a name would keep only the later mapping.
    /// </summary>
    private void SetupContainer()
    {
        // ContainerControlledLifetimeManager keeps one instance for the container's life, so those
        // objects keep their fields between command runs. TransientLifetimeManager builds a fresh
        // object per resolve, but a transient injected into a shared object is created once with
        // it and then lives as long as that shared object. Changing a lifetime here therefore
        // changes which objects share state: moving ICrossSectionStorage to transient, for
        // example, would give each consumer its own storage instead of one common instance.
        _container
            .RegisterType<IAddNewLinkFileView, AddNewLinkFileView>(new ContainerControlledLifetimeManager())
            .RegisterType<IXmlNodeValuesExtractor, XmlNodeValuesExtractor>(new TransientLifetimeManager())
            .RegisterType<IExternalCivilDataView, ExternalCivilDataView>(new ContainerControlledLifetimeManager())
            .RegisterType<IChangeVisibilityView, ChangeVisibilityView>(new ContainerControlledLifetimeManager())
            .RegisterType<IXmlCoordinateTransformer, XmlCoordinateTransformer>(new ContainerControlledLifetimeManager())
            .RegisterType<ICurveEndsMerger, CurveEndMerger>(new TransientLifetimeManager())
            .RegisterType<ILineFilletMaster, LineFilletMaster>(new TransientLifetimeManager())
            .RegisterType<IDirectShapeCreator, DirectShapeCreator>(new ContainerControlledLifetimeManager())
            .RegisterType<ICrossSectionDuplicateRemover, CrossSectionDuplicateRemover>(new TransientLifetimeManager())
            .RegisterType<IIdCounter, IdCounter>(new ContainerControlledLifetimeManager())
            .RegisterType<ICrossSectionSorter, StationByStationSorterWithDoubleCheck>(new TransientLifetimeManager())
            .RegisterType<IRoadwayCreator, RoadwayCreator>(new TransientLifetimeManager())
            .RegisterType<ISolidCreator, StationToStationSolidCreator>(new TransientLifetimeManager())
            .RegisterType<ICrossSectionMerger, CrossSectionMerger>(new TransientLifetimeManager())
            .RegisterType<ILineComparer, LineComparer>(new TransientLifetimeManager())
            .RegisterType<ITopoFromSetOfCurveLoopCreator, TopoFromSetOfCurveLoopCreator>(new TransientLifetimeManager())
            .RegisterType<IRTreeXYZComparer, RTreeXYZComparer>(new TransientLifetimeManager())
            .RegisterType<IInitialSettingsStorage, InitialSettingsStorage>(new TransientLifetimeManager())
            .RegisterType<IRoadwayCrossSectionCollector, RoadwayCrossSectionCollector>(new TransientLifetimeManager())
            .RegisterType<ILinkFileManager, LinkFileManager>(new TransientLifetimeManager())
            .RegisterType<ILinkElementStorage, LinkElementStorage>(new TransientLifetimeManager())
            .RegisterType<ILinkFileStorage, LinkFileStorage>(new TransientLifetimeManager())
            .RegisterType<IPreviewCreator, PreviewCreator>(new ContainerControlledLifetimeManager())
            .RegisterType<ILinkElementMarkStorage, LinkElementMarkStorage>(new TransientLifetimeManager())
            .RegisterType<IFiltersFactory, FiltersFactory>(new TransientLifetimeManager())
            .RegisterType<IUpdatersManager, UpdatersManager>(new ContainerControlledLifetimeManager())
            .RegisterType<IRenameView, RenameView>(new TransientLifetimeManager())
            .RegisterType<IMessagesManager, MessagesManager>(new ContainerControlledLifetimeManager())
            .RegisterType<ICrossSectionStorage, CrossSectionStorage>(new ContainerControlledLifetimeManager())
            .RegisterType<IChangeMaterialView, ChangeMaterialView>(new ContainerControlledLifetimeManager())
            .RegisterType<IMaterialChanger, FamilyMaterialChanger>(new TransientLifetimeManager())
            .RegisterType<ISolidSorter, SolidSorter>(new TransientLifetimeManager())
            .RegisterType<IExploder, Exploder>(new TransientLifetimeManager())
            .RegisterType<IExplodeView, ExplodeView>(new TransientLifetimeManager())
            .RegisterType<IListBoxItemDeleter, ListBoxItemDeleter>(new TransientLifetimeManager())
            .RegisterType<ILinkFileWillBeDeletedMessage, LinkFileWillBeDeletedMessage>(new TransientLifetimeManager())
            .RegisterType<IReBuilder, ReBuilder>(new TransientLifetimeManager())
            .RegisterType<IComboBoxItemsCollector, ComboBoxItemsCollector>(new ContainerControlledLifetimeManager())
            .RegisterType<ILinkFileImporter, LinkFileImporter>(new TransientLifetimeManager())
            .RegisterType<IMainRevitEntities, MainRevitEntities>(new ContainerControlledLifetimeManager())
            .RegisterType<IVisibleElementsReassigner, VisibleElementsReassigner>(new TransientLifetimeManager())
            .RegisterType<IViewModelFactory, ViewModelFactory>(new TransientLifetimeManager())
            .RegisterType<ITopoExploder, ComplexTopoExploder>(new TransientLifetimeManager())
            .RegisterType<ICrossSectionDeleter, CrossSectionDeleter>(new TransientLifetimeManager())
            .RegisterType<IViewItemUnloader, ViewItemUnloader>(new TransientLifetimeManager())
            .RegisterType<ILinkElementComparer, LinkElementComparer>(new TransientLifetimeManager())
            .RegisterType<ILinkFileReloader, LinkFileReloader>(new TransientLifetimeManager())
            .RegisterType<IChangePathView, ChangePathView>(new TransientLifetimeManager())
            .RegisterType<IFileDoesntContainValidData, FileDoesntContainValidData>(new TransientLifetimeManager())
            .RegisterType<ISolidMaterialChanger, SolidMaterialChanger>(new TransientLifetimeManager())
            .RegisterType<IResourceFactory, ResourceFactory>(new TransientLifetimeManager())
            .RegisterType<IInterfaceManager, InterfaceManager>(new TransientLifetimeManager())
            .RegisterType<ICurrentState, CurrentState>(new ContainerControlledLifetimeManager())
            .RegisterType<IReturnEvent, ReturnEvent>(new ContainerControlledLifetimeManager())
            .RegisterType<IMidEvent, MidEvent>(new ContainerControlledLifetimeManager())
            .RegisterType<IRectangleCreator, RectangleCreator>(new TransientLifetimeManager())
            .RegisterType<ITopoBordersModifier, TopoBordersModifier>(new TransientLifetimeManager())
            .RegisterType<ITopoSplitter, TopoSplitter>(new TransientLifetimeManager())
            .RegisterType<IShortcutManager, ShortcutManagerWrap>(new TransientLifetimeManager())
            .RegisterType<ITopoBorderPointsComparer, BorderToPointsComparer>(new TransientLifetimeManager())
            .RegisterType<ITopoBordersAnalyser, TopoBordersThroughIndexes>(new TransientLifetimeManager())
            .RegisterType<ICoordinateTransformer, CoordinateTransformer>(new TransientLifetimeManager())
            .RegisterType<IClicker, Clicker>(new TransientLifetimeManager())
            .RegisterType<IPressKey, PressKey>(new ContainerControlledLifetimeManager())
            .RegisterType<ISplitTopoFinishEvent, SplitTopoFinishEvent>(new ContainerControlledLifetimeManager())
            .RegisterType<ITopoSplitByShortcutEvent, TopoSplitByShortcutEvent>(new ContainerControlledLifetimeManager())
            .RegisterType<IEachTopoSplitEvent, EachTopoSplitEvent>(new ContainerControlledLifetimeManager())
            .RegisterType<ISplitViewManager, SplitViewManager>(new ContainerControlledLifetimeManager())
            .RegisterType<ITopoExpander, TopoExpander>(new TransientLifetimeManager())
            .RegisterType<ITopoBordersSorter, TopoBordersSorter>(new TransientLifetimeManager())
            .RegisterType<IStartNewDocumentEvent, StartNewDocumentEvent>(new ContainerControlledLifetimeManager())
            .RegisterType<ITopoInteriorPointsRemover, TopoInteriorPointsRemover>(new TransientLifetimeManager())
            .RegisterType<ITopographyComparer, TopographyComparer>(new TransientLifetimeManager())
            .RegisterType<ISpiralManager, MainSpiralManager>(new TransientLifetimeManager())
            .RegisterType<IStationIntervalView, StationIntervalView>(new TransientLifetimeManager())
            .RegisterType<IRoadwayStaCollector, RoadwayStaCollector>(new TransientLifetimeManager())
            .RegisterType<IUnitsConverter, UnitsConverter>(new ContainerControlledLifetimeManager())
            .RegisterType<ITopoExploderPostProcessor, TopoExploderPostProcessor>(new TransientLifetimeManager())
            .RegisterType<IGapedRoadMessage, GapedRoadMessage>(new TransientLifetimeManager())
            .RegisterType<ISynchronisationManager, SynchronisationManager>(new ContainerControlledLifetimeManager())
            .RegisterType<IJSONCurveFactory, JsonCurveFactory>(new TransientLifetimeManager())
            .RegisterType<IRevitAlignmentCreator, RevitAlignmentCreator>(new TransientLifetimeManager())
            .RegisterType<IVersionChecker, VersionChecker>(new ContainerControlledLifetimeManager())
            .RegisterType<IMultiLangManager, MultiLangManager>(new ContainerControlledLifetimeManager())
            .RegisterType<IRevitFacade, RevitFacade>(new ContainerControlledLifetimeManager());
    }
}
