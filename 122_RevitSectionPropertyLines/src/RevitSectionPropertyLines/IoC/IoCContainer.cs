using System;
using RevitSectionPropertyLines.Entities.Dimensions;
using RevitSectionPropertyLines.Entities.Lines;
using RevitSectionPropertyLines.Entities.Model;
using RevitSectionPropertyLines.Entities.MultilangManagerNS;
using RevitSectionPropertyLines.Entities.SectionLineBuilderNS;
using RevitSectionPropertyLines.Entities.Storage;
using RevitSectionPropertyLines.Entities.SynchronisationManagerNS;
using RevitSectionPropertyLines.Entities.Transactions;
using RevitSectionPropertyLines.Entities.Updaters;
using RevitSectionPropertyLines.Entities.Updaters.UpdatersManagerNS;
using RevitSectionPropertyLines.Services;
using Unity;
using Unity.Lifetime;

namespace RevitSectionPropertyLines.IoC
{
    /// <summary>
    /// The tool's one container, built lazily on first use.
    /// </summary>
    internal class IoCContainer
    {
        private static readonly Lazy<IoCContainer> lazy = new Lazy<IoCContainer>(() => new IoCContainer());

        private readonly IUnityContainer _unityContainer;

        private IoCContainer()
        {
            _unityContainer = new UnityContainer();
            RegisterTypes();
        }

        internal static IApplicationFacade ApplicationFacade => MainResolve<IApplicationFacade>();

        internal static T MainResolve<T>()
        {
            return lazy.Value._unityContainer.Resolve<T>();
        }

        /// <summary>
        /// The facade, the updaters' manager and sketch updater, the sync watch, the translator and
        /// the version gate are one instance each; the rest are new on every resolve.
        /// </summary>
        private void RegisterTypes()
        {
            _unityContainer
                .RegisterType<IModelQueryFactory, RevitModelQueryFactory>()
                .RegisterType<ISectionPropertyProjectionLineStorage, RevitSectionPropertyProjectionLineStorage>()
                .RegisterType<IPropertyLineSketchLinesCollector, RevitPropertyLineSketchLinesCollector>()
                .RegisterType<ISectionPropertyLineProjectionFactory, LineProjectionFactory>()
                .RegisterType<IPropertyLineVerticalDimensionsFactory, PropertyLineVerticalDimensionsFinder>()
                .RegisterType<ITransactionFactory, RevitTransactionFactory>()
                .RegisterType<ISectionLineBuilder, SectionLineBuilder>()
                .RegisterType<ISynchronisationManager, SynchronisationManager>(new ContainerControlledLifetimeManager())
                .RegisterType<IPropertyLineProjectedSketchUpdater, PropertyLineSketchUpdater>(new ContainerControlledLifetimeManager())
                .RegisterType<IUpdatersManager, UpdatersManager>(new ContainerControlledLifetimeManager())
                .RegisterType<ILocalizationSource, LocalizationManager>(new ContainerControlledLifetimeManager())
                .RegisterType<IVersionGate, VersionGate>(new ContainerControlledLifetimeManager())
                .RegisterType<IApplicationFacade, ApplicationFacade2>(new ContainerControlledLifetimeManager());
        }
    }
}
