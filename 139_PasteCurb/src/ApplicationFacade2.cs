/*
 * Wires the add-in together at two points in its life. Start, called with the
 * UIControlledApplication, initialises localisation, registers the Revit updaters, the translated
 * messages and the error dialogs, and hands the application to the synchronisation manager.
 * PasteCurb is called with a UIApplication on each run of the command. It first resets per-run
 * state and initialises events, then shows the selection window, and only afterwards starts the
 * selection provider. Every collaborator arrives through the constructor and is held read-only, so
 * the facade keeps no state of its own beyond those references.
 */
using Autodesk.Revit.UI;
using PasteCurb.Common.MultilangManagerNS;
using PasteCurb.Common.PressKeyNS;
using PasteCurb.Entities.CurbCreationWindowNS.CurbCreationWindowEventNS;
using PasteCurb.Entities.CurbCreatorNS.ErrorDialogues.ErrorDialogCorruptOffsetNS;
using PasteCurb.Entities.CurbCreatorNS.ErrorDialogues.ErrorDialogCorruptOpeningNS;
using PasteCurb.Entities.CurbCreatorNS.ErrorDialogues.ErrorDialogCorruptRailingNS;
using PasteCurb.Entities.MessagesNS.ChangeToConformErrorNS;
using PasteCurb.Entities.MessagesNS.TessellateToLineMessageNS;
using PasteCurb.Entities.MessagesNS.TooDifficultGeometryHostMessageNS;
using PasteCurb.Entities.SelectionManagerNS;
using PasteCurb.Entities.SelectionProviderNS;
using PasteCurb.Entities.SelectionWindowNS;
using PasteCurb.Entities.SelectionWindowNS.MainWindow.ViewModel;
using PasteCurb.Entities.Storages;
using PasteCurb.Entities.SynchronisationManagerNS;
using PasteCurb.Events.CheckProfileInRailingTypeEventNS;
using PasteCurb.Messages;
using PasteCurb.Services;
using PasteCurb.Updaters;
using PasteCurb.Updaters.CurbUpdaters;
using RentaVex;
using Autodesk.Revit.DB.Architecture;
using PasteCurb.Entities.ConformToCurveSetterNS;

namespace PasteCurb.Services
{
    internal sealed class ApplicationFacade2 : IApplicationFacade
    {
            private readonly ISelectionWindow _selectionWindow;
            private readonly ISelectionProvider _selectionProvider;
            private readonly ICurbCreationWindowEvent _curbCreationWindowEvent;
            private readonly IErrorDialogCorruptOffset _errorDialogCorruptOffset;
            private readonly ISelectionManager _selectionManager;
            private readonly IErrorDialogCorruptRailing _errorDialogCorruptRailing;
            private readonly IErrorDialogCorruptOpening _errorDialogCorruptOpening;
            private readonly ITooDifficultGeometryHostMessage _tooDifficultGeometryHostMessage;
            private readonly IChangeToConformError _changeToConformError;
            private readonly IConformToCurveSetter _conformToCurveSetter;
            private readonly ITessellateToLineMessage _tessellateToLineMessage;
            private readonly ISynchronisationManager _synchronisationManager;
            /// <summary>
            /// Despite its name, this sink is used here only to read and store the running host's
            /// version number on each command run.
            /// </summary>
            private readonly IMessageSink _validator;
            private readonly ILocalizationService _multiLanService;

            /// <summary>
            /// Only stores the fourteen injected services; no work happens until Start or PasteCurb
            /// is called.
            /// </summary>
            public ApplicationFacade2(ISelectionWindow selectionWindow, 
                                     ISelectionProvider selectionProvider,
                                     ICurbCreationWindowEvent curbCreationWindowEvent, 
                                     IErrorDialogCorruptOffset errorDialogCorruptOffset, 
                                     ISelectionManager selectionManager, 
                                     IErrorDialogCorruptRailing errorDialogCorruptRailing, 
                                     IErrorDialogCorruptOpening errorDialogCorruptOpening, 
                                     ITooDifficultGeometryHostMessage tooDifficultGeometryHostMessage, 
                                     IChangeToConformError changeToConformError, 
                                     IConformToCurveSetter conformToCurveSetter, 
                                     ITessellateToLineMessage tessellateToLineMessage, 
                                     ISynchronisationManager synchronisationManager,
                                     IMessageSink validator,
                                     ILocalizationService multiLanService)
            {
                    _selectionWindow = selectionWindow;
                    _selectionProvider = selectionProvider;
                    _curbCreationWindowEvent = curbCreationWindowEvent;
                    _errorDialogCorruptOffset = errorDialogCorruptOffset;
                    _selectionManager = selectionManager;
                    _errorDialogCorruptRailing = errorDialogCorruptRailing;
                    _errorDialogCorruptOpening = errorDialogCorruptOpening;
                    _tooDifficultGeometryHostMessage = tooDifficultGeometryHostMessage;
                    _changeToConformError = changeToConformError;
                    _conformToCurveSetter = conformToCurveSetter;
                    _tessellateToLineMessage = tessellateToLineMessage;
                    _synchronisationManager = synchronisationManager;
                    _validator = validator;
                    _multiLanService = multiLanService;
            }

