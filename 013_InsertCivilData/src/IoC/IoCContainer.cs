/*
 * Builds one Unity container for the whole process, fills it with every interface-to-class mapping
 * the add-in uses, and hands out objects through two static entry points. The container is created
 * lazily: the first call to ResolveMain or ApplicationFacade runs the private constructor, which
 * completes all registrations before any resolve happens. Registrations given a
 * ContainerControlledLifetimeManager produce one shared instance per container, so their state is
 * seen by every consumer. The others build a new object on each resolve, and also each time they
 * are injected as a constructor dependency.
 */
using System;
using InsertCivilData.Entities.CrossSectionDuplicateRemoverNS;
using InsertCivilData.Entities.CrossSectionMergerNS;
using InsertCivilData.Entities.CrossSectionSorterNS;
using InsertCivilData.Entities.CurrentStateNS;
using InsertCivilData.Entities.CurveEndsMergerNS;
using InsertCivilData.Entities.DirectShapeCreatorNS;
using InsertCivilData.Entities.FiltersFactoryNS;
using InsertCivilData.Entities.IdCounterNS;
using InsertCivilData.Entities.InitialSettingsStorageNS;
using InsertCivilData.Entities.InterfaceManagerNS;
using InsertCivilData.Entities.LinkFileManagerNS;
using InsertCivilData.Entities.LinkFileManagerNS.Storages.CrossSectionWithMaterialStorageNS;
using InsertCivilData.Entities.LinkFileManagerNS.Storages.LinkElementStorageNS;
using InsertCivilData.Entities.LinkFileManagerNS.Storages.LinkFileStorageNS;
using InsertCivilData.Entities.LinkFileImporterNS;
using InsertCivilData.Entities.LinkFileReloaderNS;
using InsertCivilData.Entities.LinkElementComparerNS;
using InsertCivilData.Entities.LineComparerNS;
using InsertCivilData.Entities.LineFilletMasterNS;
using InsertCivilData.Entities.ListBoxItemDeleterNS;
using InsertCivilData.Entities.MainRevitEntitiesNS;
using InsertCivilData.Entities.MaterialChangerNS;
using InsertCivilData.Entities.MessagesManagerNS;
using InsertCivilData.Entities.MessagesManagerNS.FileDoesntContainValidDataNS;
using InsertCivilData.Entities.MessagesManagerNS.GapedRoadMessageNS;
using InsertCivilData.Entities.MessagesManagerNS.LinkFileWillBeDeletedMessageNS;
using InsertCivilData.Entities.MultilangManagerNS;
using InsertCivilData.Entities.PreviewCreatorNS;
using InsertCivilData.Entities.PressKeyNS;
using InsertCivilData.Entities.RectangleCreatorNS;
using InsertCivilData.Entities.RoadExploderNS;
using InsertCivilData.Entities.RoadExploderNS.SolidSorterNS;
using InsertCivilData.Entities.RoadwayCreatorNS;
using InsertCivilData.Entities.RoadwayCrossSectionCollectorNS;
using InsertCivilData.Entities.RoadwayStaCollectorNS;
using InsertCivilData.Entities.RTreeXYZComparerNS;
using InsertCivilData.Entities.SolidMaterialChangerNS;
using InsertCivilData.Entities.SpiralManagerNS;
using InsertCivilData.Entities.StartNewDocumentEventNS;
using InsertCivilData.Entities.Storages.LinkElementMarkStorageNS;
using InsertCivilData.Entities.SynchronisationManagerNS;
using InsertCivilData.Entities.TopoBorderPointsComparerNS;
using InsertCivilData.Entities.TopoBordersDefinerNS;
using InsertCivilData.Entities.TopoBordersSorterNS;
using InsertCivilData.Entities.TopoExploderNS;
using InsertCivilData.Entities.TopoExploderNS.TopoBordersModifierNS;
using InsertCivilData.Entities.TopoExploderNS.TopoSplitterNS;
using InsertCivilData.Entities.TopoExploderNS.TopoSplitterNS.ShortcutManagerNS;
using InsertCivilData.Entities.TopoExploderPostProcessorNS;
using InsertCivilData.Entities.TopoExpanderNS;
using InsertCivilData.Entities.TopographyComparerNS;
using InsertCivilData.Entities.TopoFromSetOfCurveLoopCreatorNS;
using InsertCivilData.Entities.TopoInteriorPointsRemoverNS;
using InsertCivilData.Entities.RevitAlignmentCreator.JSONFeatures.JSONCurveFactoryNS;
using InsertCivilData.Entities.SolidCreatorNS;
using InsertCivilData.Entities.SplitTopoFinishEventNS;
using InsertCivilData.Entities.TopoSplitByShortcutManagerNS;
using InsertCivilData.Entities.ResourceFactoryNS;
using InsertCivilData.Entities.ReBuilderNS;
using InsertCivilData.Entities.ReturnEventNS;
using InsertCivilData.Entities.SplitViewManagerNS;
using InsertCivilData.Entities.EachTopoSplitEventNS;
using InsertCivilData.Entities.UnitsConverter;
using InsertCivilData.Entities.VersionCheckerNS;
using InsertCivilData.Entities.Views.AddNewLinkFileViewNS;
using InsertCivilData.Entities.Views.CivilElementViewNS;
using InsertCivilData.Entities.Views.CivilElementViewNS.ViewModelFactoryNS;
using InsertCivilData.Entities.Views.ChangeMaterialViewNS;
using InsertCivilData.Entities.Views.ChangePathViewNS;
using InsertCivilData.Entities.Views.ExplodeViewNS;
using InsertCivilData.Entities.Views.ExternalCivilDataViewNS;
using InsertCivilData.Entities.Views.RenameVIewNS;
using InsertCivilData.Entities.Views.SetStationIntervalViewNS;
using InsertCivilData.Entities.VisibleElementsReassignerNS;
using InsertCivilData.Entities.ViewItemsUnloaderNS;
using InsertCivilData.Entities.Updaters;
using InsertCivilData.Entities.XmlCoordinateTransformerNS;
using InsertCivilData.Entities.XmlNodeValuesExtractorNS;
using InsertCivilData.Entities.ClickerNS;
using InsertCivilData.Entities.ComboBoxItemsCollectorNS;
using InsertCivilData.Entities.CoordinateTransformerNS;
using InsertCivilData.Entities.CrossSectionDeleterNS;
using InsertCivilData.Services;
using Microsoft.Practices.Unity;

