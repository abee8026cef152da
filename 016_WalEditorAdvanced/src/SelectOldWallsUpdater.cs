using System;
using System.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using WalEditorAdvanced.Common;
using WalEditorAdvanced.Updaters.WallChangeUpdater.ExternalEventsAndOther;
using WalEditorAdvancedData;

/// <summary>
/// Hands work to an external event because the model cannot be edited freely inside an updater; the
/// handler gets the modified ids and runs afterwards.
/// </summary>
public class SelectOldWallsUpdater : IUpdater
{
    static AddInId _addinId;
    static UpdaterId _updaterId;
    
    // конструктор
    public SelectOldWallsUpdater(UIControlledApplication app)
    {
        // The GUID is the updater's identity in the registry and in saved documents; changing it
        // makes Revit treat this as a different updater.
        _updaterId = new UpdaterId(app.ActiveAddInId, new Guid("A5F9C6D7-1A04-4B57-B73A-FBBBB1C373B7")); 
    }

    /// <summary>
    /// Static, so every instance shares one handler and one external event, which is created once
    /// when the type is first used.
    /// </summary>
    static DocumentChangedEventHandler documentChangedEventHandler = new DocumentChangedEventHandler();
    static ExternalEvent externalEvent = ExternalEvent.Create(documentChangedEventHandler);


    // The function that is executed when the appropriate event is triggered
    public void Execute(UpdaterData data)
    {
        // While a wall rebuild is in progress the updater skips, so its own edits do not
        // re-trigger it.
        if (NeedRebuilWalls.bNeedRebuilWalls)
        {
            return;
        }
        
        Document document = data.GetDocument();
        // Elements without a category are dropped, and the rest are cast to Wall, which holds
        // because the trigger filter admits only walls. The event is raised only if at least one
        // modified wall is tagged as old.
        if (!data.GetModifiedElementIds().Select(p => document.GetElement(p)).Where(p => p.Category != null)
                .Cast<Wall>().ToList().Select(p => p.Id).Where(p => p.IsOld(StringConst.sYes)).ToList().Any())
        {
            return;
        }
          
        var walls = data.GetModifiedElementIds();

        // Passes every modified id, not only the old walls; the handler receives the full set.
        documentChangedEventHandler.SetIds(walls);
        externalEvent.Raise();
    }


    // Returns unique information about the IUpdater. 
    // This information can be deisplayed in the failure dialog.
    public string GetAdditionalInformation()
    {
        return StringConst.runUpdaterName; // Можно поставить ==""
    }


    // Returns the IUpdater's priority. 
    // This is a rough guide as to when Revit should execute an IUpdater.
    public ChangePriority GetChangePriority()
    {
        return ChangePriority.FloorsRoofsStructuralWalls;
    }


    // Returns the UpdaterId of an IUpdater. 
    // This hash value is used to identify an updater in the updater registry and potentially in failures.
    public UpdaterId GetUpdaterId() // must be!!!!
    {
        return _updaterId;
    }


    // Returns a description of the IUpdater's impact on elements in the current document.
    // It's a string identifies up to the 15 registered updater that have most recently 
    // modified any elements in the model and may appear in the UI associated with lengthy 
    // element regenerations.
    public string GetUpdaterName() // must be!!!!
    {
        return StringConst.runUpdaterName; // Можно поставить ==""
    }
}
