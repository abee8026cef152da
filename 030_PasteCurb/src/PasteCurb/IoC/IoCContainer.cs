/*
 * Holds one Unity container for the add-in, created lazily on first use and filled with its
 * interface-to-class mappings as soon as it is built. Other code reaches services through static
 * members of this class, as App does with ApplicationFacade and the messages do with MainResolve.
 * Because construction and registration happen together in the private constructor, no caller can
 * ever see a container without its mappings.
 */
using System;
using PasteCurb.Entities.ConformToCurveSetterNS;
using PasteCurb.Entities.CurbCreationWindowNS.CurbCreationWindowEventNS;
using PasteCurb.Entities.CurbCreatorNS;
using PasteCurb.Entities.CurbCreatorNS.CurbCurvesSorterNS;
using PasteCurb.Entities.CurbCreatorNS.CurveSimplifierNS;
using PasteCurb.Entities.CurbCreatorNS.ErrorDialogues.ErrorDialogCorruptOffsetNS;
using PasteCurb.Entities.CurbCreatorNS.ErrorDialogues.ErrorDialogCorruptOpeningNS;
using PasteCurb.Entities.CurbCreatorNS.ErrorDialogues.ErrorDialogCorruptRailingNS;
using PasteCurb.Entities.CurbCreatorNS.HostSetterNS;
using PasteCurb.Entities.CurbCreatorNS.OpeningCreatorNS;
using PasteCurb.Entities.CurbCreatorNS.RailingCreatorNS;
using PasteCurb.Entities.FailureProcessorNS;
using PasteCurb.Entities.InterfaceMangerNS;
using PasteCurb.Entities.MessagesNS.ChangeToConformErrorNS;
using PasteCurb.Entities.MessagesNS.TessellateToLineMessageNS;
using PasteCurb.Entities.MessagesNS.TooDifficultGeometryHostMessageNS;
using PasteCurb.Entities.SelectionManagerNS;
using PasteCurb.Entities.SelectionProviderNS;
using PasteCurb.Entities.SelectionWindowNS;
using PasteCurb.Entities.SetHostFailurePreprocessorNS;
using PasteCurb.Entities.SynchronisationManagerNS;
using PasteCurb.Entities.TransactionManagerNS;
using PasteCurb.Services;
using Unity;
using Unity.Lifetime;

namespace PasteCurb.IoC
{
    public class IoCContainer
    {
        /// <summary>
        /// Private, so instances come only from _lazy; registration runs once, right after the
        /// container is created and before anything can resolve from it.
        /// </summary>
        private IoCContainer()
        {
            _iocContainer = new UnityContainer();
            RegisterAllTypes();
        }
        /// <summary>
        /// Lazy&lt;T&gt; in its default mode defers creation to the first access and builds the
        /// container only once, even if several threads ask for it at the same time.
        /// </summary>
        private static readonly Lazy<IoCContainer> _lazy =
            new Lazy<IoCContainer>(() => new IoCContainer());
        private readonly IUnityContainer _iocContainer;

        /// <summary>
        /// Uses the mappings registered below; Unity can build an unregistered concrete class
        /// directly, but resolving an unregistered interface fails.
        /// </summary>
        private T Resolve<T>()
        {
            return _iocContainer.Resolve<T>();
        }

        private void RegisterAllTypes()
        {
            // Each RegisterType returns the container, which lets the calls chain. Mappings
            // without a lifetime manager give a new object on every resolve, so those services
            // keep no state between calls. Mappings given ContainerControlledLifetimeManager share
            // one instance for the life of the container, so any state they hold is seen by every
            // caller that resolves them. Registering the same interface a second time would
            // replace the earlier mapping.
            _iocContainer.RegisterType<ISelectionWindow                   , SelectionWindowPresenter           >()
                         .RegisterType<ISelectionProvider                 , SelectionProvider                  >()
                         .RegisterType<IInterfaceManager                  , InterfaceManager                   >()
                         .RegisterType<ICurbCreationWindowHandler         , SelectProfileEventHandler          >()
                         .RegisterType<ICurbCreator                       , CurbCreator                        >()
                         .RegisterType<IRailingCreator                    , RailingCreator                     >()
                         .RegisterType<IOpeningCreator                    , OpeningCreator                     >()
                         .RegisterType<ICurbCurvesSorter                  , CurbCurvesSorter                   >()
                         .RegisterType<ICurveSimplifier                   , CurveSimplifierFromSydenix            >()
                         .RegisterType<IHostSetter                        , CurbHostSetter                     >()
                         .RegisterType<IErrorDialogCorruptOffset          , ErrorDialogCorruptOffset           >()
                         .RegisterType<ICurbFailureProcessor              , CurbFailureProcessor               >()
                         .RegisterType<IErrorDialogCorruptRailing         , ErrorDialogCorruptRailing          >()
                         .RegisterType<IErrorDialogCorruptOpening         , ErrorDialogCorruptOpening          >()
                         .RegisterType<ISelectionManager                  , SelectionManager                   >(new ContainerControlledLifetimeManager())
                         .RegisterType<ICurbCreationWindowEvent           , CurbCreationWindowEvent            >(new ContainerControlledLifetimeManager())
                         .RegisterType<ISetHostFailurePreprocessor        , SetHostFailurePreprocessor         >()
                         .RegisterType<ITooDifficultGeometryHostMessage   , TooDifficultGeometryHostMessage    >()
                         .RegisterType<ITransactionManager                , TransactionManager                 >()
                         .RegisterType<IChangeToConformError              , ChangeToConformError               >()
                         .RegisterType<IConformToCurveSetter              , ConformToCurveSetter               >(new ContainerControlledLifetimeManager())
                         .RegisterType<ITessellateToLineMessage           , TessellateToLineMessage            >()
                         .RegisterType<ISynchronisationManager            , SynchronisationManager             >(new ContainerControlledLifetimeManager())
                         .RegisterType<AppInitializer                     , OptionalIntHolder                  >(new ContainerControlledLifetimeManager())
                         .RegisterType<IMultiLangService                  , DefaultTexts                       >(new ContainerControlledLifetimeManager())
                         .RegisterType<IApplicationFacade                 , ApplicationFacade2                 >(new ContainerControlledLifetimeManager());
        }
    }
}
