/*
 * Drives one interactive editing session as a state machine whose current CommandId lives in
 * ServiceLocator.Instance. GetAddinState first sets up the session: active document,
 * SelectHostState, a fresh stack, opacity elevation mode and highlight scale 0.5. It then loops,
 * dispatching on the current state each pass until a handler returns true. Handlers make their
 * document changes inside named transactions and mostly set the state back to SelectHostState, so
 * the next pass asks for a host again. When the loop ends, pending loose rebars are committed
 * unless the session is in delete state, and the bound element is released.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ViewChangeManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed partial class TopographyEditWorkflow2 : IAddinState
{
    private readonly ISelectionFilterFactory _filterForGeometryManager;
    private readonly ITopoPointEditor _hostAdditionSwitch;
    private readonly IPropertyBinder _highlightManager;
    private readonly IElementBinder _rebarManager;
    private readonly IChangeTracker _commitCancelCommand;
    private readonly IViewChangeManager _viewChangeManager;
    private readonly IEditCommandRunner _rebarAdditionManager;
    private readonly IPanelHost _panelHost;
    private UIDocument _uiDocument;
    private Document _document;
    /// <summary>
    /// Each commit pushes the topo points it handed to the editor; a new stack is made for every
    /// session.
    /// </summary>
    private Stack<IList<ITopoPoint>> _deletedHostsCollection;

    public TopographyEditWorkflow2
    (
        ISelectionFilterFactory filterForGeometryManager,
        IPropertyBinder highlightManager,
        ITopoPointEditor hostAdditionSwitch,
        IEditCommandRunner rebarAdditionManager,
        IChangeTracker commitCancelCommand,
        IElementBinder rebarManager,
        IViewChangeManager viewChangeManager,
        IPanelHost panelHost
    )
    {
        _filterForGeometryManager = filterForGeometryManager;
        _highlightManager = highlightManager;
        _hostAdditionSwitch = hostAdditionSwitch;
        _rebarManager = rebarManager;
        _commitCancelCommand = commitCancelCommand;
        _viewChangeManager = viewChangeManager;
        _rebarAdditionManager = rebarAdditionManager;
        _panelHost = panelHost;
    }

    public (bool isSuccess, bool isCancel) GetAddinState(UIApplication uiApplication)
    {
        InitializeOperationScreen(uiApplication);
        return ExecuteOperationScreen();
    }

    private void InitializeOperationScreen(UIApplication uiApplication)
    {
        _uiDocument = uiApplication.ActiveUIDocument;
        _document = uiApplication.ActiveUIDocument.Document;
        ServiceLocator.Instance.Set(CommandId.SelectHostState);
        _deletedHostsCollection = new Stack<IList<ITopoPoint>>();
        ServiceLocator.Instance.Set(ElevationMode.Opacity);
        _highlightManager.SetScale(.5);
    }

    private (bool isSuccess, bool isCancel) ExecuteOperationScreen()
    {
        while (true)
        {
            if (TryExecute())
                break;
        }

        ReleaseLooseRebarsAndDelete();
        RollbackAllTransactions();

        // Always reports neither success nor cancel.
        return (false, false);
    }


    private void ReleaseLooseRebarsAndDelete()
    {
        // Points pending in delete state are not committed; otherwise a commit runs only when the
        // editor has a current item and the element binder is initialized.
        if (ServiceLocator.Instance.Get().Equals(CommandId.DeleteHostState))
            return;
        if (!_hostAdditionSwitch.TryGetCurrent())
            return;
        if (!_rebarManager.IsInitialized)
            return;
        // OnHostCommit sets the state to SelectHostState, so the state read here is restored
        // afterwards.
        var toolScreenState = ServiceLocator.Instance.Get();
        OnHostCommit();
        ServiceLocator.Instance.Set(toolScreenState);
    }

    private void RollbackAllTransactions()
    {
        using (var transaction = new Transaction(_document))
        {
            transaction.Start(ResourceCache.GetString(2099181405));
            _rebarManager.UnbindElement();
            transaction.Commit();
        }
    }

    private bool TryExecute()
    {
        // ErrorState, or the locator reporting off, stops the loop; a state not in the switch
        // below also stops it.
        if (ServiceLocator.Instance.Get().Equals(CommandId.ErrorState))
            return true;

        if (!ServiceLocator.Instance.IsOn())
            return true;

        switch (ServiceLocator.Instance.Get())
        {
            case CommandId.SelectHostState:
                return OnHostSelect();
            case CommandId.DeleteHostState:
                return OnHostDelete();
            case CommandId.TransferRebarState:
                return OnHostCommit();
            case CommandId.AddRebarState:
                return OnRebarAdditionSelect();
            case CommandId.EditorStateComplite:
                return OnEditorStateComplite();
        }

        return true;
    }

    private bool OnEditorStateComplite()
    {
        _rebarAdditionManager.Abort();
        ServiceLocator.Instance.Set(CommandId.SelectHostState);
        return false;
    }

    private bool OnRebarAdditionSelect()
    {
        _rebarAdditionManager.RunCommand();
        ServiceLocator.Instance.Set(CommandId.SelectHostState);
        return false;
    }

    private bool OnHostCommit()
    {
        // Loose rebars are taken in their own committed transaction before the editor switches to
        // them. They are then pushed on the stack, and RollbackAllTransactions unbinds the
        // element.
        var deletedHosts = GetLooseRebars();
        _hostAdditionSwitch.Switch(deletedHosts);
        _deletedHostsCollection.Push(deletedHosts);
        ServiceLocator.Instance.Set(CommandId.SelectHostState);
        RollbackAllTransactions();
        _highlightManager.SetScale(0.5);
        return false;
    }

    private IList<ITopoPoint> GetLooseRebars()
    {
        using (var transaction = new Transaction(_document))
        {
            transaction.Start(ResourceCache.GetString(2099180940));
            var deletedHosts = _rebarManager.GetLooseRebars();
            transaction.Commit();
            return deletedHosts;
        }
    }

    private bool OnHostSelect()
    {
        var reference = SelectHost();
        // When nothing is picked, the method returns false, so the loop runs again with the state
        // unchanged.
        if (reference == null)
            return false;


        using (var transaction = new Transaction(_document))
        {
            transaction.Start(ResourceCache.GetString(2099180956));
            _rebarManager.BindElement(reference);
            transaction.Commit();
            return false;
        }
    }

    private bool OnHostDelete()
    {
        using (var transaction = new Transaction(_document))
        {
            transaction.Start(ResourceCache.GetString(2099180974));
            _rebarManager.ReleaseLooseRebars();
            transaction.Commit();
        }

        // After the release is committed, the session goes back to host selection.
        ServiceLocator.Instance.Set(CommandId.SelectHostState);
        return false;
    }
}
