/*
 * Hooks the add-in into Revit's application lifetime. On startup it subscribes four static
 * handlers to the document opened, created, closing and changed events, and on shutdown it removes
 * the same four. Opening or creating a document gives it an UpdaterController in
 * Transmitter.listUpdaterController, and closing the document removes that entry. A rolled-back
 * transaction carrying the updater name asks that document's controller to go back to its original
 * state. When isRunUpdaters is true, four dynamic model updaters are also registered, each
 * triggered by walls or family instances that carry a given extensible storage schema, and they
 * are unregistered at shutdown under the same flag.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;
using WalEditorAdvanced;
using WalEditorAdvanced.ParameterWork;
using WalEditorAdvanced.Updaters.FamilyInstanceDeleteUpdater;
using WalEditorAdvanced.Updaters.WallChangeUpdater;
using WalEditorAdvanced.Updaters.WallDeleteUpdater;
using WalEditorAdvancedData;
using WalEditorAdvancedServices;
using static System.String;
using Application = Autodesk.Revit.ApplicationServices.Application;

namespace WalEditorAdvanced.Application;

[TransactionAttribute(TransactionMode.Manual)]
public partial class ExternalApplication : IExternalApplication
{
    private FamilyInstanceDeleteUpdater _familyInstanceDeleteUpdater;
    private WallDeleteUpdater? _wallDeleteUpdater;
    private WallChangeUpdater _wallChangeUpdater;
    private SelectOldWallsUpdater? _selectOldWallsUpdater;
    
    /// <summary>
    /// Read in both OnStartup and OnShutdown, so it must hold the same value at both: shutdown
    /// unregisters only what startup registered. It stays false unless something sets it before
    /// OnStartup runs.
    /// </summary>
    public bool isRunUpdaters;


    public ExternalApplication()
    {
    }


    /// <summary>
    /// Combines a class filter with a storage filter, so only FamilyInstance elements holding data
    /// in the GUID_of_FI_Storage_13 schema fire the updater, and only when they are deleted.
    /// Passing true registers the updater as optional, so Revit does not warn when a document it
    /// touched is opened without the add-in.
    /// </summary>
    private IUpdater RegisterFamilyInstanceDeleteUpdater(UIControlledApplication application)
    {
        _familyInstanceDeleteUpdater = new FamilyInstanceDeleteUpdater(application);

        ElementFilter elemClassFilter_FamilyInstance = new ElementClassFilter(typeof(FamilyInstance));
        ElementFilter extensibleStorageFilter_FI = new ExtensibleStorageFilter(this.GUID_of_FI_Storage_13);

        ElementFilter filterFamilyInstance = new LogicalAndFilter(elemClassFilter_FamilyInstance,
            extensibleStorageFilter_FI);
        // Registration comes before AddTrigger, because the trigger is attached by the updater's
        // id and that id must already be in the registry.
        UpdaterRegistry.RegisterUpdater(_familyInstanceDeleteUpdater, true);      // Регистрация апдейтера
        UpdaterRegistry.AddTrigger(_familyInstanceDeleteUpdater.GetUpdaterId(), 
            filterFamilyInstance, 
            Element.GetChangeTypeElementDeletion());        // добавление ElementFilter 
        
        return _familyInstanceDeleteUpdater;
    }


    /// <summary>
    /// Follows the same pattern as the family instance updater, for Wall elements carrying the
    /// GUID_of_Wall_Storage schema, and again fires on deletion.
    /// </summary>
    private IUpdater RegisterWallDeleteUpdater(UIControlledApplication application)
    {
        _wallDeleteUpdater = new WallDeleteUpdater(application);
        
        ElementFilter elemClassFilter_Wall = new ElementClassFilter(typeof(Wall));
        ElementFilter extensibleStorageFilter_Wall = new ExtensibleStorageFilter(this.GUID_of_Wall_Storage);

        ElementFilter filterWall = new LogicalAndFilter(elemClassFilter_Wall,
            extensibleStorageFilter_Wall);
        UpdaterRegistry.RegisterUpdater(_wallDeleteUpdater,true);      // Регистрация апдейтера
        UpdaterRegistry.AddTrigger(_wallDeleteUpdater.GetUpdaterId(), 
            filterWall, 
            Element.GetChangeTypeElementDeletion());        // добавление ElementFilter 
        
        return _wallDeleteUpdater;
    }

    
    
    
    /// <summary>
    /// Uses the same wall and storage filter as the delete updater but a geometry-change trigger,
    /// so reshaping or moving a stored wall fires it instead of removing one.
    /// </summary>
    private IUpdater RegisterWallChangeUpdater(UIControlledApplication application)
    {
        _wallChangeUpdater = new WallChangeUpdater(application);
        
        ElementFilter elemClassFilter_Wall = new ElementClassFilter(typeof(Wall));
        ElementFilter extensibleStorageFilter_Wall = new ExtensibleStorageFilter(this.GUID_of_Wall_Storage);

        ElementFilter filterWall = new LogicalAndFilter(elemClassFilter_Wall,
            extensibleStorageFilter_Wall);
        UpdaterRegistry.RegisterUpdater(_wallChangeUpdater, true);      // Регистрация апдейтера
        UpdaterRegistry.AddTrigger(_wallChangeUpdater.GetUpdaterId(), 
            filterWall, 
            Element.GetChangeTypeGeometry());        // добавление ElementFilter 

        return _wallChangeUpdater;
    }
    
    
    
    /// <summary>
    /// Targets walls holding the GUID_for_OldWall schema on geometry change. Unlike the other
    /// three, it is registered without the optional flag, so the registry default applies.
    /// </summary>
    public IUpdater RegisterSelectOldWallsUpdater(UIControlledApplication application)
    {
        _selectOldWallsUpdater = new SelectOldWallsUpdater(application);
        
        UpdaterRegistry.RegisterUpdater(_selectOldWallsUpdater);      // Регистрация апдейтера
        
        ElementFilter elemClassFilter_Wall = new ElementClassFilter(typeof(Wall));
        ElementFilter extensibleStorageFilter_OldWall = new ExtensibleStorageFilter(this.GUID_for_OldWall);

        ElementFilter filterOldWall = new LogicalAndFilter(elemClassFilter_Wall,
            extensibleStorageFilter_OldWall);
        UpdaterRegistry.AddTrigger(_selectOldWallsUpdater.GetUpdaterId(), 
            filterOldWall, 
            Element.GetChangeTypeGeometry());        // добавление ElementFilter 
        
        return _selectOldWallsUpdater;
    }
    


    /// <summary>
    /// Reads the id from all four fields, so it relies on every register method having run first. A
    /// null field would throw here and leave the later updaters registered.
    /// </summary>
    private void UnregisterAllUpdater(UIControlledApplication application)
    {
        UpdaterRegistry.UnregisterUpdater(_familyInstanceDeleteUpdater.GetUpdaterId());  // Снятие регистрации апдейтера
        UpdaterRegistry.UnregisterUpdater(_wallDeleteUpdater.GetUpdaterId());  // Снятие регистрации апдейтера
        UpdaterRegistry.UnregisterUpdater(_wallChangeUpdater.GetUpdaterId());  // Снятие регистрации апдейтера
        UpdaterRegistry.UnregisterUpdater(_selectOldWallsUpdater.GetUpdaterId());  // Снятие регистрации апдейтера

    }


    public Result OnStartup(UIControlledApplication application)
    {
        application.ControlledApplication.DocumentOpened += HandlerDocumentOpened.Run;
        application.ControlledApplication.DocumentCreated += HandlerDocumentCreated.Run;

        application.ControlledApplication.DocumentClosing += HandlerDocumentClosing.Run;

        application.ControlledApplication.DocumentChanged += HandlerDocumentChanged.Run;


        if (isRunUpdaters)
        {
            RegisterFamilyInstanceDeleteUpdater(application);
            RegisterWallDeleteUpdater(application);
            RegisterWallChangeUpdater(application);
            RegisterSelectOldWallsUpdater(application);
        }

        return Result.Succeeded;
    }

    public Result OnShutdown(UIControlledApplication application)
    {
        // Each subscription made in OnStartup needs its matching removal here, or the static
        // handler stays attached after the add-in shuts down.
        application.ControlledApplication.DocumentOpened -= HandlerDocumentOpened.Run;
        application.ControlledApplication.DocumentCreated -= HandlerDocumentCreated.Run;

        application.ControlledApplication.DocumentClosing -= HandlerDocumentClosing.Run;

        application.ControlledApplication.DocumentChanged -= HandlerDocumentChanged.Run;

        if (isRunUpdaters)
        {
            UnregisterAllUpdater(application);
        }

        return Result.Succeeded;
    }
}




#region HandlerDocumentChanged

/// <summary>
/// Acts only on a rolled-back transaction whose names include StringConst.runUpdaterName. For that
/// case it hands the document to the controller list to restore its original state.
/// </summary>
static class HandlerDocumentChanged
{
    public static void Run(object sender, DocumentChangedEventArgs args)
    {
        if (!NeedRun(args.Operation))
        {
            return;
        }

        // Transaction names are read only after the operation has passed the rollback check.
        if (!NeedRun(args.GetTransactionNames()))
        {
            return;
        }

        Document doc = args.GetDocument();

        Transmitter.listUpdaterController.BacktoOriginalState(doc);
    }


    static bool NeedRun(UndoOperation undoOperation)
    {
        return undoOperation == UndoOperation.TransactionRolledBack;
    }


    /// <summary>
    /// A null list counts as no match. Contains compares whole strings, so a name that merely
    /// includes runUpdaterName as part of a longer name does not match.
    /// </summary>
    static bool NeedRun(IList<string> transactionNameList)
    {
        if (transactionNameList == null)
        {
            return false;
        }

        if (transactionNameList.Contains(StringConst.runUpdaterName)
           ) // из этого апдейтера транзакция учитется отменной
        {
            return true;
        }

        return false;
    }
}

#endregion

#region HandlerDocumentClosing

static class HandlerDocumentClosing
{
    /// <summary>
    /// Drops the closing document's controller so the list holds no entries for closed documents.
    /// An index of -1 means the document was never added, and nothing is removed.
    /// </summary>
    public static void Run(object sender, DocumentClosingEventArgs args)
    {
        DeleteFrom(GetIdx(args.Document));
    }

    static int GetIdx(Document doc)
    {
        int idx = Transmitter.listUpdaterController.GetIdx(doc);
        return idx;
    }

    static void DeleteFrom(int idx)
    {
        if (idx != -1)
        {
            Transmitter.listUpdaterController.Controllers.RemoveAt(idx);
        }
    }
}

#endregion

#region HandlerDocumentCreated

static class HandlerDocumentCreated
{
    public static void Run(object sender, DocumentCreatedEventArgs args)
    {
        HandlerDocumentOpenedOrCreated.Run(args.Document);
    }
}

#endregion

#region HandlerDocumentOpened

static class HandlerDocumentOpened
{
    public static void Run(object sender, DocumentOpenedEventArgs args)
    {
        HandlerDocumentOpenedOrCreated.Run(args.Document);
    }
}

#endregion


#region HandlerDocumentOpenedOrCreated

/// <summary>
/// Shared path for both opened and created documents. The document is kept in a static field so
/// that the helpers and dontAskParameterInitialization work on the document most recently passed to
/// Run.
/// </summary>
public static class HandlerDocumentOpenedOrCreated
{
    private static Document doc;

    /// <summary>
    /// The index is read once, before anything is added. For a new document both later steps
    /// therefore see -1 and act; for a document already in the list, both do nothing.
    /// </summary>
    public static void Run(Document doc1)
    {
        doc = doc1;
        int idx = GetIdx();
        AddToListIfNot_idx(idx);
        GenerateUpdater_idx(idx);
    }

    /// <summary>
    /// Works on the document from the last Run call, and doc is still null if Run has not been
    /// called. It writes StringConst.sYes through a DontAskParameter built with true.
    /// </summary>
    public static void dontAskParameterInitialization()
    {
        DontAskParameter dontAskParameter = new(doc,true);
        dontAskParameter.Write(StringConst.sYes);
    }

    static int GetIdx()
    {
        int idx = Transmitter.listUpdaterController.GetIdx(doc);
        return idx;
    }

    static void AddToListIfNot_idx(int idx)
    {
        if (idx == -1) // если Document нет в списке обработанных
        {
            UpdaterController uc = new UpdaterController(doc);
            Transmitter.listUpdaterController.Controllers.Add(uc);

            // Starts the controller just appended, reached as the last element of the list.
            Transmitter.listUpdaterController.Controllers[Transmitter.listUpdaterController.Controllers.Count - 1]
                .Run(true);
        }
    }

    /// <summary>
    /// Acts on the last list entry. That entry is the new controller only when AddToListIfNot_idx
    /// has already run with the same idx.
    /// </summary>
    static void GenerateUpdater_idx(int idx)
    {
        if (idx == -1)
        {
            Transmitter.listUpdaterController.Controllers[Transmitter.listUpdaterController.Controllers.Count - 1].Run(true);
        }
    }
}

#endregion
