/*
 * Runs one selection session. PrepareView points the regeneration, window and graphics services at
 * the active document and applies curve styles in a committed transaction. RunSelection lets the
 * selection store pick ramp data inside a transaction group that is always rolled back.
 * FinishSelection marks picking complete. The returned data outlives the rollback, while any
 * document changes made during picking do not.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using CurbRampCreator.Entities;
using CurbRampCreator.Main.Selection;

namespace CurbRampCreator; // the curb ramp tool's own classes: other parts hold global classes of the same names

internal sealed class SelectionRunner : IDocumentService
{
    private readonly ISelectionStore selectionStore;
    private readonly IRegenerationService regenerationService;
    private readonly IRefresher refresher;
    private readonly IGraphicsService graphicsService;
    private readonly IHostService hostService;
    private readonly CurveStyleApplier curveStyleApplier;

    public SelectionRunner(ISelectionStore selectionStore,
                           IRegenerationService regenerationService,
                           IRefresher refresher,
                           IGraphicsService graphicsService,
                           IHostService hostService,
                           CurveStyleApplier curveStyleApplier)
    {
        this.selectionStore = selectionStore;
        this.regenerationService = regenerationService;
        this.refresher = refresher;
        this.graphicsService = graphicsService;
        this.hostService = hostService;
        this.curveStyleApplier = curveStyleApplier;
    }

    public DataFromSelection RunSelection(UIApplication application, SelectionManager selectionManager)
    {
        TransactionGroup group = new TransactionGroup(application.ActiveUIDocument.Document);
        group.Start(StringPool.Get(-70376923));
        DataFromSelection data;
        try
        {
            // Any exception thrown while picking is turned into a null result instead of reaching
            // the caller.
            data = selectionStore.PickRampData(application, selectionManager);
        }
        catch (Exception)
        {
            data = null;
        }
        // Rolled back on both success and failure, so whatever the pick changed in the document is
        // undone before the data is returned.
        group.RollBack();
        group.Dispose();
        return data;
    }

    public void FinishSelection()
    {
        hostService.Status = PickStatus.Completed;
        // The status is set before the Escape is posted, so whatever reacts to the Escape already
        // sees Completed.
        refresher.PostEscape();
    }

    private void PrepareView(UIApplication application)
    {
        Document document = application.ActiveUIDocument.Document;
        regenerationService.SetDocument(document);
        refresher.CaptureMainWindow(application);
        graphicsService.Initialize(application);
        // Subscribes only after Initialize has stored the document and created the factory map
        // that the view handler relies on.
        graphicsService.Subscribe(application);
        using (Transaction transaction = new Transaction(document))
        {
            transaction.Start(StringPool.Get(-70375985));
            // Runs inside a transaction that is committed, so these style changes are kept, unlike
            // the changes made inside RunSelection's group.
            curveStyleApplier.Apply(application);
            transaction.Commit();
        }
    }
}
