/*
 * Holds a single Unity container for the add-in, created on first use through a thread-safe Lazy
 * and filled with every interface-to-class registration. Callers reach it only through the static
 * ApplicationFacade property and MainResolve, while the private constructor and Resolve keep the
 * container itself hidden. Seven registrations use ContainerControlledLifetimeManager and so hand
 * back one shared instance; the other nineteen are built anew on each resolve.
 */
using System;
using Autodesk.Revit.UI;
using Microsoft.Practices.Unity;
using PasteCurb.Common.MultilangManagerNS;
using PasteCurb.Common.RailingTypeManagerNS;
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
using PasteCurb.Entities.ConformToCurveSetterNS;

namespace PasteCurb.IoC
{
    public class IoCContainer
    {
        private readonly IUnityContainer _container;

        /// <summary>
        /// The first access to ApplicationFacade or MainResolve runs the constructor and
        /// RegisterAll; later accesses reuse the same container.
        /// </summary>
        private static readonly Lazy<IoCContainer> lazy = new Lazy<IoCContainer>(() => new IoCContainer());

        private IoCContainer()
        {
            _container = new UnityContainer();


            RegisterAll();
        }

        /// <summary>
        /// Resolved on every access, but the facade is registered with a container-controlled
        /// lifetime, so each call returns the same object.
        /// </summary>
        public static Services.IApplicationFacade ApplicationFacade => lazy.Value.Resolve<Services.IApplicationFacade>();

        /// <summary>
        /// Generic entry point for the rest of the add-in, for example to get the shared
        /// ILocalizationService for translated text.
        /// </summary>
        public static T MainResolve<T>()
        {
            return lazy.Value.Resolve<T>();
        }

        private T Resolve<T>()
        {
            return _container.Resolve<T>();
        }

        private void RegisterAll()
        {
            // The registrations can be chained because each RegisterType returns the container.
            // Types given a ContainerControlledLifetimeManager, such as the localization and
            // selection manager, live as long as the container. Types without one, such as the
            // creators and error dialogs, get a fresh instance per resolve, so nothing carries
            // over from one resolve to the next.
            _container.RegisterType<Services.IApplicationFacade, Services.ApplicationFacade2>(new ContainerControlledLifetimeManager())
                .RegisterType<ILocalizationService, MultiLangManager>(new ContainerControlledLifetimeManager())
                .RegisterType<IMessageSink, RevitVersion>(new ContainerControlledLifetimeManager())
                .RegisterType<ISynchronisationManager, SynchronisationManager>(new ContainerControlledLifetimeManager())
                .RegisterType<ITessellateToLineMessage, TessellateToLineMessage>()
                .RegisterType<IConformToCurveSetter, ConformToCurveSetter>(new ContainerControlledLifetimeManager())
                .RegisterType<IChangeToConformError, ChangeToConformError>()
                .RegisterType<ITransactionManager, TransactionManager>()
                .RegisterType<ITooDifficultGeometryHostMessage, TooDifficultGeometryHostMessage>()
                .RegisterType<ISetHostFailurePreprocessor, SetHostFailurePreprocessor>()
                .RegisterType<ISelectionManager, SelectionManager>(new ContainerControlledLifetimeManager())
                .RegisterType<ICurbCreationWindowEvent, CurbCreationWindowEvent>(new ContainerControlledLifetimeManager())
                .RegisterType<IErrorDialogCorruptRailing, ErrorDialogCorruptRailing>()
                .RegisterType<IErrorDialogCorruptOpening, ErrorDialogCorruptOpening>()
                .RegisterType<ICurbFailureProcessor, CurbFailureProcessor>()
                .RegisterType<IErrorDialogCorruptOffset, ErrorDialogCorruptOffset>()
                .RegisterType<IHostSetter, HostSetter>()
                .RegisterType<ICurveSimplifier, CurveSimplifierFromSydenix>()
                .RegisterType<ICurbCurvesSorter, CurbCurvesSorter>()
                .RegisterType<IOpeningCreator, OpeningCreator>()
                .RegisterType<IRailingCreator, RailingCreator>()
                .RegisterType<ICurbCreator, CurbCreator>()
                .RegisterType<ICurbCreationWindowHandler, CurbProfileSelectionHandler>()
                .RegisterType<IInterfaceManager, InterfaceManager>()
                .RegisterType<ISelectionProvider, CurbSelectionProvider>()
                .RegisterType<ISelectionWindow, SelectionWindowPresenter>();
        }

    }
}
