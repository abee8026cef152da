/*
 * Responds to a Revit transaction rollback by removing its own DocumentChanged handler and raising
 * one of two external events, chosen by SessionState.UseSelectedRegion. Both unsubscribe helpers
 * remove the same handler and skip invalid objects.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;

namespace PointCloudAnalyzer; // the point cloud tool's own classes: other parts hold global classes of the same names

internal static class DocumentChangeHandler
{
    public static void UnsubscribeFromApp()
    {
        if (RevitSession.Application?.IsValidObject == true)
        {
            RevitSession.Application.DocumentChanged -= OnDocumentChanged;
        }
    }

    public static void UnsubscribeDocument(Autodesk.Revit.DB.Document document)
    {
        if (document?.IsValidObject == true)
        {
            document.Application.DocumentChanged -= OnDocumentChanged;
        }
    }

    public static void OnDocumentChanged(object sender, Autodesk.Revit.DB.Events.DocumentChangedEventArgs e)
    {
        // Every other undo operation is ignored, so the handler stays attached.
        if (e.Operation.Equals(Autodesk.Revit.DB.Events.UndoOperation.TransactionRolledBack))
        {
            var document = e.GetDocument();
            if (!DocumentValidator.IsDocumentValid(document))
            {
                return;
            }

            // Removing itself first means later rollbacks reach this handler only if it is
            // subscribed again.
            document.Application.DocumentChanged -= OnDocumentChanged;

            if (SessionState.UseSelectedRegion)
            {
                RevitSession.SetExternalRequest(PointCloudProcessHandler.ProcessEvent.Raise());
            }
            else
            {
                RevitSession.SetExternalRequest(CloseAnalysisHandler.CloseEvent.Raise());
            }
        }
    }
}
