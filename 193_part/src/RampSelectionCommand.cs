/// <summary>
/// Runs curb-ramp selection work inside Revit transactions and coordinates the collaborators it
/// receives at construction. ProcessSelection evaluates a selection inside a transaction group that
/// is rolled back afterwards, so model edits made while computing the data do not persist.
/// Initialize hands the active document to the shape writer, sets up the synchronizer and
/// activation watcher, and commits the ramp factory's setup in one transaction. Deactivate marks
/// the view state as deactivated and then calls the synchronizer's s method.
/// </summary>
internal sealed class RampSelectionCommand : ICurbRampCommand
{
    private readonly SelectionProcessor selectionProcessor;
    private readonly IShapeWriter shapeWriter;
    private readonly SelectionSynchronizer selectionSynchronizer;
    private readonly IActivationWatcher activationWatcher;
    private readonly ViewStateManager viewStateManager;
    private readonly IRampFactory rampFactory;
    public RampSelectionCommand(SelectionProcessor selectionProcessor, IShapeWriter shapeWriter, SelectionSynchronizer selectionSynchronizer, IActivationWatcher activationWatcher, ViewStateManager viewStateManager, IRampFactory rampFactory)
    {
        this.selectionProcessor = selectionProcessor;
        this.shapeWriter = shapeWriter;
        this.selectionSynchronizer = selectionSynchronizer;
        this.activationWatcher = activationWatcher;
        this.viewStateManager = viewStateManager;
        this.rampFactory = rampFactory;
    }
    public CurbRampCreator.Entities.DataFromSelection ProcessSelection(Autodesk.Revit.UI.UIApplication application, CurbRampCreator.Main.Selection.SelectionManager selectionManager)
    {
        Autodesk.Revit.DB.TransactionGroup group = new Autodesk.Revit.DB.TransactionGroup(application.ActiveUIDocument.Document);
        // Everything the processor does between Start and RollBack is undone, so this call leaves
        // the document as it was.
        group.Start(StringResources.GetString(157588514));
        CurbRampCreator.Entities.DataFromSelection data;
        try
        {
            data = selectionProcessor.q(application, selectionManager);
        }
        catch (System.Exception)
        {
            // Any exception from the processor becomes a null result, and the group is still
            // rolled back below.
            data = null;
        }
        group.RollBack();
        group.Dispose();
        CurbRampCreator.Entities.DataFromSelection result = data;
        return result;
    }
    public void Deactivate()
    {
        this.viewStateManager.af(ViewState.Deactivated);
        this.selectionSynchronizer.s();
    }
    private void Initialize(Autodesk.Revit.UI.UIApplication application)
    {
        Autodesk.Revit.DB.Document document = application.ActiveUIDocument.Document;
        // Must precede any CreateShape call, because that call uses the document set here.
        this.shapeWriter.SetDocument(document);
        this.selectionSynchronizer.s(application);
        // Initialize loads the active document and creates the factory map before Subscribe lets
        // view activations arrive.
        this.activationWatcher.Initialize(application);
        this.activationWatcher.Subscribe(application);
        Autodesk.Revit.DB.Transaction transaction = new Autodesk.Revit.DB.Transaction(document);
        try
        {
            transaction.Start(StringResources.GetString(157588680));
            // If a throws, Commit is skipped and the transaction is disposed without being
            // committed.
            this.rampFactory.a(application);
            transaction.Commit();
        }
        finally
        {
            ((System.IDisposable)transaction).Dispose();
        }
    }
}
