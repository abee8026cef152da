/*
 * External event handler that undoes Revit operations up to the last undo entry equal to
 * DocumentLabels.brq. If no such entry exists, it raises a CommandRouter event instead. The
 * ExternalEvent is stored statically through SetExternalEvent and fetched by other code, such as
 * WallRailingUpdater, to raise this handler.
 */
using Autodesk.Revit.UI;
using System.Diagnostics;
using System.Linq;
using UIFrameworkServices;

internal sealed class UndoLastChangeHandler : IExternalEventHandler
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)] private static ExternalEvent externalEvent;

    public UndoLastChangeHandler()
    {
    }

    public static ExternalEvent GetExternalEvent()
    {
        return externalEvent;
    }

    public static void SetExternalEvent(ExternalEvent value)
    {
        externalEvent = value;
    }

    public string GetName()
    {
        return StringDecoder.aza(117545251);
    }

    public void Execute(UIApplication application)
    {
        // Nothing happens when the active document fails validation.
        var isValid = DocumentValidator.IsActiveDocumentValid(application);
        if (isValid)
        {
            var undoItems = QuickAccessToolBarService.collectUndoRedoItems(true).ToList();
            // The undo count is the last matching position plus one. For items [X, brq, Y, brq,
            // Z], LastIndexOf gives 3, so 4 operations are undone. With no match, -1 becomes 0 and
            // the else branch runs.
            var undoCount = undoItems.LastIndexOf(DocumentLabels.brq) + 1;
            var hasUndoItem = undoCount > 0;
            if (hasUndoItem)
            {
                var revitApplication = RevitSession.RevitApplication;
                // The DocumentChanged handler is attached before the undo runs, so the changes the
                // undo makes are delivered to OnWallUndoChanged.
                revitApplication.DocumentChanged += DocumentChangeHooks.OnWallUndoChanged;
                QuickAccessToolBarService.performMultipleUndoRedoOperations(true, undoCount);
            }
            else
            {
                // The command kind is set on CommandRouter before its event is raised, and the
                // raise result is handed to RevitSession.SetPendingRequest.
                CommandRouter.abn = LineLayouts.CommandKind.bdj;
                RevitSession.SetPendingRequest(CommandRouter.abo.Raise());
            }
        }
    }
}
