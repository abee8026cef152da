/*
 * Holds one shared Unity container that maps the plugin's service interfaces to their
 * implementations. The container is created lazily the first time the static instance is read. Its
 * constructor fills it through RegisterTypes before anything can be resolved. Resolve hands the
 * request to Unity, which builds the mapped concrete type and its constructor dependencies.
 */
using AI.RevitFloorIsogypsumGenerator.Entities;
using AI.RevitFloorIsogypsumGenerator.Entities.Curves;
using AI.RevitFloorIsogypsumGenerator.Entities.Isogypsums;
using AI.RevitFloorIsogypsumGenerator.Entities.Model;
using AI.RevitFloorIsogypsumGenerator.Entities.ModelSelection;
using AI.RevitFloorIsogypsumGenerator.Entities.Transactions;
using AI.RevitFloorIsogypsumGenerator.Services;
using AI.RevitFloorIsogypsumGenerator.Services.Implementation;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;

namespace AI.RevitFloorIsogypsumGenerator.IoC {
    /// <summary>
    /// Singleton container.
    /// </summary>
    public class IoCContainer {
        #region Instance
        /// <summary>
        /// Lazy in its default mode is thread-safe, so the factory runs once even if several
        /// threads read the instance first. The private constructor means this is the only
        /// IoCContainer.
        /// </summary>
        private static readonly Lazy<IoCContainer> instance = new Lazy<IoCContainer>(() => new IoCContainer());

        /// <summary>
        /// Creates the container and registers all implementations.
        /// </summary>
        private IoCContainer() {
            this.container = new UnityContainer();
            // Must follow the assignment above, because RegisterTypes calls methods on the
            // container field and would throw a NullReferenceException if it were still null.
            this.RegisterTypes();
        }
        #endregion

        /// <summary>
        /// Set once in the constructor and never replaced, so every resolution uses the same
        /// registrations.
        /// </summary>
        readonly IUnityContainer container;

        /// <summary>
        /// Resolves implementation of the requested type.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        T Resolve<T>() => this.container.Resolve<T>();

        /// <summary>
        /// Registers all implementations.
        /// </summary>
        void RegisterTypes() {
            // Each RegisterType returns the container, which lets the calls chain. Mappings
            // without a lifetime manager give a new object on every Resolve. Those with
            // ContainerControlledLifetimeManager (the two dialogs, the floor generator and the
            // application facade) are built once and then reused for as long as this single
            // container lives. IComparer<string> is mapped too, so any constructor that asks for a
            // string comparer receives RevitNamesComparer.
            this.container.RegisterType<IIsogypsumSourceSchemaBuilder, RevitIsogypsumSourceSchemaBuilder>()
                .RegisterType<IIsogypsumSource, RevitIsogypsumSource>()
                .RegisterType<IIsogypsumReferencePlaneName, RevitIsogypsumReferencePlaneName>()
                .RegisterType<IModelQueryFactory, RevitModelQueryFactory>()
                .RegisterType<IIsogypsumGenerator, RevitIsogypsumGenerator>()
                .RegisterType<IIsogypsumsCollector, RevitIsogypsumsCollector>()
                .RegisterType<IIsogypsumTriangleSectionLoopFactory, IsogypsumTriangleSectionLoopFactory>()
                .RegisterType<ITransactionFactory, RevitTransactionFactory>()
                .RegisterType<ICurveLoopsFactory, RevitCurveLoopsFactory>()
                .RegisterType<ILineStylesCollector, RevitLineStylesCollector>()
                .RegisterType<IIsogypsumElevationsFactory, IsogypsumElevationsFactory>()
                .RegisterType<IIsogypsumCurvesFactory, RevitIsogypsumCurvesFactory>()
                .RegisterType<ISelectionFiltersFactory, RevitSelectionFiltersFactory>()
                .RegisterType<IDocumentSelectorPrototype, RevitDocumentSelector>()
                .RegisterType<IIsogypsumsCreationOptionDialog, IsogypsumsCreationOptionDialog>()
                .RegisterType<IFloorOrphanedIsogypsumsAutomaticalDeleteDialog, RevitFloorOrphanedIsogypsumsAutomaticalDeleteDialog>(new ContainerControlledLifetimeManager())
                .RegisterType<IFloorIsogypsumsAutomaticalUpdateDialog, RevitFloorIsogypsumsAutomaticalUpdateDialog>(new ContainerControlledLifetimeManager())
                .RegisterType<IFloorIsogypsumsGenerator, RevitFloorIsogypsumsGenerator>(new ContainerControlledLifetimeManager())
                .RegisterType<ISaveSelectionFactory, RevitSaveSelectionFactory>()
                .RegisterType<IUpdatersFactory, RevitUpdatersFactory>()
                .RegisterType<IUpdaterRegistrator, RevitUpdaterRegistrator>()
                .RegisterType<IComparer<string>, RevitNamesComparer>()
                .RegisterType<IApplicationFacade, RevitApplicationFacade>(new ContainerControlledLifetimeManager());
        }
    }
}
