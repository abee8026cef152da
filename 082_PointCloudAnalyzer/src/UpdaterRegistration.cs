/*
 * A dynamic updater that refreshes SessionState.SelectedSolid when a modified family instance has
 * a type name beginning with SessionState.SecondaryCaption. It does nothing during central
 * synchronization or when the document fails validation.
 */
using System;

using Autodesk.Revit.DB;
using System.Linq;

namespace PointCloudAnalyzer; // the point cloud tool's own classes: other parts hold global classes of the same names

internal sealed class UpdaterRegistration : IUpdater
{
    public static readonly string UpdaterName = ResourceStrings.GetString(
        1498860330);

    public static UpdaterId UpdaterId;

    public UpdaterRegistration(Document a)
    {
        // UpdaterId is static, so each new instance overwrites the id that is shared by all
        // instances.
        UpdaterId = new UpdaterId(a.Application.ActiveAddInId, IdentifierGuids.ProcessHandlerGuid);
    }

    public string GetAdditionalInformation()
    {
        return ResourceStrings.GetString(1498860309);
    }

    public ChangePriority GetChangePriority()
    {
        return ChangePriority.FreeStandingComponents;
    }

    public UpdaterId GetUpdaterId()
    {
        return UpdaterId;
    }

    public string GetUpdaterName()
    {
        return UpdaterName;
    }

    void IUpdater.Execute(UpdaterData a)
    {
        if (CentralSyncTracker.IsSynchronizing)
        {
            return;
        }

        var initializeSymbol = DocumentValidator.IsDocumentValid(a.GetDocument());
        if (!initializeSymbol)
        {
            return;
        }

        // Only the first modified element is tested. The new solid is read from
        // SessionState.ContourInstance, not from that element.
        var v = a.GetModifiedElementIds().Select(s => a.GetDocument().GetElement(s)).Cast<FamilyInstance>().FirstOrDefault();
        if (v != null && v.Symbol.Name.StartsWith(SessionState.SecondaryCaption))
        {
            SessionState.SelectedSolid = TopographyBuilder.FindInstanceSolid();
        }
    }
}
