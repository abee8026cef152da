/*
 * Holds one process-wide Unity container that maps the add-in's interfaces and base classes to the
 * classes that implement them. The container is built, and all registrations made, on the first
 * GetService call. When a type is resolved, Unity builds its constructor arguments from the same
 * registrations. FamilyThumbnailJob, for example, receives the shared PlantingFieldResolver and a
 * new RecreateImagesPrompt, which in turn receives a RegistrySettingsStore.
 */
using System;
using Microsoft.Practices.Unity;
using PlantingAreaSchedule.Entities.FindMyHostDefinerNS.VisibilityDefinerNS;
using PlantingAreaSchedule.Entities.FindMyHostDefinerNS.VisibilityDefinerNS.RevitExporterNS;
using PlantingAreaSchedule.Entities.FindMyHostDefinerNS.VisibilityDefinerNS.RevitExporterNS.ExporterFactoryNS;
using PlantingAreaSchedule.Entities.MeshToSolidCreatorNS;

namespace PlantingAreaSchedule; // the planting area schedule's own classes: other parts hold global classes of the same names

internal sealed class ServiceLocator
    {
        /// <summary>
        /// Lazy&lt;T&gt; built from a factory defaults to thread-safe creation, so concurrent first
        /// calls still produce a single container.
        /// </summary>
        private static readonly Lazy<ServiceLocator> Lazy = new Lazy<ServiceLocator>(() => new ServiceLocator());

        private readonly IUnityContainer _unityContainer;

        /// <summary>
        /// Private, so the only instance is the one Lazy creates.
        /// </summary>
        private ServiceLocator()
        {
            _unityContainer = new UnityContainer();
            RegisterTypes();
        }

        private T Resolve<T>()
        {
            return _unityContainer.Resolve<T>();
        }

        /// <summary>
        /// The container's instance of T: how the application's start, its command and its windows
        /// reach the registered classes.
        /// </summary>
        public static T GetService<T>()
        {
            return Lazy.Value.Resolve<T>();
        }

        /// <summary>
        /// Registrations without a lifetime manager resolve a new instance on every Resolve call.
        /// The ones with ContainerControlledLifetimeManager are shared for the container's life.
        /// IElementProcessor in particular must stay shared, because the element ids it resolves in
        /// Initialize are cached in that instance.
        /// </summary>
        private void RegisterTypes()
        {
            _unityContainer.RegisterType<IContextProvider, SettingsWindowLauncher>();
            _unityContainer.RegisterType<IScheduleModeApplier, PlantingScheduleBuilder>();
            _unityContainer.RegisterType<IElementProcessor, PlantingFieldResolver>(new ContainerControlledLifetimeManager());
            _unityContainer.RegisterType<IScheduleActionRunner, FinalMessageLauncher>();
            _unityContainer.RegisterType<ApplicationBase, VersionChecker>(new ContainerControlledLifetimeManager());
            // Kept shared because Initialize stores the schema GUID and name in the instance, and
            // a new instance would have neither.
            _unityContainer.RegisterType<IScheduleStore, ExtensibleStorageRepository>(new ContainerControlledLifetimeManager());
            _unityContainer.RegisterType<ITextTranslator, LocalizationManager>(new ContainerControlledLifetimeManager());
            _unityContainer.RegisterType<IScheduleFinder, PlantingScheduleBuilder2>();
            _unityContainer.RegisterType<IStateHolder, RegistrySettingsStore>();
            // Each resolve gets a new prompt and a new IStateHolder, so the kept answer is read
            // through that store and is not held by the prompt itself.
            _unityContainer.RegisterType<IRunPrecondition, RecreateImagesPrompt>();
            _unityContainer.RegisterType<IElementStateStore, SettingsStorage>();
            _unityContainer.RegisterType<ITitleSetter, TextAccumulator>();
            _unityContainer.RegisterType<IKeyValueStore, SettingsMapStorage>();
            _unityContainer.RegisterType<IElementTypeCopier, ElementTypeCopier>();
            _unityContainer.RegisterType<ITypeCopier, MaterialOperation>();
            _unityContainer.RegisterType<ITypeSetProcessor, ElementTypeMapper>();
            _unityContainer.RegisterType<IElementBatchUpdater, TypeScheduleCleaner>();
            _unityContainer.RegisterType<IMessagePresenter, PlantMixScheduleUpdater>();
            _unityContainer.RegisterType<IElementFinder, ElementUidStore>();
            _unityContainer.RegisterType<ExtractorBase, SolidGeometryExtractor>();
            _unityContainer.RegisterType<IVisibilityDefiner, VisibilityDefiner>();
            _unityContainer.RegisterType<IReferenceCollector, VisibleReferenceProvider>();
            _unityContainer.RegisterType<IHostElementsCollector, RevitExporterHostElementCollector>();
            _unityContainer.RegisterType<IMeshToSolidCreator, MeshToSolidCreator>();
            _unityContainer.RegisterType<IExporterFactory, ExporterFactory>();
            // Unity fills FamilyThumbnailJob's two constructor parameters from the
            // IElementProcessor and IRunPrecondition registrations above.
            _unityContainer.RegisterType<IStartupHandler, FamilyThumbnailJob>();
            _unityContainer.RegisterType<IScheduleProcessor, ColumnWidthAdjuster>();
            _unityContainer.RegisterType<IElementTagger, UniqueIdStorage>();
            _unityContainer.RegisterType<ActionPromptBase, PromptRebuildOrCreate>();
            _unityContainer.RegisterType<IStartable, LicenseGuardedApplication>();
        }
    }