namespace InsertCivilData.IoC
{
    /// <summary>
    /// Singleton wrapper around the Unity container. Outside code reaches it only through the
    /// static members, because the constructor is private and the single instance lives in the Lazy
    /// field.
    /// </summary>
    internal class IoCContainer
    {
        /// <summary>
        /// Holds the container built once in the constructor and never reassigned, so all resolves
        /// share the same registrations and the same singleton instances.
        /// </summary>
        private readonly IUnityContainer _container;

        /// <summary>
        /// Private so that the Lazy factory below is the only place an instance is created; a
        /// second instance would mean a second set of "singletons".
        /// </summary>
        private IoCContainer()
        {
            _container = new UnityContainer();
            // Registration must finish here, inside construction, because the Lazy field only
            // publishes the instance after this returns; a resolve can therefore never see a
            // half-filled container.
            SetupContainer();
        }

        /// <summary>
        /// Lazy with only a factory delegate uses thread-safe ExecutionAndPublication mode, so
        /// concurrent first calls build the container once. If the constructor throws, that
        /// exception is cached and rethrown on every later access.
        /// </summary>
        private static readonly Lazy<IoCContainer> InstanceObj = new Lazy<IoCContainer>(() => new IoCContainer());

        /// <summary>
        /// Generic entry point for the rest of the add-in. It forces container creation on first
        /// use, then delegates to the instance Resolve. Unity builds the requested type together
        /// with its whole constructor dependency chain from the mappings in SetupContainer. Asking
        /// for an interface that has no mapping there makes Unity throw ResolutionFailedException.
        /// </summary>
        public static T ResolveMain<T>()
        {
            return InstanceObj.Value.Resolve<T>();
        }

        /// <summary>
        /// Shortcut for the facade type. Because IRevitFacade is registered with a
        /// container-controlled lifetime, every read of this property returns the same RevitFacade
        /// object rather than a new one.
        /// </summary>
        public static IRevitFacade ApplicationFacade => InstanceObj.Value.Resolve<IRevitFacade>();

        /// <summary>
        /// Single funnel from the static members to the container, kept private so callers cannot
        /// bypass the lazy singleton.
        /// </summary>
        private T Resolve<T>()
        {
            return _container.Resolve<T>();
        }

