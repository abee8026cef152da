/*
 * Builds one process-wide Unity container on first use and exposes the application facade resolved
 * from it. The private constructor creates the container and registers every
 * interface-to-implementation mapping before anything can be resolved. The Lazy wrapper makes that
 * construction run once, on the first read of ApplicationFacade. Three mappings (the facade, the
 * cross-line launcher and the ribbon) use ContainerControlledLifetimeManager, so the container
 * hands out one shared instance of each. Every other mapping gets a new instance on each resolve,
 * including when it is injected into another type.
 */
using ML.Entities;
using ML.Entities.CrossLine;
using ML.Entities.Elevations;
using ML.Entities.ElementChain;
using ML.Entities.IsogypsumNotes;
using ML.Entities.Ribbon;
using ML.Entities.Selection;
using ML.Entities.Transactions;
using ML.Entities.Updaters;
using ML.Services;
using ML.Services.Implementation;
using Microsoft.Practices.Unity;
using System;

namespace ML.IoC
{
    using RevitApplicationFacade = ML.Services.Implementation.RevitApplicationFacade; // 182's global RevitApplicationFacade is another class

    public class IoCContainer
    {
        private readonly IUnityContainer _uContainer;
        private IoCContainer()
        {
            _uContainer = new UnityContainer();
            RegisterTypes();
        }
        /// <summary>
        /// Lazy&lt;T&gt; with the default mode is thread-safe, so the constructor and its
        /// registrations run at most once, even if ApplicationFacade is first read from two threads
        /// at the same time.
        /// </summary>
        private static readonly Lazy<IoCContainer> lazy = new Lazy<IoCContainer>(() => new IoCContainer());
        /// <summary>
        /// The application facade, one for the container's life: the commands and the application start through it.
        /// </summary>
        public static IApplicationFacade ApplicationFacade => lazy.Value.Resolve<IApplicationFacade>();
        /// <summary>
        /// Resolution builds the requested type and fills its constructor dependencies from the
        /// mappings in RegisterTypes, so every dependency of the facade must be registered there.
        /// </summary>
        private T Resolve<T>()
        {
            return _uContainer.Resolve<T>();
        }
        /// <summary>
        /// Runs from the constructor, before any Resolve, so every mapping exists by the time the
        /// facade is first built.
        /// </summary>
        private void RegisterTypes()
        {
            _uContainer.RegisterType<IApplicationFacade, RevitApplicationFacade>(new ContainerControlledLifetimeManager());
            _uContainer.RegisterType<IIsogypsumsCrossLineLauncher, RevitIsogypsumsCrossLineLauncher>(new ContainerControlledLifetimeManager());
            // With no lifetime manager the mapping is transient: each resolve or injection creates
            // a fresh object.
            _uContainer.RegisterType<IIsogypsumsCrossLineSetElevationLauncher, RevitIsogypsumCrossLineSetElevationLauncher>();
            _uContainer.RegisterType<ISetElevationsOptions, SetElevationsOptions>();
            _uContainer.RegisterType<IProjectCrossLineStorage, RevitProjectCrossLineStorage>();
            _uContainer.RegisterType<ICrossLineIntersectionCollector, RevitCrossLineIntersectionCollector>();
            _uContainer.RegisterType<IModelQueryFactory, RevitModelQueryFactory>();
            _uContainer.RegisterType<IIsogypsumElevationTextNotesCollector, RevitIsogypsumElevationTextNotesCollector>();
            _uContainer.RegisterType<IIsogypsumElevationTextNoteGenerator, RevitIsogypsumElevationTextNoteGenerator>();
            _uContainer.RegisterType<IIsogypsumElevationTextNoteStorage, RevitIsogypsumElevationTextNoteStorage>();
            _uContainer.RegisterType<IIsogypsumElevationNotesGenerator, RevitIsogypsumElevationNotesGenerator>();
            _uContainer.RegisterType<IIsogypsumsCrosslineTextNotesBuilder, RevitIsogypsumsCrosslineTextNotesBuilder>();
            _uContainer.RegisterType<IUpdaterRegistrator, RevitUpdaterRegistrator>();
            _uContainer.RegisterType<IIsogypsumToolsOptionsStorage, RevitIsogypsumToolsOptionsStorage>();
            _uContainer.RegisterType<IIsogypsumElevationControl, RevitIsogypsumElevationControl>();
            _uContainer.RegisterType<IModelLinesRibbon, RevitModelLinesRibbon>(new ContainerControlledLifetimeManager());
            _uContainer.RegisterType<ITransactionFactory, RevitTransactionFactory>();
            _uContainer.RegisterType<ISelectionFiltersFactory, RevitSelectionFiltersFactory>();
            _uContainer.RegisterType<IChainElementsCollector, RevitChainElementsCollector>();
            _uContainer.RegisterType<IDocumentSelectorPrototype, RevitDocumentSelector>();
        }
    }
}