            /// <summary>
            /// Init must come first because it resets the selection manager and the main view model
            /// manager and initialises events before the window and provider use them.
            /// </summary>
            public void PasteCurb(UIApplication commandData)
            {
                    Init(commandData);
                    _selectionWindow.Show(commandData);
                    // The provider is started only after the window has been shown.
                    _selectionProvider.Start(commandData);
            }

            private void Init(UIApplication commandData)
            {
                    // PressKey is static and receives the current UIApplication again on every
                    // run.
                    PressKey.Init(commandData);
                    MainViewModelManager.Reset();
                    _selectionManager.Reset();
                    _curbCreationWindowEvent.Init();
                    _selectionProvider.InitEvent();
                    // The instance is discarded; the constructor call is kept only for whatever setup
                    // RentaVex performs with these arguments.
                    new RentaVex.RentaVex(0.03937008, 15);
                    // Needs an open document: ActiveUIDocument is dereferenced directly, so with
                    // no active document this call throws.
                    _conformToCurveSetter.Init(commandData.ActiveUIDocument.Document);

                    // The version is read on every run, at the end of Init, so later checks in the
                    // run see the host that is actually running.
                    _validator.ReadVersionNumber(commandData);
            }

            /// <summary>
            /// Startup order: localisation is initialised first, before any messages or dialogs are
            /// registered. The overload with the application registers the Revit updaters, the
            /// parameterless overload registers the dialogs and messages, and synchronisation is
            /// registered last.
            /// </summary>
            public void Start(UIControlledApplication commandData)
            {
                    InitFromIoCContainer();
                    RegisterHandlers(commandData);
                    RegisterTranslatedMessages();
                    RegisterHandlers();
                    RegisterServices(commandData);
            }

            private void InitFromIoCContainer()
            {
                _multiLanService.Init();
            }

            private void RegisterServices(UIControlledApplication commandData)
            {
                    _synchronisationManager.Register(commandData);
            }

            /// <summary>
            /// Initialises three static message classes and the injected host-geometry message once
            /// at startup.
            /// </summary>
            private void RegisterTranslatedMessages()
            {
                    MessageDetachFromUpdating.Initialise();
                    MessageRailingTypeIsInvalid.Initialise();
                    MessageNotForAllBoundCurbs.Initialise();
                    _tooDifficultGeometryHostMessage.Initialise();
            }

            /// <summary>
            /// Each updater is registered through its own static helper, which builds it from the
            /// add-in id of commandData. RailingUpdater2.RegisterUpdater shows the pattern: create
            /// with ActiveAddInId, then pass to RevitUpdaterRegister.
            /// </summary>
            private void RegisterHandlers(UIControlledApplication commandData)
            {
                    RailingUpdater3.RegisterUpdater(commandData);
                    RailingOpeningUpdater.RegisterUpdater(commandData);
                    RailingUpdater2.RegisterUpdater(commandData);
                    RailingUpdater.RegisterUpdater(commandData);
                    CurbChangeTypeUpdater.Register(commandData);
                    CurbCreateUpdater.Register(commandData);
            }

            /// <summary>
            /// Parameterless overload: registers the three corrupt-input error dialogs and
            /// initialises two injected messages and one static message; it needs no Revit
            /// application object.
            /// </summary>
            private void RegisterHandlers()
            {
                    _errorDialogCorruptOffset.Register();
                    _errorDialogCorruptRailing.Register();
                    _errorDialogCorruptOpening.Register();
                    _changeToConformError.Initialise();
                    _tessellateToLineMessage.Initialise();
                    MessageFailSetHost.Initialise();
            }
    }
}
