/*
 * Drives an interactive curb-selection session inside Revit. Execute, fired through the
 * ExternalEvent made by InitEvent, calls Start. Start opens a transaction group, prepares views
 * and highlights, then prompts for picks again and again until ShouldCancelSelection ends the
 * loop. Every document change made during the session is rolled back with the group, and the saved
 * view is restored afterwards. The outcome depends on the shared static CurrentState, whose
 * EscSender and Option this class both reads and writes: Apply builds curbs, ShowCurbWindow opens
 * the creation window, and any other value cancels the license run. Revert re-raises the same
 * event, so a failed apply or a window switch starts a fresh session.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using PasteCurb.Common.DTOClasses;
using PasteCurb.Common.Enumerations;
using PasteCurb.Common.Filters;
using PasteCurb.Common.MultilangManagerNS;
using PasteCurb.Entities.CurbCreationWindowNS.CurbCreationWindowEventNS;
using PasteCurb.Entities.CurbCreatorNS;
using PasteCurb.Entities.InterfaceMangerNS;
using PasteCurb.Entities.SelectionManagerNS;
using PasteCurb.Entities.SelectionProviderNS;
using PasteCurb.Entities.SelectionWindowNS.MainWindow.ViewModel;
using PasteCurb.Entities.TransactionManagerNS;
using LicenseManager;
using System;
using System.Reflection;
using PasteCurb.Entities.ConformToCurveSetterNS;
using NordeZa.InterfaceTools;
using NordeZa.InterfaceTools.ViewNavigatorNS;

internal sealed class CurbSelectionProvider : ISelectionProvider, IExternalEventHandler
{
    private readonly IInterfaceManager _interfaceManager; 
    private readonly ISelectionManager _selectionManager;
    private readonly ICurbCreationWindowEvent _curbCreationWindowEvent;
    private readonly ICurbCreator _curbCreator;
    private readonly ITransactionManager _transactionManager;
    private readonly IConformToCurveSetter _conformToCurveSetter;
    private readonly ILocalizationService _multiLanguageManager;

    private UIApplication _uiApp;
    private UIDocument _uiDoc;
    private Document _doc;
    private ExternalEvent _externalEvent;
    private IViewNavigator _viewNavigator;

    public CurbSelectionProvider(IInterfaceManager interfaceManager, 
                            ISelectionManager selectionManager, 
                            ICurbCreationWindowEvent curbCreationWindowEvent, 
                            ICurbCreator curbCreator, 
                            ITransactionManager transactionManager, 
                            IConformToCurveSetter conformToCurveSetter,
                            ILocalizationService multiLanguageManager)
    {
        _interfaceManager = interfaceManager;
        _selectionManager = selectionManager;
        _curbCreationWindowEvent = curbCreationWindowEvent;
        _curbCreator = curbCreator;
        _transactionManager = transactionManager;
        _conformToCurveSetter = conformToCurveSetter;
        _multiLanguageManager = multiLanguageManager;
    }

    public void Start(UIApplication uiApp)
    {
        InitializeGlobalContext(uiApp);

        // The group is rolled back rather than assimilated, so view visibility, highlight resets
        // and any other changes made while picking are discarded once the loop exits.
        using (var tg = new TransactionGroup(_doc))
        {
            _transactionManager.AvailableWarningsAsModeless(tg);
            tg.Start(_multiLanguageManager.Translate2(MultiLangKey.transactGrCurbSelectionText));

            SetViewsVisibility();
            ResetCurbCurveHighlights();
            ReHighlightAll();
            ResetTypes();
            LoopSelection();

            // The view is saved before the rollback and restored only after the group is disposed,
            // so the restore acts on the document after its changes are undone.
            _viewNavigator.Save(_uiDoc);
            tg.RollBack();
        }
        _viewNavigator.Restore();

        // This runs outside the group, so the curb creation done on Apply is kept.
        ProcessActionBySender();
    }

    private void ResetCurbCurveHighlights()
    {
        // Committed inside the group opened by Start, so this reset lasts only until that group is
        // rolled back.
        using (var tx = new Transaction(_doc))
        {
            tx.Start("transaction: Reset curbCurve to default");
            _conformToCurveSetter.ResetToAll();
            tx.Commit();
        }
    }

    private void ProcessActionBySender()
    {
        // EscSender holds whatever ended the selection loop. A loop stopped by an unexpected error
        // leaves it as User, so it falls to the cancel branch.
        switch (CurrentState.EscSender)
        {
            case EscSender.Apply:
                ApplyPressed();
                break;
            case EscSender.ShowCurbWindow:
                ProcessShowCurbWindow();
                break;
            default:
                EnvLicenseManagerProvider.GetInstance().Cancel(_uiApp, Assembly.GetExecutingAssembly().Location);
                break;
        }
    }

    private void ApplyPressed()
    {
        EnvLicenseManagerProvider.GetInstance().Run(_uiApp, Assembly.GetExecutingAssembly().Location);
        // Apply always starts in RentaVex mode, which lets HostSetter try tessellating failed
        // curves before reporting.
        CurrentState.SimplifyType = SimplifyType.RentaVex;
        var curbCurves = _selectionManager.GetCurbCurves();
        // The curves come from the picks gathered by the selection manager. The railing id and the
        // bound flag come from the window's view model.
        var info = new CurbCreationInfo(_doc,
                                        MainViewModelManager.GetRailingId(),
                                        curbCurves,
                                        MainViewModelManager.IsBound());
        var result = _curbCreator.Create(_uiApp, info);

        // On failure, Revert cancels the license run started above and re-raises the event,
        // putting the user back into selection.
        if (result)
        {
            EnvLicenseManagerProvider.GetInstance().Finish(_uiApp, Assembly.GetExecutingAssembly().Location);
            MainViewModelManager.CloseView();
            return;
        }

        Revert();
    }

    private void ResetTypes()
    {
        MainViewModelManager.ResetTypes();
    }

    private void ProcessShowCurbWindow()
    {
        // Cleared before raising the window event so ShowCurbWindow does not stay in the shared
        // state. Revert then restarts the selection session.
        CurrentState.EscSender = EscSender.User;

        _curbCreationWindowEvent.Raise();
        Revert();
    }

    private void ReHighlightAll()
    {
        _selectionManager.ReHighlightAll();
    }

    private void InitializeGlobalContext(UIApplication uiApp)
    {
        _uiApp = uiApp;
        _uiDoc = uiApp.ActiveUIDocument;
        _doc = _uiDoc.Document;
        _viewNavigator = WindowTools.ViewNavigator;
    }

    private void SetViewsVisibility()
    {
        _interfaceManager.SetViewsVisibility(_uiApp);
    }

    /// <summary>
    /// Each pass prompts once for the current Option. A pick that finishes normally only updates
    /// the window's something-selected flag and loops again, so the loop ends only through one of
    /// the catch blocks.
    /// </summary>
    private void LoopSelection()
    {
        while (true)
        {
            try
            {
                // Reset before each prompt. If something else sets EscSender while a pick is
                // waiting, that value survives into the catch below and decides whether to stop.
                CurrentState.EscSender = EscSender.User;
                switch (CurrentState.Option)
                {
                    case Option.Edge:
                        WholeEdgeSelection();
                        break;
                    case Option.TwoPoints:
                        PartEdgeSelection();
                        break;
                    case Option.Loop:
                        BatchSelection();
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }

                #region Window Manipulations in process of selection

                MainViewModelManager.SetIsSomethingSelected(_selectionManager.IsAnyHighlighted);

                #endregion
            }
            catch (Autodesk.Revit.Exceptions.OperationCanceledException)
            {
                // Revit throws this when a pick is cancelled. The loop continues with a fresh
                // prompt unless ShouldCancelSelection says to stop.
                if (ShouldCancelSelection)
                {
                    break;
                }
            }
            catch (Exception e)
            {
                // Forced to User so that, after the error is shown and the window closed,
                // ProcessActionBySender takes the cancel branch.
                CurrentState.EscSender = EscSender.User;
                TaskDialog.Show("Error", e.Message + "\n" + e.StackTrace);
                MainViewModelManager.CloseView();
                break;
            }
        }
    }

    private void BatchSelection()
    {
        var curbHostRef = _uiDoc.Selection.PickObject(ObjectType.PointOnElement,
            FiltersFactory.CurbHostSelectionFilter,
            _multiLanguageManager.Translate2(MultiLangKey.SelectHostText));
        _selectionManager.LoopSelection(_doc, curbHostRef);
    }

    private void PartEdgeSelection()
    {
        // Both points must be picked in one pass. Cancelling at the second prompt drops the first,
        // since nothing is passed on until both exist.
        var first = _uiDoc.Selection.PickObject(ObjectType.PointOnElement, 
                                                                    FiltersFactory.CurbHostSelectionFilter,
                                                                    _multiLanguageManager.Translate2(MultiLangKey.SelectFirstPointText));
        var second = _uiDoc.Selection.PickObject(ObjectType.PointOnElement,
                                                                     FiltersFactory.CurbHostSelectionFilter,
                                                                     _multiLanguageManager.Translate2(MultiLangKey.SelectSecondPointText));

        _selectionManager.PartEdgeSelection(_doc, first, second);
    }

    private void WholeEdgeSelection()
    {
        var selectResult = _uiDoc.Selection.PickObject(ObjectType.PointOnElement,
                                                                       FiltersFactory.CurbHostSelectionFilter,
                                                                       _multiLanguageManager.Translate2(MultiLangKey.SelectEdgeText));
        _selectionManager.WholeEdgeSelection(_doc, selectResult);
    }

    private bool ShouldCancelSelection
    {
        get
        {
            // This getter has a side effect: Radiobutton is consumed and turned back into User, so
            // the loop keeps going and the next pass reads the current Option.
            switch (CurrentState.EscSender)
            {
                case EscSender.Radiobutton:
                    CurrentState.EscSender = EscSender.User;
                    return false;
                case EscSender.User:
                    // A plain Esc from the user stops the loop only when the window is no longer
                    // active. Esc while the window is active just prompts again.
                    return !CurrentState.IsWindowActive;
                case EscSender.Cancel:
                case EscSender.Apply:
                case EscSender.RollBack:
                    return true;
                default:
                    return true;
            }
        }
    } 

    public void InitEvent()
    {
        // Must run before Revert can restart a session. Until then _externalEvent is null, and
        // Revert only cancels the license run.
        _externalEvent = ExternalEvent.Create(this);
    }

    private void Revert()
    {
        EnvLicenseManagerProvider.GetInstance().Cancel(_uiApp, Assembly.GetExecutingAssembly().Location);
        if (_externalEvent == null)
        {
            return;
        }

        if (_externalEvent.IsPending)
        {
            return;
        }

        _externalEvent.Raise();
    }

    public void Execute(UIApplication app)
    {
        Start(app);
    }

    public string GetName()
    {
        return "MainWindow";
    }
}
