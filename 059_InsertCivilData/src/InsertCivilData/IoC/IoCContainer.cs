/*
 * A single process-wide Unity container maps the add-in's interfaces to their classes and is built
 * lazily the first time ResolveMain or ApplicationFacade is used. Types registered with
 * ContainerControlledLifetimeManager get one instance for the container's life, and because only
 * one container exists, that instance and its state are shared by every caller in the add-in.
 * Examples are the facade, the units converter and the XML coordinate transformer. Types
 * registered without a lifetime manager, or with TransientLifetimeManager, get a new instance on
 * each resolve, so they hold no state between callers.
 */
using System;
using InsertCivilData.Entities.ClickerNS;
using InsertCivilData.Entities.CoordinateTransformerNS;
using InsertCivilData.Entities.CrossSectionDuplicateRemoverNS;
using InsertCivilData.Entities.CrossSectionMergerNS;
using InsertCivilData.Entities.CurrentStateNS;
using InsertCivilData.Entities.CurveEndsMergerNS;
using InsertCivilData.Entities.DirectShapeCreatorNS;
using InsertCivilData.Entities.FiltersFactoryNS;
using InsertCivilData.Entities.IdCounterNS;
using InsertCivilData.Entities.InitialSettingsStorageNS;
using InsertCivilData.Entities.InterfaceManagerNS;
using InsertCivilData.Entities.LineComparerNS;
using InsertCivilData.Entities.LineFilletMasterNS;
using InsertCivilData.Entities.MainRevitEntitiesNS;
using InsertCivilData.Entities.PressKeyNS;
using InsertCivilData.Entities.PreviewCreatorNS;
using InsertCivilData.Entities.RectangleCreatorNS;
using InsertCivilData.Entities.ReturnEventNS;
using InsertCivilData.Entities.RTreeXYZComparerNS;
using InsertCivilData.Entities.SpiralManagerNS;
using InsertCivilData.Entities.SplitTopoFinishEventNS;
using InsertCivilData.Entities.Storages.LinkElementMarkStorageNS;
using InsertCivilData.Entities.SynchronisationManagerNS;
using InsertCivilData.Entities.UnitsConverter;
using InsertCivilData.Entities.Views.ChangePathViewNS;
using InsertCivilData.Entities.Views.ExternalCivilDataViewNS;
using InsertCivilData.Entities.XmlCoordinateTransformerNS;
using InsertCivilData.Entities.XmlNodeValuesExtractorNS;
using InsertCivilData.Services;
using Unity;
using Unity.Lifetime;

namespace InsertCivilData.IoC;
using RevitFacade = InsertCivilData.Services.RevitFacade; // a global class of that name stands in another part (103)

internal class IoCContainer
{
    /// <summary>
    /// The constructor is private, so the Lazy field is the only place an instance is created.
    /// </summary>
    private IoCContainer()
    {
        _container = new UnityContainer();
        SetupContainer();
    }
    
    /// <summary>
    /// Lazy built from a factory uses its default thread-safe mode, so the container is created
    /// once even if the first calls race.
    /// </summary>
    private static readonly Lazy<IoCContainer> InstanceObj = new(() => new());
    public static T ResolveMain<T>()
    {
        return InstanceObj.Value.Resolve<T>();
    }
    /// <summary>
    /// A new resolve happens on each access, but the facade is registered as a single instance, so
    /// startup and shutdown reach the same object.
    /// </summary>
    public static IRevitFacade ApplicationFacade => InstanceObj.Value.Resolve<IRevitFacade>();

    private T Resolve<T>()
    {
        // Resolving an interface with no registration here makes Unity throw a resolution
        // exception rather than return null.
        return _container.Resolve<T>();
    }

    private readonly IUnityContainer _container;

    private void SetupContainer()
    {
        // Unity's default lifetime is transient, so the registrations without a manager behave
        // like the ones given TransientLifetimeManager explicitly.
        _container.RegisterType<IRevitFacade, RevitFacade>(new ContainerControlledLifetimeManager())
            .RegisterType<ISynchronisationManager, SynchronisationManager>(new ContainerControlledLifetimeManager())
            .RegisterType<IUnitsConverter, UnitsConverter>(new ContainerControlledLifetimeManager())
            .RegisterType<ISpiralManager, MainSpiralManager>()
            .RegisterType<ISplitTopoFinishEvent, SplitTopoFinishEvent>(new ContainerControlledLifetimeManager())
            .RegisterType<IPressKey, PressKey>(new ContainerControlledLifetimeManager())
            .RegisterType<IClicker, Clicker>()
            .RegisterType<ICoordinateTransformer, CoordinateTransformer>()
            .RegisterType<IRectangleCreator, RectangleCreator>()
            .RegisterType<IMidEvent, MidEvent>(new ContainerControlledLifetimeManager())
            .RegisterType<IReturnEvent, ReturnEvent>(new ContainerControlledLifetimeManager())
            .RegisterType<ICurrentState, CurrentState>(new ContainerControlledLifetimeManager())
            .RegisterType<IInterfaceManager, InterfaceManager>()
            .RegisterType<IChangePathView, ChangePathView>()
            .RegisterType<IMainRevitEntities, MainRevitEntities>(new ContainerControlledLifetimeManager())
            .RegisterType<IFiltersFactory, FiltersFactory>()
            .RegisterType<ILinkElementMarkStorage, LinkElementMarkStorage>()
            .RegisterType<IPreviewCreator, PreviewCreator>(new ContainerControlledLifetimeManager())
            .RegisterType<IInitialSettingsStorage, InitialSettingsStorage>()
            .RegisterType<IRTreeXYZComparer, RTreeXYZComparer>()
            .RegisterType<ILineComparer, LineComparer>()
            .RegisterType<IIdCounter, IdCounter>(new ContainerControlledLifetimeManager())
            .RegisterType<IDirectShapeCreator, DirectShapeCreator>(new ContainerControlledLifetimeManager())
            .RegisterType<ILineFilletMaster, LineFilletMaster>()
            .RegisterType<ICurveEndsMerger, CurveEndMerger>()
            .RegisterType<IXmlCoordinateTransformer, XmlCoordinateTransformer>(new ContainerControlledLifetimeManager())
            .RegisterType<IExternalCivilDataView, ExternalCivilDataView>(new ContainerControlledLifetimeManager())
            .RegisterType<ICrossSectionDuplicateRemover, CrossSectionDuplicateRemover>(new TransientLifetimeManager())
            .RegisterType<ICrossSectionMerger, CrossSectionMerger>(new TransientLifetimeManager())
            .RegisterType<IXmlNodeValuesExtractor, XmlNodeValuesExtractor>();
    }
}
