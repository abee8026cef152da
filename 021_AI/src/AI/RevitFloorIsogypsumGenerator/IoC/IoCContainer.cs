/*
 * Builds one Unity container that maps each service interface of the floor isogypsum generator to
 * its implementation, and exposes only the application facade from it. The container is created
 * lazily on the first read of ApplicationFacade, and its constructor registers every mapping
 * before any Resolve can run. Plainly registered types get a new instance on each resolve. The
 * floors generator, both automatic dialogs and the facade are kept as one instance for the
 * container's lifetime.
 */
using System.Collections.Generic;
using System.Linq;
using AI.RevitFloorIsogypsumGenerator.Entities;
using Terracing.CurveFunctions;
using AI.RevitFloorIsogypsumGenerator.Entities.Isogypsums;
using AI.RevitFloorIsogypsumGenerator.Entities.Model;
using AI.RevitFloorIsogypsumGenerator.Entities.ModelSelection;
using AI.RevitFloorIsogypsumGenerator.Entities.Transactions;
using AI.RevitFloorIsogypsumGenerator.Services;
using AI.RevitFloorIsogypsumGenerator.Services.Implementation;
using Unity;
using Unity.Lifetime;


namespace AI.RevitFloorIsogypsumGenerator.IoC
{
    using RevitApplicationFacade = AI.RevitFloorIsogypsumGenerator.Services.Implementation.RevitApplicationFacade; // inside the namespace: 182's global RevitApplicationFacade is another class

    /// <summary>
    ///     The container class for Inversion of Control pattern.
    /// </summary>
    public class IoCContainer
    {
        /// <summary>
        ///     The container for performing IoC pattern.
        /// </summary>
        private readonly IUnityContainer _unityContainer;
        /// <summary>
        /// Private, so the lazily created static instance is the only container; registrations
        /// finish here before Resolve becomes reachable.
        /// </summary>
        private IoCContainer()
        {
            this._unityContainer = new UnityContainer();

            this.RegisterTypes();
        }

        /// <summary>
        ///     Gets a static instance of IoC container.
        /// </summary>
        private static readonly System.Lazy<IoCContainer>
            _Instance = new System.Lazy<IoCContainer>(() => new IoCContainer());

        /// <summary>
        /// Unity builds the requested type from the mappings in RegisterTypes, filling constructor
        /// parameters of registered interfaces recursively; an interface without a mapping cannot
        /// be built and the call throws.
        /// </summary>
        private T Resolve<T>()
        {
            return this._unityContainer.Resolve<T>();
        }

        # region Types registration

        /// <summary>
        ///     The main method of the IoC container in which all
        ///     types are registered.
        /// </summary>
        private void RegisterTypes()
        {
            // Registrations without a lifetime manager are transient: each Resolve, and each
            // constructor parameter of that type, gets a fresh object.
            this._unityContainer
                .RegisterType<IDocumentSelectorPrototype, RevitDocumentSelector>();

            this._unityContainer
                .RegisterType<ISelectionFiltersFactory, RevitSelectionFiltersFactory>();

            this._unityContainer
                .RegisterType<ITransactionFactory, RevitTransactionFactory>();

            this._unityContainer
                .RegisterType<ICurveLoopsFactory, RevitCurveLoopsFactory>();

            this._unityContainer
                .RegisterType<ILineStylesCollector, RevitLineStylesCollector>();

            this._unityContainer
                .RegisterType<IIsogypsumSourceSchemaBuilder, RevitIsogypsumSourceSchemaBuilder>();

            this._unityContainer
                .RegisterType<IIsogypsumSource, RevitIsogypsumSource>();

            this._unityContainer
                .RegisterType<IModelQueryFactory, RevitModelQueryFactory>();

            this._unityContainer
                .RegisterType<IIsogypsumsCollector, RevitIsogypsumsCollector>();

            this._unityContainer
                .RegisterType<IIsogypsumReferencePlaneName, RevitIsogypsumReferencePlaneName>();

            this._unityContainer
                .RegisterType<IIsogypsumCurvesFactory, RevitIsogypsumCurvesFactory>();

            this._unityContainer
                .RegisterType<IIsogypsumElevationsFactory, IsogypsumElevationsFactory>();

            this._unityContainer
                .RegisterType<IIsogypsumTriangleSectionLoopFactory, IsogypsumTriangleSectionLoopFactory>();

            this._unityContainer
                .RegisterType<IIsogypsumGenerator, RevitIsogypsumGenerator>();

            // ContainerControlledLifetimeManager keeps the first generator created and hands that
            // same object to every later resolve from this container.
            this._unityContainer
                .RegisterType<IFloorIsogypsumsGenerator, RevitFloorIsogypsumsGenerator>(new ContainerControlledLifetimeManager());

            // Any constructor asking for IComparer<string> receives a RevitNamesComparer.
            this._unityContainer
                .RegisterType<IComparer<string>, RevitNamesComparer>();

            this._unityContainer
                .RegisterType<IIsogypsumsCreationOptionDialog, IsogypsumsCreationOptionDialog>();

            // This dialog and the orphan-delete dialog below are singletons, like the generator,
            // so any state they hold persists between resolves.
            this._unityContainer
                .RegisterType<IFloorIsogypsumsAutomaticalUpdateDialog, RevitFloorIsogypsumsAutomaticalUpdateDialog>(new ContainerControlledLifetimeManager());
            
            this._unityContainer
                .RegisterType<IFloorOrphanedIsogypsumsAutomaticalDeleteDialog, RevitFloorOrphanedIsogypsumsAutomaticalDeleteDialog>(new ContainerControlledLifetimeManager());

            // Because the facade is a singleton, repeated reads of ApplicationFacade return the
            // same object even though each read calls Resolve.
            this._unityContainer.RegisterType<IApplicationFacade,RevitApplicationFacade>(new ContainerControlledLifetimeManager());

            this._unityContainer
                .RegisterType<IUpdaterRegistrator, RevitUpdaterRegistrator>();

            this._unityContainer
                .RegisterType<IUpdatersFactory, RevitUpdatersFactory>();

            this._unityContainer
                .RegisterType<ISaveSelectionFactory, RevitSaveSelectionFactory>();
        }

        #endregion

        #region Properties

        /// <summary>
        ///     Gets the application facade resolved from the static instance of IoC container.
        /// </summary>
        public static IApplicationFacade ApplicationFacade => _Instance.Value.Resolve<IApplicationFacade>();

        #endregion
    }

}
