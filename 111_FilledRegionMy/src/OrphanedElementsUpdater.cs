/*
 * For each triggering change, takes the modified elements that are filled regions and removes
 * their identity data, unless a sync is in progress or the document is disabled. Errors end the
 * run silently. An extension method sets a region's line style to whichever graphics style the
 * document collector returns first.
 */
using System;
using System.Linq;
using Autodesk.Revit.DB;
using FilledRegionMy.Common;

class OrphanedElementsUpdater : IUpdater
{
    private readonly UpdaterId m_updaterId;
    private Document m_doc;

    public OrphanedElementsUpdater(AddInId id)
    {
        m_updaterId = new UpdaterId(id, new Guid(Data.OrphanedElementsUpdaterGuid));
    }

    public void Execute(UpdaterData data)
    {
        try
        {
            if (SyncState.IsSynchronizing)
                return;
            if (DocumentGuard.IsDocumentDisabled(data.GetDocument()))
                return;

            m_doc = data.GetDocument();
            var modIds = data.GetModifiedElementIds().ToList();
            // The type test also drops nulls from ids that no longer resolve to an element.
            var old = modIds.Select(m_doc.GetElement).Where(x => x is FilledRegion).ToList();
            
            if (!old.Any())
                return;

            IdentityStorage.DeleteIdentities(old);

        }
        catch { }
    }

    public string GetAdditionalInformation()
    {
        return "Resets to original graphics style if filled region is moved by another one.";
    }

    public ChangePriority GetChangePriority()
    {
        return ChangePriority.FloorsRoofsStructuralWalls;
    }

    public UpdaterId GetUpdaterId()
    {
        return m_updaterId;
    }

    public string GetUpdaterName()
    {
        return "LANNORIO Filled Regions Updater";
    }
}

static class FilledRegionExtensions
{
    public static void ApplyLineStyle(this FilledRegion region)
    {
        // No style is picked by name or category; the result depends on collector order.
        var graphicsStyle = new FilteredElementCollector(region.Document)
            .OfClass(typeof(GraphicsStyle))
            .Cast<GraphicsStyle>()
            .FirstOrDefault();
        if (graphicsStyle != null)
        {
            try
            {
                // If the region rejects this style, the exception is swallowed and the existing
                // line style stays.
                region.SetLineStyleId(graphicsStyle.Id);
            }
            catch
            {

            }
        }
    }
}