        /// <summary>
        /// Maps each service interface to its implementation. Unity resolves dependencies only when
        /// Resolve is called, so the order of these lines does not matter for resolution.
        /// Registering the same interface twice would make the later mapping replace the earlier
        /// one. Lifetime is chosen per line. For example, two classes that both take ICurrentState
        /// share one CurrentState, while two classes that both take IClicker each get their own
        /// Clicker.
        /// </summary>
        private void SetupContainer()
        {
            // Shared facade instance; any state it holds is common to every class that receives
            // IRevitFacade.
            _container.RegisterType<IRevitFacade, RevitFacade>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IMultiLangManager, MultiLangManager>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IVersionChecker, VersionChecker>(new ContainerControlledLifetimeManager());
            // No lifetime manager, so each consumer receives a separate JsonCurveFactory.
            _container.RegisterType<IJSONCurveFactory, JsonCurveFactory>();
            _container.RegisterType<ISynchronisationManager, SynchronisationManager>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IGapedRoadMessage, GapedRoadMessage>();
            _container.RegisterType<ITopoExploderPostProcessor, TopoExploderPostProcessor>();
            _container.RegisterType<IUnitsConverter, UnitsConverter>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IRoadwayStaCollector, RoadwayStaCollector>();
            _container.RegisterType<IStationIntervalView, StationIntervalView>();
            // The interface and class names differ here; the concrete spiral strategy used
            // everywhere is chosen by this line alone.
            _container.RegisterType<ISpiralManager, MainSpiralManager>();
            _container.RegisterType<ITopographyComparer, TopographyComparer>();
            _container.RegisterType<ITopoInteriorPointsRemover, TopoInteriorPointsRemover>();
            // The event objects registered as singletons on this and the following lines are
            // shared, so a value set on one by any consumer is visible to every other holder of
            // the same interface.
            _container.RegisterType<IStartNewDocumentEvent, StartNewDocumentEvent>(new ContainerControlledLifetimeManager());
            _container.RegisterType<ITopoBordersSorter, TopoBordersSorter>();
            _container.RegisterType<ITopoExpander, TopoExpander>();
            _container.RegisterType<ISplitViewManager, SplitViewManager>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IEachTopoSplitEvent, EachTopoSplitEvent>(new ContainerControlledLifetimeManager());
            _container.RegisterType<ITopoSplitByShortcutEvent, TopoSplitByShortcutEvent>(new ContainerControlledLifetimeManager());
            _container.RegisterType<ISplitTopoFinishEvent, SplitTopoFinishEvent>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IPressKey, PressKey>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IClicker, Clicker>();
            _container.RegisterType<ICoordinateTransformer, CoordinateTransformer>();
            // Selects which border-analysis implementation is injected wherever
            // ITopoBordersAnalyser is requested; switching strategy means changing only this
            // mapping.
            _container.RegisterType<ITopoBordersAnalyser, TopoBordersThroughIndexes>();
            _container.RegisterType<ITopoBorderPointsComparer, BorderToPointsComparer>();
            // The wrapping class is what consumers of IShortcutManager receive, and a new one is
            // built per resolve.
            _container.RegisterType<IShortcutManager, ShortcutManagerWrap>();
            _container.RegisterType<ITopoSplitter, TopoSplitter>();
            _container.RegisterType<ITopoBordersModifier, TopoBordersModifier>();
            _container.RegisterType<IRectangleCreator, RectangleCreator>();
            // MidEvent and ReturnEvent below are single shared instances, like the other event
            // registrations.
            _container.RegisterType<IMidEvent, MidEvent>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IReturnEvent, ReturnEvent>(new ContainerControlledLifetimeManager());
            // One CurrentState for the whole container, so every holder of ICurrentState reads and
            // writes the same object.
            _container.RegisterType<ICurrentState, CurrentState>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IInterfaceManager, InterfaceManager>();
            _container.RegisterType<IResourceFactory, ResourceFactory>();
            _container.RegisterType<ISolidMaterialChanger, SolidMaterialChanger>();
            _container.RegisterType<IFileDoesntContainValidData, FileDoesntContainValidData>();
            _container.RegisterType<IChangePathView, ChangePathView>();
            _container.RegisterType<ILinkFileReloader, LinkFileReloader>();
            _container.RegisterType<ILinkElementComparer, LinkElementComparer>();
            _container.RegisterType<IViewItemUnloader, ViewItemUnloader>();
            _container.RegisterType<ICrossSectionDeleter, CrossSectionDeleter>();
            // The complex exploder variant is the one injected wherever ITopoExploder is
            // requested.
            _container.RegisterType<ITopoExploder, ComplexTopoExploder>();
            _container.RegisterType<IViewModelFactory, ViewModelFactory>();
            _container.RegisterType<IVisibleElementsReassigner, VisibleElementsReassigner>();
            // Shared instance; all consumers of IMainRevitEntities see the same object and its
            // state.
            _container.RegisterType<IMainRevitEntities, MainRevitEntities>(new ContainerControlledLifetimeManager());
            _container.RegisterType<ILinkFileImporter, LinkFileImporter>();
            // Container-controlled, so the same collector instance is reused across resolves.
            _container.RegisterType<IComboBoxItemsCollector, ComboBoxItemsCollector>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IReBuilder, ReBuilder>();
            _container.RegisterType<ILinkFileWillBeDeletedMessage, LinkFileWillBeDeletedMessage>();
            _container.RegisterType<IListBoxItemDeleter, ListBoxItemDeleter>();
            _container.RegisterType<IExplodeView, ExplodeView>();
            _container.RegisterType<IExploder, Exploder>();
            _container.RegisterType<ISolidSorter, SolidSorter>();
            // Material changes through IMaterialChanger go to the family-based implementation.
            _container.RegisterType<IMaterialChanger, FamilyMaterialChanger>();
            // The view is a singleton, so the same view object is returned on each resolve instead
            // of a new one.
            _container.RegisterType<IChangeMaterialView, ChangeMaterialView>(new ContainerControlledLifetimeManager());
            // Cross-section storage is shared, so data stored by one consumer is visible to all
            // others. By contrast, the link file and link element storages registered further down
            // are transient, and each consumer gets its own.
            _container.RegisterType<ICrossSectionStorage, CrossSectionStorage>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IMessagesManager, MessagesManager>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IRenameView, RenameView>();
            // One updaters manager per container, shared by every class that depends on
            // IUpdatersManager.
            _container.RegisterType<IUpdatersManager, UpdatersManager>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IFiltersFactory, FiltersFactory>();
            _container.RegisterType<ILinkElementMarkStorage, LinkElementMarkStorage>();
            // Shared preview creator; its state carries over between resolves.
            _container.RegisterType<IPreviewCreator, PreviewCreator>(new ContainerControlledLifetimeManager());
            _container.RegisterType<ILinkFileStorage, LinkFileStorage>();
            _container.RegisterType<ILinkElementStorage, LinkElementStorage>();
            _container.RegisterType<ILinkFileManager, LinkFileManager>();
            _container.RegisterType<IRoadwayCrossSectionCollector, RoadwayCrossSectionCollector>();
            _container.RegisterType<IInitialSettingsStorage, InitialSettingsStorage>();
            _container.RegisterType<IRTreeXYZComparer, RTreeXYZComparer>();
            _container.RegisterType<ITopoFromSetOfCurveLoopCreator, TopoFromSetOfCurveLoopCreator>();
            _container.RegisterType<ILineComparer, LineComparer>();
            _container.RegisterType<ICrossSectionMerger, CrossSectionMerger>();
            // Picks the station-to-station solid building strategy for every ISolidCreator
            // consumer.
            _container.RegisterType<ISolidCreator, StationToStationSolidCreator>();
            _container.RegisterType<IRoadwayCreator, RoadwayCreator>();
            // Picks the double-checking station sorter as the ICrossSectionSorter implementation.
            _container.RegisterType<ICrossSectionSorter, StationByStationSorterWithDoubleCheck>();
            // Singleton so every consumer works with the same IdCounter instance and its state,
            // rather than each receiving a fresh one.
            _container.RegisterType<IIdCounter, IdCounter>(new ContainerControlledLifetimeManager());
            _container.RegisterType<ICrossSectionDuplicateRemover, CrossSectionDuplicateRemover>();
            // Shared DirectShapeCreator instance across all resolves.
            _container.RegisterType<IDirectShapeCreator, DirectShapeCreator>(new ContainerControlledLifetimeManager());
            _container.RegisterType<ILineFilletMaster, LineFilletMaster>();
            _container.RegisterType<ICurveEndsMerger, CurveEndMerger>();
            // Shared instance of the XML coordinate transformer, so any state it keeps is common
            // to all users.
            _container.RegisterType<IXmlCoordinateTransformer, XmlCoordinateTransformer>(new ContainerControlledLifetimeManager());
            // The views registered on this and the following lines, apart from the transient
            // XmlNodeValuesExtractor, are singletons, so reopening them reuses the same object.
            _container.RegisterType<IChangeVisibilityView, ChangeVisibilityView>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IExternalCivilDataView, ExternalCivilDataView>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IXmlNodeValuesExtractor, XmlNodeValuesExtractor>();
            _container.RegisterType<IAddNewLinkFileView, AddNewLinkFileView>(new ContainerControlledLifetimeManager());
        }
    }
}
