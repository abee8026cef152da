/*
 * Drives interactive curve picking for pasting curbs, either called directly through Start or run
 * as an external event handler through Execute. Start opens a transaction group, picks curves,
 * records state, sets a profile from a railing and posts messages. It then saves the view state
 * and rolls the whole group back, so nothing made during selection stays in the model. After
 * disposal it restores the view and shows the creation window.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using PasteCurb.Common.Constants;
using PasteCurb.Common.MultilangManagerNS;
using PasteCurb.Entities.ConformToCurveSetterNS;
using PasteCurb.Entities.CurbCreationWindowNS.CurbCreationWindowEventNS;
using PasteCurb.Entities.CurbCreatorNS;
using PasteCurb.Entities.InterfaceMangerNS;
using PasteCurb.Entities.SelectionManagerNS;
using PasteCurb.Entities.SelectionProviderNS;
using PasteCurb.Entities.TransactionManagerNS;
using PasteCurb.IoC;
using PasteCurb.Services.EventRaisers;
using NordeZa.InterfaceTools.ViewNavigatorNS;

internal sealed partial class SelectionProvider : ISelectionProvider, IExternalEventHandler
{
    private readonly IInterfaceManager interfaceManager;
    private readonly ISelectionManager _selectionManager;
    private readonly ICurbCreationWindowEvent curbCreationWindowEvent;
    private readonly ICurbCreator curbCreator;
    private readonly ITransactionManager transactionManager;
    private readonly IConformToCurveSetter _conformToCurveSetter;
    private readonly IMultiLangService multiLangManager;
    private UIApplication uiapp;
    private UIDocument uidoc;
    private Document doc;
    private ExternalEvent exEvent;
    /// <summary>
    /// Nullable, but Start dereferences it with the null-forgiving operator, so it must be assigned
    /// before Start runs.
    /// </summary>
    private IViewNavigator? _viewNavigator;

    public SelectionProvider(IInterfaceManager interfaceManager, ISelectionManager selectionManager,
        ICurbCreationWindowEvent curbCreationWindowEvent, ICurbCreator curbCreator,
        ITransactionManager transactionManager, IConformToCurveSetter conformToCurveSetter,
        IMultiLangService multiLangManager)
    {
        this.interfaceManager = interfaceManager;
        _selectionManager = selectionManager;
        this.curbCreationWindowEvent = curbCreationWindowEvent;
        this.curbCreator = curbCreator;
        this.transactionManager = transactionManager;
        _conformToCurveSetter = conformToCurveSetter;
        this.multiLangManager = multiLangManager;
    }

    public void Start(UIApplication uiapp)
    {
        InitLink(uiapp);
        // The group is built on the doc field, so that field must already hold the target document
        // at this point.
        var transaction = new TransactionGroup(doc);
        try
        {
            transactionManager.AvailableWarningsAsModeless(transaction);
            transaction.Start($"{multiLangManager.LoadByKey(MultiLangKey.transactGrCurbSelectionText)}");
            PickCurve();
            InitLink();
            SaveLastTick();
            SetProfileByRailing();
            PostMessages();
            // View state is saved before the rollback and restored only after the group has been
            // disposed.
            _viewNavigator!.Save(uidoc);
            transaction.RollBack();
        }
        finally
        {
            transaction.Dispose();
        }

        _viewNavigator!.Restore();
        ShowWindow();
    }
    /// <summary>
    /// IExternalEventHandler entry point. It runs the same Start flow with the UIApplication that
    /// Revit supplies.
    /// </summary>
    public void Execute(UIApplication app)
    {
        Start(app);
    }

    public string GetName()
    {
        return "PasteCurb";
    }

    public void InitEvent()
    {
        // Binds an ExternalEvent to this handler. exEvent has no value until this method has been
        // called.
        exEvent = ExternalEvent.Create(this);
    }
}
