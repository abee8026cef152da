/*
 * Runs one point-picking session inside a transaction group that is always rolled back, so
 * document edits made while preparing are undone afterwards. Preparation passes the document to
 * the preparer, captures the main window and initializes and attaches the view change handler. It
 * then applies line styles in a committed inner transaction, and the picker does the rest.
 * CompleteExtraction ends a pick from outside by marking it completed and sending Escape.
 */
namespace SoftscapeArea; // the tool's own global classes: other parts hold global classes of the same names
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

internal sealed class SketchPointExtraction : PointCollectorBase
{
    private readonly PickerBase _picker;
    private readonly DocumentPreparer _documentPreparer;
    private readonly CommandBase _command;
    private readonly ViewChangeHandler _viewChangeHandler;
    private readonly PickState _pickState;
    private readonly LineStyleApplier _lineStyleApplier;

    public SketchPointExtraction(PickerBase picker, DocumentPreparer documentPreparer, CommandBase command,
                                 ViewChangeHandler viewChangeHandler, PickState pickState, LineStyleApplier lineStyleApplier)
    {
        _picker = picker;
        _documentPreparer = documentPreparer;
        _command = command;
        _viewChangeHandler = viewChangeHandler;
        _pickState = pickState;
        _lineStyleApplier = lineStyleApplier;
    }

    public IList<XYZ> ExtractPoints(UIApplication uiApplication, List<ElementId> elementIds, bool pickMultiple, List<XYZ> points = null)
    {
        TransactionGroup transactionGroup = new TransactionGroup(uiApplication.ActiveUIDocument.Document);
        transactionGroup.Start(ResourceStrings.RetrieveString(-1037880294));

        try
        {
            PrepareDocument(uiApplication);
            // The optional points list is passed to the picker unchanged.
            return _picker.PickPoints(uiApplication, elementIds, pickMultiple, points);
        }
        catch (Exception)
        {
            // Any exception gives an empty list, so the caller sees a failure the same way as a
            // pick with no points.
            return new List<XYZ>();
        }
        finally
        {
            // Cleanup order matters. View events are detached first, the view state is captured
            // before the rollback, the group is rolled back, and then the view is restored so the
            // undo does not leave the user on a different view.
            _viewChangeHandler.DetachViewEvents(uiApplication);
            ViewState viewState = new ViewState();
            viewState.Capture(uiApplication.ActiveUIDocument);
            transactionGroup.RollBack();
            transactionGroup.Dispose();
            viewState.Restore();
        }
    }

    public void CompleteExtraction()
    {
        // The status is set before Escape, so the interrupted picker can treat the cancel as a
        // normal finish.
        _pickState.SetStatus(PickStatus.Completed);
        _command.SendEscape();
    }

    private void PrepareDocument(UIApplication uiApplication)
    {
        Document document = uiApplication.ActiveUIDocument.Document;
        _documentPreparer.SetDocument(document);
        _command.CaptureMainWindowHandle(uiApplication);
        _viewChangeHandler.Initialize(uiApplication);
        _viewChangeHandler.AttachViewEvents(uiApplication);

        using Transaction transaction = new Transaction(document);
        // The inner transaction must be committed inside the group to take effect; the group
        // rollback in finally undoes it later.
        transaction.Start(ResourceStrings.RetrieveString(-1037880316));
        _lineStyleApplier.ApplyLineStyles(uiApplication);
        transaction.Commit();
    }
}
