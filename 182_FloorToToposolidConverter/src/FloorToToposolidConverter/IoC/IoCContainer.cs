/*
 * Holds the add-in's single Unity container, which is created lazily on the first resolve and gets
 * all of its type mappings in its constructor. The static MainResolve and ApplicationFacade are
 * the entry points other code uses to get implementations.
 */
using System;
using FloorToToposolidConverter.Entities.RectangleCreatorNS;
using FloorToToposolidConverter.Entities.ToposolidCombinerNS;
using FloorToToposolidConverter.Entities.XYZComparerNS;
using FloorToToposolidConverter.Services;
using Microsoft.Practices.Unity;

namespace FloorToToposolidConverter.IoC
{
    public class IoCContainer
    {
        private readonly IUnityContainer _unityContainer;

        /// <summary>
        /// Private, so the Lazy field is the only way to create the container, and registration
        /// finishes before the first Resolve returns.
        /// </summary>
        private IoCContainer()
        {
            _unityContainer = new UnityContainer();
            RegisterTypes();
        }

        /// <summary>
        /// Lazy's default mode is thread-safe, so concurrent first calls still build a single
        /// container.
        /// </summary>
        private static readonly Lazy<IoCContainer> lazy =
            new Lazy<IoCContainer>(() => new IoCContainer());

        /// <summary>
        /// Unity builds the mapped type and fills its constructor dependencies from the same
        /// registrations. Resolving an unregistered interface throws.
        /// </summary>
        private T Resolve<T>()
        {
            return _unityContainer.Resolve<T>();
        }

        /// <summary>
        /// Resolves a type from the one container of the tool.
        /// </summary>
        internal static T MainResolve<T>()
        {
            // The first call from anywhere constructs the container.
            return lazy.Value.Resolve<T>();
        }

        /// <summary>
        /// Resolved again on every access. IApplicationFacade has no lifetime manager, so each
        /// access yields a new RevitApplicationFacade, and state held in the facade itself does not
        /// carry from OnStartUp to Start.
        /// </summary>
        internal static IApplicationFacade ApplicationFacade => MainResolve<IApplicationFacade>();

        /// <summary>
        /// Mappings given a ContainerControlledLifetimeManager return one shared instance for the
        /// container's life. All others build a new instance on each resolve, including as a
        /// dependency of another type. Registering the same source type again would replace the
        /// earlier mapping.
        /// </summary>
        private void RegisterTypes()
        {
            _unityContainer
                .RegisterType<DataMapper, FloorSelector>()
                .RegisterType<ExternalCommandBase, ToposolidOptionsCommand>()
                .RegisterType<IElementCleaner, ToposolidConverter>()
                .RegisterType<IFloorFilterRules, FloorSelectionRules>()
                .RegisterType<IElementGrouper, SlabDataExtractor>()
                .RegisterType<IRTreeXYZComparer, RTreeXYZComparer>()
                .RegisterType<CommandBuilder, SchemaFilterProvider>()
                .RegisterType<CommandHelper, LevelPresenceValidator>()
                .RegisterType<ElementCopier, ElementChangeDispatcher>()
                .RegisterType<ElementComparer, RailingHostReassigner>()
                .RegisterType<CacheService, ToposolidOpeningUpdater>(new ContainerControlledLifetimeManager())
                .RegisterType<GeometryCombiner, ToposolidCurveExtractor>()
                .RegisterType<ICurveSorter, CurveSorter>()
                .RegisterType<ICenterCalculator, ToposolidCenterCalculator>()
                .RegisterType<IToposolidCombiner, ToposolidCombiner>()
                .RegisterType<IRectangleCreator, RectangleCreator>()
                .RegisterType<IToposolidFactory, ToposolidFactory>()
                .RegisterType<IOverrideCopier, ViewOverrideCopier>()
                .RegisterType<DimensionCopierBase, DimensionCopier>()
                .RegisterType<CopierBase, ParameterCopier>()
                .RegisterType<IRibbonBuilder, OpeningSplitWarning>(new ContainerControlledLifetimeManager())
                .RegisterType<HostLocator, TransactionFailureConfigurator>()
                .RegisterType<OptionsProvider, ToposolidMerger>()
                .RegisterType<IDependencyResolver, OpeningCutHandler>()
                .RegisterType<IFloorStrategyFactory, FloorStrategyFactory>(new ContainerControlledLifetimeManager())
                .RegisterType<FloorSettings, DirectShapeBuilder>(new ContainerControlledLifetimeManager())
                .RegisterType<ExternalApplicationBase, ExternalApplication>(new ContainerControlledLifetimeManager())
                .RegisterType<IRuleFactory, RebuildSketchDialogPresenter>()
                .RegisterType<CurveFilter, PointDeduplicator>()
                .RegisterType<ElevationSampler, FaceDistanceCalculator>()
                .RegisterType<FloorLinker, ToposolidFloorAligner>()
                .RegisterType<IElevationShifter, ElevationShifter>()
                .RegisterType<IToposolidTypeHolder, ToposolidTypeProvider>(new ContainerControlledLifetimeManager())
                .RegisterType<TypeIdResolver, ToposolidTypeDuplicator>()
                .RegisterType<ILocalizer, MultiLangLocalizer>(new ContainerControlledLifetimeManager())
                .RegisterType<IApplicationFacade, RevitApplicationFacade>();
        }
    }
}
