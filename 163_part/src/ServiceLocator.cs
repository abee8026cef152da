using System;
using Microsoft.Practices.Unity;
using PlantingAreaSchedule.Entities.FindMyHostDefinerNS.VisibilityDefinerNS;
using PlantingAreaSchedule.Entities.FindMyHostDefinerNS.VisibilityDefinerNS.RevitExporterNS;
using PlantingAreaSchedule.Entities.FindMyHostDefinerNS.VisibilityDefinerNS.RevitExporterNS.ExporterFactoryNS;
using PlantingAreaSchedule.Entities.MeshToSolidCreatorNS;

/// <summary>
/// A process-wide singleton. The container is built and registered once, on first access, in a
/// thread-safe way through Lazy.
/// </summary>
internal sealed class ServiceLocator
    {
        private static readonly Lazy<ServiceLocator> Lazy = new Lazy<ServiceLocator>(() => new ServiceLocator());

        private readonly IUnityContainer _unityContainer;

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
        /// Registrations without a lifetime manager resolve a new instance on every Resolve call.
        /// The ones with ContainerControlledLifetimeManager are shared for the container's life.
        /// IParameterMap in particular must stay shared, because the element ids it resolves in
        /// Initialize are cached in that instance.
        /// </summary>
        private void RegisterTypes()
        {
            _unityContainer.RegisterType<ISettingsLauncher, SettingsWindowLauncher>();
            _unityContainer.RegisterType<ScheduleCommandBase, PlantingScheduleBuilder>();
            // Shared so the ids resolved in Initialize and ResolveThumbnailParameter are seen by
            // every consumer.
            _unityContainer.RegisterType<IParameterMap, PlantingFieldResolver>(new ContainerControlledLifetimeManager());
            _unityContainer.RegisterType<DialogLauncherBase, FinalMessageLauncher>();
            _unityContainer.RegisterType<ApplicationBase, VersionChecker>(new ContainerControlledLifetimeManager());
            // Shared so the version Guid set in Initialize persists for later reads and writes.
            _unityContainer.RegisterType<StoreBase, ExtensibleStorageRepository>(new ContainerControlledLifetimeManager());
            _unityContainer.RegisterType<ILocalizer, LocalizationManager>(new ContainerControlledLifetimeManager());
            _unityContainer.RegisterType<IPlantingScheduleBuilder, PlantingScheduleBuilder2>();
            _unityContainer.RegisterType<IChoiceStore, RegistrySettingsStore>();
            _unityContainer.RegisterType<IRecreatePrompt, RecreateImagesPrompt>();
            _unityContainer.RegisterType<SettingsStorageBase, SettingsStorage>();
            _unityContainer.RegisterType<ILogger, TextAccumulator>();
            _unityContainer.RegisterType<ISettingsMap, SettingsMapStorage>();
            _unityContainer.RegisterType<CopierBase, ElementTypeCopier>();
            _unityContainer.RegisterType<ICopyContext, MaterialOperation>();
            _unityContainer.RegisterType<ITypeCopyService, ElementTypeMapper>();
            _unityContainer.RegisterType<IElementCleaner, TypeScheduleCleaner>();
            _unityContainer.RegisterType<IPlantMixScheduleUpdater, PlantMixScheduleUpdater>();
            _unityContainer.RegisterType<IElementUidStore, ElementUidStore>();
            _unityContainer.RegisterType<ExtractorBase, SolidGeometryExtractor>();
            _unityContainer.RegisterType<IVisibilityDefiner, VisibilityDefiner>();
            _unityContainer.RegisterType<IVisibleReferenceProvider, VisibleReferenceProvider>();
            _unityContainer.RegisterType<IHostElementsCollector, RevitExporterHostElementCollector>();
            _unityContainer.RegisterType<IMeshToSolidCreator, MeshToSolidCreator>();
            _unityContainer.RegisterType<IExporterFactory, ExporterFactory>();
            _unityContainer.RegisterType<IThumbnailJob, FamilyThumbnailJob>();
            _unityContainer.RegisterType<IScheduleRefresher, ColumnWidthAdjuster>();
            _unityContainer.RegisterType<IElementTagger, UniqueIdStorage>();
            _unityContainer.RegisterType<ActionPromptBase, PromptRebuildOrCreate>();
            _unityContainer.RegisterType<ILicensedApplication, LicenseGuardedApplication>();
        }
    }
