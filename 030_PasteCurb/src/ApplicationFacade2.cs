/*
 * Receives its collaborators through the constructor and offers two entry points into the add-in.
 * Start runs once with the UIControlledApplication at startup and wires events and initialization
 * in a fixed order. PasteCurb runs per command with a UIApplication: it subscribes to events,
 * shows the selection window and then starts curve selection. The injected windows, error dialogs,
 * managers and the language service are kept in readonly fields so the subscription and
 * initialization helpers can reach them.
 */
using Autodesk.Revit.UI;
using PasteCurb.Common.ExceptionsNS;
using PasteCurb.Common.MultilangManagerNS;
using PasteCurb.Entities.ConformToCurveSetterNS;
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
using PasteCurb.Entities.SynchronisationManagerNS;
using PasteCurb.IoC;
using PasteCurb.Services;

internal sealed partial class ApplicationFacade2 : IApplicationFacade
{
    private readonly ISelectionWindow selectionWindow;

    private readonly ISelectionProvider selectionProvider;

    private readonly ICurbCreationWindowEvent curbCreationWindowEvent;

    private readonly IErrorDialogCorruptOffset errorCorruptOffset;

    private readonly ISelectionManager selectionManager;

    private readonly IErrorDialogCorruptRailing errorCorruptRailing;

    private readonly IErrorDialogCorruptOpening errorCorruptOpening;

    private readonly ITooDifficultGeometryHostMessage errDifficultHostGeometry;

    private readonly IChangeToConformError errChangeToConform;

    private readonly IConformToCurveSetter conformToCurveSetter;

    private readonly ITessellateToLineMessage tessellateToLineMessage;

    private readonly ISynchronisationManager synchronisationManager;

    private readonly AppInitializer appInitializer;

    private readonly IMultiLangService multiLangManager;

    /// <summary>
    /// Every argument is stored as given, with no null checks. The curveSelectionManager argument
    /// becomes the selectionProvider field, and multiLanManager becomes multiLangManager.
    /// </summary>
    public ApplicationFacade2(ISelectionWindow selectionWindow,
        ISelectionProvider curveSelectionManager,
        ICurbCreationWindowEvent curbCreationWindowEvent,
        IErrorDialogCorruptOffset errorCorruptOffset,
        ISelectionManager selectionManager,
        IErrorDialogCorruptRailing errorCorruptRailing,
        IErrorDialogCorruptOpening errorCorruptOpening,
        ITooDifficultGeometryHostMessage errDifficultHostGeometry,
        IChangeToConformError errChangeToConform,
        IConformToCurveSetter conformToCurveSetter,
        ITessellateToLineMessage tessellateToLineMessage,
        ISynchronisationManager synchronisationManager,
        AppInitializer appInitializer,
        IMultiLangService multiLanManager)
    {
        this.selectionWindow = selectionWindow;
        this.selectionProvider = curveSelectionManager;
        this.curbCreationWindowEvent = curbCreationWindowEvent;
        this.errorCorruptOffset = errorCorruptOffset;
        this.selectionManager = selectionManager;
        this.errorCorruptRailing = errorCorruptRailing;
        this.errorCorruptOpening = errorCorruptOpening;
        this.errDifficultHostGeometry = errDifficultHostGeometry;
        this.errChangeToConform = errChangeToConform;
        this.conformToCurveSetter = conformToCurveSetter;
        this.tessellateToLineMessage = tessellateToLineMessage;
        this.synchronisationManager = synchronisationManager;
        this.appInitializer = appInitializer;
        this.multiLangManager = multiLanManager;
    }

    public void PasteCurb(UIApplication uiapp)
    {
        // Subscribing first attaches the handlers tied to this UIApplication before the selection
        // window or the selection provider can raise anything.
        SubscribeToEvents(uiapp);

        selectionWindow.Show(uiapp);

        // Selection begins only after the window has been shown, using the same UIApplication.
        selectionProvider.Start(uiapp);
    }

    public void Start(UIControlledApplication uiapp)
    {
        // At startup the parameterless subscription runs first, then Initialize, the route-event
        // subscription and event initialization. The UIControlledApplication overload of
        // SubscribeToEvents runs last, after all the others are set up. Reordering these calls
        // changes what is already in place when each step runs.
        SubscribeToEvents();

        Initialize(uiapp);

        SubscribeRouteEvent();

        InitEvents();

        SubscribeToEvents(uiapp);
    }
}
