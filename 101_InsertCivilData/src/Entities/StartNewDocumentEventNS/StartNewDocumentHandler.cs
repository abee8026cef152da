/*
 * Copies the surfaces in _topoSets from the active document into a new metric project and saves it
 * to a fixed temp path. It then opens that project, and on the next view activation raises the
 * split event with the copied surfaces. FinishAction later copies every surface the temporary
 * project holds back into the original document, restores the original view and closes the
 * temporary project. SetTopoSets must be called before Execute, and FinishAction relies on
 * _iniDoc, _iniView and _tempDoc set by Execute. Each event handler unsubscribes itself on its
 * first call, so it runs once per subscription.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using Autodesk.Revit.UI.Selection;
using CheckMulti;
using InsertCivilData.Entities.CurrentStateNS;
using InsertCivilData.Entities.SplitViewManagerNS;
using InsertCivilData.Entities.TopoBordersSorterNS;
using InsertCivilData.Entities.TopoInteriorPointsRemoverNS;
using InsertCivilData.Entities.TopoSplitByShortcutManagerNS;
using InsertCivilData.IoC;

namespace InsertCivilData.Entities.StartNewDocumentEventNS;

internal class StartNewDocumentHandler : IExternalEventHandler
{
    private UIApplication _uiApp;
    /// <summary>
    /// Pairs of a surface in the original document and its borders, supplied by SetTopoSets; the
    /// borders are carried unchanged into _newSets.
    /// </summary>
    private IList<(TopographySurface, IList<TopoBorder>)> _topoSets;
    private Application _app;
    private Document _iniDoc;
    private IList<(TopographySurface, IList<TopoBorder>)> _newSets;
    private Document _tempDoc;
    private View _iniView;
    private string _tempProjectPath;
    /// <summary>
    /// True only after CopyResultingTopos has created a view in the original document;
    /// DeleteTemporaryView checks it before deleting anything.
    /// </summary>
    private bool _iniViewCreated;

    public StartNewDocumentHandler()
    {
    }

    public void Execute(UIApplication uiApp)
    {
        InitVariables(uiApp);
        _tempDoc = CreateNewDocument();
        _newSets = CopyTopographySurfaces(_tempDoc);
        CreateDefaultView(_tempDoc);

        // Saving gives the new document a path, which ActivateTempDoc needs in order to open it; a
        // file left by an earlier run is overwritten.
        _tempDoc.SaveAs(_tempProjectPath, new SaveAsOptions()
        {
            OverwriteExistingFile = true,
        });

        ActivateTempDoc(_tempDoc);
    }

    private void CreateDefaultView(Document doc)
    {
        using var t = new Transaction(doc);
        t.Start("InsertCivilData_CreateTopoView");
        var splitViewManager = IoCContainer.ResolveMain<ISplitViewManager>();

        splitViewManager.Create(doc, _topoSets);
        t.Commit();
    }

    private void ActivateTempDoc(Document tempDoc)
    {

        // Subscribing before the open call lets the activation it causes reach ViewActivated.
        _uiApp.ViewActivated += ViewActivated;
        _uiApp.OpenAndActivateDocument(tempDoc.PathName);
    }

    private void ViewActivated(object? sender, ViewActivatedEventArgs e)
    {
        _uiApp.ViewActivated -= ViewActivated;
        var topoSplitByShortcutEvent = IoCContainer.ResolveMain<ITopoSplitByShortcutEvent>();
        topoSplitByShortcutEvent.Raise(_newSets);
    }

    private void DialogBoxShowing(object? sender, DialogBoxShowingEventArgs e)
    {
        _uiApp.DialogBoxShowing -= DialogBoxShowing;
        var currentState = IoCContainer.ResolveMain<ICurrentState>();
        if (!currentState.IsInAssistantMode)
        {
            return;
        }

        // In assistant mode the dialog is answered with Ok automatically; otherwise it is left for
        // the user.
        e.OverrideResult((int)TaskDialogResult.Ok);
    }

    private IList<(TopographySurface, IList<TopoBorder>)> CopyTopographySurfaces(Document tempDoc)
    {
        var res = new List<(TopographySurface, IList<TopoBorder>)>();
        using var t = new Transaction(tempDoc);
        t.Start("InsertCivilData_CopyTopoSurfaces");
        foreach (var set in _topoSets)
        {
            // Each surface is copied alone so the returned ids can be paired with that surface's
            // own borders; Transform.Identity keeps coordinates unchanged.
            var newIds = ElementTransformUtils.CopyElements(_iniDoc,
                new List<ElementId>()
                {
                    set.Item1.Id
                },
                tempDoc,
                Transform.Identity,
                new CopyPasteOptions());
            var newTopo = GetNewTopo(tempDoc, newIds);

            res.Add((newTopo, set.Item2));
        }

        t.Commit();
        return res;
    }

    private TopographySurface GetNewTopo(Document tempDoc, ICollection<ElementId> elementIds)
    {
        // Returns the first copied element that is a TopographySurface, or null when none is, in
        // which case a null surface is added to the result.
        return elementIds.Select(tempDoc.GetElement).FirstOrDefault(x => x is TopographySurface) as TopographySurface;
    }

    private void InitVariables(UIApplication uiApp)
    {
        _uiApp = uiApp;
        _app = uiApp.Application;
        _iniDoc = uiApp.ActiveUIDocument.Document;
        _iniView = uiApp.ActiveUIDocument.ActiveView;

        var tempFolder = Path.Combine(Path.GetTempPath(), "GeneratedRevitFiles");


        if (!Directory.Exists(tempFolder))
        {
            Directory.CreateDirectory(tempFolder);
        }

        // The file name is fixed, so every run reuses the same path.
        _tempProjectPath = Path.Combine(tempFolder, "Task.rvt");
    }

    private Document CreateNewDocument()
    {
        return _app.NewProjectDocument(UnitSystem.Metric);
    }

    public string GetName()
    {
        return "Create a copy";
    }

    public void SetTopoSets(
        IList<(TopographySurface, IList<TopoBorder>)> topoSets)
    {
        _topoSets = topoSets;
    }

    public void FinishAction()
    {
        // The original view is made active again before the temporary view is deleted, and closing
        // the temporary project is deferred to the next Idling event.
        CopyResultingTopos();

        var uiDoc = new UIDocument(_iniDoc);
        uiDoc.ActiveView = _iniView;
        DeleteTemporaryView();
        _uiApp.Idling += CloseTempDoc;
    }

    private void DeleteTemporaryView()
    {
        // Only a view that CopyResultingTopos created in the original document is deleted there.
        if (!_iniViewCreated)
        {
            return;
        }
        using var t = new Transaction(_iniDoc);
        t.Start("InsertCivilData_DeleteTemporaryView");
        _iniDoc.Delete(IoCContainer.ResolveMain<ISplitViewManager>().GetElementId());
        t.Commit();
    }


    private void CloseTempDoc(object sender, IdlingEventArgs e)
    {
        _uiApp.Idling -= CloseTempDoc;
        var tempPath = _tempDoc.PathName;
        // Closes without saving the changes made since SaveAs.
        _tempDoc.Close(false);
        var currentState = IoCContainer.ResolveMain<ICurrentState>();
        currentState.IsInAssistantMode = false;

        // Uses the path read before Close; the file is deleted only once Revit has released it.
        if (File.Exists(tempPath))
        {
            File.Delete(tempPath);
        }
    }

    private void DocumentChanged(object? sender, DocumentChangedEventArgs e)
    {
        _uiApp.Application.DocumentChanged -= DocumentChanged;
        // Shows the original surfaces and arms DialogBoxShowing for the next dialog that appears.
        var ids = _topoSets.Select(s => s.Item1.Id).ToList();
        _uiApp.DialogBoxShowing += DialogBoxShowing;
        var uiDoc = new UIDocument(_iniDoc);
        uiDoc.ShowElements(ids);
    }

    private void CopyResultingTopos()
    {
        _iniViewCreated = false;
        var tops = CollectTopoIds();
        // With nothing to bring back, the original document is left untouched and _iniViewCreated
        // stays false.
        if (!tops.Any())
        {
            return;
        }

        // The group holds view creation, copying, deletion and cleanup, and Assimilate merges them
        // into a single undo step.
        using var tg = new TransactionGroup(_iniDoc);
        tg.Start("InsertCivilData_CopyResultingTopos");
        CreateDefaultView(_iniDoc);
        _iniViewCreated = true;
        var res = CopyNewTopos(tops);
        DeleteIniTopos();
        RemoveUnnecessaryInteriorPoints(res);
        tg.Assimilate();
    }

    private void RemoveUnnecessaryInteriorPoints(IList<ElementId> newTopoIds)
    {

        foreach (var id in newTopoIds)
        {
            var topo = _iniDoc.GetElement(id) as TopographySurface;
            if (topo is null)
            {
                continue;
            }
            var remover=IoCContainer.ResolveMain<ITopoInteriorPointsRemover>();
            // Each copied surface is cleaned with a fixed tolerance; ids that no longer resolve to
            // a surface are skipped.
            remover.Remove(topo, 0.0016404199475065617);
        }
    }

    private IList<ElementId> CopyNewTopos(IList<ElementId> ids)
    {
        // Subscribed before the copy so the next document change is handled by DocumentChanged.
        _uiApp.Application.DocumentChanged += DocumentChanged;
        using var t = new Transaction(_iniDoc);
        t.Start("InsertCivilData_CopyNewTopos");
        var newIds = ElementTransformUtils.CopyElements(_tempDoc, ids, _iniDoc, Transform.Identity, new CopyPasteOptions());
        t.Commit();

        // The copy can return other elements as well; only the ids of surfaces are returned.
        return newIds.Where(x => _iniDoc.GetElement(x) is TopographySurface).ToList();
    }

    private void DeleteIniTopos()
    {
        // Null or already invalid source surfaces are skipped, and if none remain no transaction
        // is opened.
        var toDel = _topoSets.Select(s => s.Item1).Where(x => x?.IsValidObject == true)
            .Select(s => s.Id)
            .ToList();
        if (!toDel.Any())
        {
            return;
        }

        using var t = new Transaction(_iniDoc);
        t.Start("InsertCivilData_DeleteIniTopos");
        _iniDoc.Delete(toDel);
        t.Commit();
    }

    private IList<ElementId> CollectTopoIds()
    {
        // Gathers every valid surface the temporary project holds at this point, not only the ones
        // copied in by Execute.
        return new FilteredElementCollector(_tempDoc)
            .OfClass(typeof(TopographySurface))
            .Where(x => x.IsValidObject)
            .Select(s => s.Id)
            .ToList();
    }
}
