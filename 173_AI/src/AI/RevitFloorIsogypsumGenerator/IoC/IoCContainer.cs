/*
 * Builds one Unity container that maps each service interface of the isogypsum generator to its
 * implementation, so a request for an interface, and the constructor parameters of the type it
 * maps to, are filled by the container. The wrapping instance is created lazily on first access
 * and registers all mappings in its constructor, so resolution never runs against an empty
 * container.
 */
using System.Collections.Generic;
using Microsoft.Practices.Unity;
using AI.RevitFloorIsogypsumGenerator.Entities;
using AI.RevitFloorIsogypsumGenerator.Entities.Curves;
using AI.RevitFloorIsogypsumGenerator.Entities.Isogypsums;
using AI.RevitFloorIsogypsumGenerator.Entities.Model;
using AI.RevitFloorIsogypsumGenerator.Entities.ModelSelection;
using AI.RevitFloorIsogypsumGenerator.Entities.Transactions;
using AI.RevitFloorIsogypsumGenerator.Services;
using AI.RevitFloorIsogypsumGenerator.Services.Implementation;

namespace AI.RevitFloorIsogypsumGenerator.IoC
{
    public class IoCContainer
    {
        /// <summary>
        /// Holds all registrations, so the single-instance services below are shared for as long as
        /// this instance lives.
        /// </summary>
        private readonly IUnityContainer _container;

        private IoCContainer()
        {
            _container = new UnityContainer();
            // Registration runs before the constructor returns, so the first Resolve already sees
            // every mapping.
            RegisterDependencies();
        }

        /// <summary>
        /// Lazy defers construction until Value is first read, and its default mode runs the
        /// factory once even when several threads read it at the same time.
        /// </summary>
        private static readonly System.Lazy<IoCContainer> _lazy = new System.Lazy<IoCContainer>(() => new IoCContainer());

        private T Resolve<T>()
        {
            // Unity builds T from its registered mapping and creates the implementation's
            // constructor dependencies through this same container.
            return _container.Resolve<T>();
        }

        private void RegisterDependencies()
        {
            // Mappings without a lifetime manager give a new object on every resolve. The last
            // four use ContainerControlledLifetimeManager, so each is created on first resolve and
            // reused afterwards. Any constructor asking for an IComparer<string> receives
            // RevitNamesComparer.
            _container.RegisterType<IDocumentSelectorPrototype, RevitDocumentSelector>()
                .RegisterType<ISelectionFiltersFactory, RevitSelectionFiltersFactory>()
                .RegisterType<IIsogypsumCurvesFactory, RevitIsogypsumCurvesFactory>()
                .RegisterType<IIsogypsumElevationsFactory, IsogypsumElevationsFactory>()
                .RegisterType<ITransactionFactory, RevitTransactionFactory>()
                .RegisterType<IIsogypsumGenerator, RevitIsogypsumGenerator>()
                .RegisterType<IModelQueryFactory, RevitModelQueryFactory>()
                .RegisterType<IIsogypsumReferencePlaneName, RevitIsogypsumReferencePlaneName>()
                .RegisterType<IIsogypsumSource, RevitIsogypsumSource>()
                .RegisterType<IIsogypsumSourceSchemaBuilder, RevitIsogypsumSourceSchemaBuilder>()
                .RegisterType<IIsogypsumsCreationOptionDialog, IsogypsumsCreationOptionDialog>()
                .RegisterType<IIsogypsumsCollector, RevitIsogypsumsCollector>()
                .RegisterType<IIsogypsumTriangleSectionLoopFactory, IsogypsumTriangleSectionLoopFactory>()
                .RegisterType<ILineStylesCollector, RevitLineStylesCollector>()
                .RegisterType<ICurveLoopsFactory, RevitCurveLoopsFactory>()
                .RegisterType<IComparer<string>, RevitNamesComparer>()
                .RegisterType<IUpdatersFactory, RevitUpdatersFactory>()
                .RegisterType<IUpdaterRegistrator, RevitUpdaterRegistrator>()
                .RegisterType<ISaveSelectionFactory, RevitSaveSelectionFactory>()
                .RegisterType<IFloorIsogypsumsGenerator, RevitFloorIsogypsumsGenerator>(new ContainerControlledLifetimeManager())
                .RegisterType<IFloorIsogypsumsAutomaticalUpdateDialog, RevitFloorIsogypsumsAutomaticalUpdateDialog>(new ContainerControlledLifetimeManager())
                .RegisterType<IFloorOrphanedIsogypsumsAutomaticalDeleteDialog, RevitFloorOrphanedIsogypsumsAutomaticalDeleteDialog>(new ContainerControlledLifetimeManager())
                .RegisterType<IApplicationFacade, RevitApplicationFacade>(new ContainerControlledLifetimeManager());
        }
    }
}
