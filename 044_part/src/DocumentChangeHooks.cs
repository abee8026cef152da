/*
 * Provides one-shot handlers for the Revit DocumentChanged event, along with two ways to
 * unsubscribe all five of them. The four undo handlers act only when the change is a rolled-back
 * transaction group. The fifth acts only when a transaction is redone. Each handler first checks
 * that the document is still valid, then removes itself from the event so it fires at most once
 * per subscription. It then either raises an external event through RevitSession.SetPendingRequest
 * or sets DocumentLabels.IsBusy. The detach methods let callers clear every hook at once,
 * whichever handlers are still attached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;

internal static class DocumentChangeHooks
{
    /// <summary>
    /// Unsubscribes every handler from the session application. A null application gives a null
    /// IsValidObject, and GetValueOrDefault turns that into false, so nothing runs. Removing a
    /// handler that was never added is a no-op for .NET events, so this is safe to call repeatedly.
    /// </summary>
    public static void DetachAll()
    {
        bool? count;
        bool isValid;
        count = RevitSession.RevitApplication?.IsValidObject;
        isValid = count.GetValueOrDefault();
        bool flag = isValid;
        if (flag)
        {
            RevitSession.RevitApplication.DocumentChanged -= OnDocumentChanged;
            RevitSession.RevitApplication.DocumentChanged -= OnWallUndoChanged;
            RevitSession.RevitApplication.DocumentChanged -= OnHeightUndoChanged;
            RevitSession.RevitApplication.DocumentChanged -= OnColorUndoChanged;
            RevitSession.RevitApplication.DocumentChanged -= OnTransactionNamesChanged;
        }
    }

    /// <summary>
    /// Does the same as DetachAll, but reaches the event through the given document's Application.
    /// A null or invalid document skips the whole block.
    /// </summary>
    public static void DetachFromDocument(Document doc)
    {
        bool? count;
        bool isValid;
        count = doc?.IsValidObject;
        isValid = count.GetValueOrDefault();
        bool flag = isValid;
        if (flag)
        {
            doc.Application.DocumentChanged -= OnDocumentChanged;
            doc.Application.DocumentChanged -= OnWallUndoChanged;
            doc.Application.DocumentChanged -= OnHeightUndoChanged;
            doc.Application.DocumentChanged -= OnColorUndoChanged;
            doc.Application.DocumentChanged -= OnTransactionNamesChanged;
        }
    }

    public static void OnDocumentChanged(object v, DocumentChangedEventArgs args)
    {
        // The handler continues only when the operation is exactly TransactionGroupRolledBack;
        // every other operation returns immediately.
        bool flag = !args.Operation.Equals(UndoOperation.TransactionGroupRolledBack);
        if (!flag)
        {
            Document document = args.GetDocument();
            bool flag2 = DocumentValidator.IsDocumentValid(document);
            bool flag3 = !flag2;
            if (!flag3)
            {
                args.GetTransactionNames().ToList();
                // Self-removal happens before raising the request, so a later rollback will not
                // raise the event again unless the handler is re-attached.
                document.Application.DocumentChanged -= OnDocumentChanged;
                RevitSession.SetPendingRequest(OpeningApplyHandler.ExternalEventRequest.Raise());
            }
        }
    }

    public static void OnWallUndoChanged(object v, DocumentChangedEventArgs args)
    {
        bool flag = !args.Operation.Equals(UndoOperation.TransactionGroupRolledBack);
        if (!flag)
        {
            Document document = args.GetDocument();
            bool flag2 = DocumentValidator.IsDocumentValid(document);
            bool flag3 = !flag2;
            if (!flag3)
            {
                args.GetTransactionNames().ToList();
                document.Application.DocumentChanged -= OnWallUndoChanged;
                // CommandRouter.abn is assigned before abo is raised, so whatever consumes abo
                // sees the Wall kind. The Height and Color handlers follow the same order with
                // their own kinds.
                CommandRouter.abn = LineLayouts.CommandKind.Wall;
                RevitSession.SetPendingRequest(CommandRouter.abo.Raise());
            }
        }
    }

    public static void OnHeightUndoChanged(object v, DocumentChangedEventArgs args)
    {
        bool flag = !args.Operation.Equals(UndoOperation.TransactionGroupRolledBack);
        if (!flag)
        {
            Document document = args.GetDocument();
            bool flag2 = DocumentValidator.IsDocumentValid(document);
            bool flag3 = !flag2;
            if (!flag3)
            {
                args.GetTransactionNames().ToList();
                document.Application.DocumentChanged -= OnHeightUndoChanged;
                CommandRouter.abn = LineLayouts.CommandKind.Height;
                RevitSession.SetPendingRequest(CommandRouter.abo.Raise());
            }
        }
    }

    public static void OnColorUndoChanged(object v, DocumentChangedEventArgs args)
    {
        bool flag = !args.Operation.Equals(UndoOperation.TransactionGroupRolledBack);
        if (!flag)
        {
            Document document = args.GetDocument();
            bool flag2 = DocumentValidator.IsDocumentValid(document);
            bool flag3 = !flag2;
            if (!flag3)
            {
                args.GetTransactionNames().ToList();
                document.Application.DocumentChanged -= OnColorUndoChanged;
                CommandRouter.abn = LineLayouts.CommandKind.Color;
                RevitSession.SetPendingRequest(CommandRouter.abo.Raise());
            }
        }
    }

    public static void OnTransactionNamesChanged(object v, DocumentChangedEventArgs args)
    {
        // Unlike the other handlers, this one reacts only to TransactionRedone.
        bool flag = !args.Operation.Equals(UndoOperation.TransactionRedone);
        if (!flag)
        {
            Document document = args.GetDocument();
            bool flag2 = DocumentValidator.IsDocumentValid(document);
            bool flag3 = !flag2;
            if (!flag3)
            {
                List<string> list = args.GetTransactionNames().ToList();
                document.Application.DocumentChanged -= OnTransactionNamesChanged;
                // IsBusy is set only when the redone transactions include both labels. With just
                // one of them the handler still detaches but leaves IsBusy unchanged.
                bool flag4 = list.Contains(DocumentLabels.brr) && list.Contains(DocumentLabels.brq);
                if (flag4)
                {
                    DocumentLabels.IsBusy = true;
                }
            }
        }
    }
}
