using System;
using SnapSketchPlan.Common;
using SnapSketchPlan.Entities.ModelLineCreatorNS;
using SnapSketchPlan.Entities.MultilangManagerNS;
using SnapSketchPlan.Entities.PointsSelectorNS;
using SnapSketchPlan.Entities.PointsSelectorNS.LoadFamilyPointSelectorNS;
using SnapSketchPlan.Entities.PointsSelectorNS.LoadFamilyPointSelectorNS.Updater;
using SnapSketchPlan.Entities.ReferencePlaneCreatorNS;
using SnapSketchPlan.Entities.RestoreManagerNS;
using SnapSketchPlan.Services;
using Unity;
using Unity.Lifetime;

namespace SnapSketchPlan.IoC
{
    /// <summary>
    /// The snap tool's container: built on the first resolve; every type is one instance for the
    /// session, so the controller, the panel and the restore share their state.
    /// </summary>
    internal class IoCContainer
    {
        private static readonly Lazy<IoCContainer> _instance = new Lazy<IoCContainer>(() => new IoCContainer());
        private readonly IUnityContainer _container;

        private IoCContainer()
        {
            _container = new UnityContainer();
            RegisterTypes();
        }

        public static T ResolveMain<T>() => _instance.Value._container.Resolve<T>();

        private void RegisterTypes()
        {
            _container.RegisterType<IRevitApplicationFacade, SnapWorkPlaneController>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IPointsSelector, LoadFamilyPointSelector>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IFamilyInsertUpdaer, FamilyInsertUpdater>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IReferencePlaneCreator, ReferencePlaneCreator>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IModelLineCreator, ModelLineCreator>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IRestoreManager, RestoreManager>(new ContainerControlledLifetimeManager());
            _container.RegisterType<ILocalizationService, TranslationService>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IOptionsDialogHost, VersionAdapter>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IElevationItemProvider, ElevationItemProvider>(new ContainerControlledLifetimeManager());
        }
    }
}
