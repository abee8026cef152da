/*
 * Handles a Revit external event that opens a toposolid sketch session, either from scratch or
 * from a copy of existing curve loops. Raise stores the loops and queues the event, and Revit
 * later calls Execute, which treats an empty loop list as a new sketch and any other list as a
 * modification. The new path records an undo mark, enables the sketch-eraser updater, resets the
 * sketch plane, sends the create shortcut and raises the after-creation event. The modify path
 * builds a reference toposolid inside a transaction, selects it and zooms to it, then on the next
 * Idling sends the edit-sketch shortcut and raises the return event on timers. Both paths press
 * Esc once, after the next document change, and share _loops, _copyiedElemId and _positionMark
 * between Execute and those later callbacks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.DialogBoxesSupressorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FailureProcessorsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FailureProcessorsNS.ToposolidFailurePreProcessorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.InterfaceManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.PressKeyNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ReferenceToposolidCreatorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ShortcutManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.SkecthPreviewCreatorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.UndoRedoManagerNS;
using UltimateTopographyEditTool.Entities.EditSketchNS.AfterNewCreationReturnEventNS;
using UltimateTopographyEditTool.Entities.UpdatersNS;
using Document = Autodesk.Revit.DB.Document;
using Timer = System.Timers.Timer;

namespace UltimateTopographyEditTool.Entities.EditSketchNS;

internal class EditSketchEvent : IEditSketchEvent, IExternalEventHandler
{
    private readonly IInterfaceManager _interfaceManager;
    private readonly ISketchPreviewCreator _sketchPreviewCreator;
    private readonly IReferenceToposolidCreator _referenceToposolidCreator;
    private readonly IToposolidFailurePreProcessor _toposolidFailurePreProcessor;
    private readonly IEditSketchReturnEvent _editSketchReturnEvent;
    private readonly IUndoRedoManager _undoRedoManager;
    private readonly IShortcutManager _shortcutManager;
    private readonly IUpdatersManager _updatersManager;
    private readonly IAfterNewCreationReturnEvent _afterNewCreationReturnEvent;
    private readonly ITopoManager _topoManager;
    private readonly IDialogBoxesSupressor _dialogBoxesSupressor;
    private readonly IPressKey _pressKey;

    /// <summary>
    /// Stays null until Init runs, and Raise does nothing while it is null.
    /// </summary>
    private ExternalEvent _extEvent;
    private Document _doc;
    private UIApplication _uiApp;
    private UIDocument _uiDoc;
    private ElementId _copyiedElemId;
    /// <summary>
    /// Undo position recorded at the start of each Execute and passed on to the return events.
    /// </summary>
    private PositionMark _positionMark;
    /// <summary>
    /// Loops from the latest accepted Raise; Execute reads them to choose the path and to build the
    /// copy.
    /// </summary>
    private IList<CurveLoop> _loops;

    public EditSketchEvent
        (IInterfaceManager interfaceManager, ISketchPreviewCreator sketchPreviewCreator, IReferenceToposolidCreator referenceToposolidCreator,
         IToposolidFailurePreProcessor toposolidFailurePreProcessor, IEditSketchReturnEvent editSketchReturnEvent,
         IUndoRedoManager undoRedoManager, IShortcutManager shortcutManager,
         IUpdatersManager updatersManager, IAfterNewCreationReturnEvent afterNewCreationReturnEvent,
         ITopoManager topoManager, IDialogBoxesSupressor dialogBoxesSupressor, IPressKey pressKey)
    {
        _interfaceManager = interfaceManager;
        _sketchPreviewCreator = sketchPreviewCreator;
        _referenceToposolidCreator = referenceToposolidCreator;
        _toposolidFailurePreProcessor = toposolidFailurePreProcessor;
        _editSketchReturnEvent = editSketchReturnEvent;
        _undoRedoManager = undoRedoManager;
        _shortcutManager = shortcutManager;
        _updatersManager = updatersManager;
        _afterNewCreationReturnEvent = afterNewCreationReturnEvent;
        _topoManager = topoManager;
        _dialogBoxesSupressor = dialogBoxesSupressor;
        _pressKey = pressKey;
    }

    public void Init() => _extEvent = ExternalEvent.Create(handler: this);

    public void Raise(IList<CurveLoop> loops)
    {
        if (_extEvent is null) return;
        // A request that arrives while an event is still pending is dropped, and the stored loops
        // are left unchanged.
        if (_extEvent.IsPending) return;
        _loops = loops;
        _extEvent.Raise();
    }

    public void Execute(UIApplication uiApp)
    {
        Initialise(uiApp);
        // Clears the preview's changed flag at the start of each session, before either path runs.
        _sketchPreviewCreator.SetWasChanged(false);
        var sketchCreationType = GetSketchCreationType();
        // GetSketchCreationType maps an empty list to New and a non-empty list to Mod; the final
        // else throws for any other enum value.
        if (sketchCreationType is SketchCreationType.New) CreateNew();
        else if (sketchCreationType is SketchCreationType.Mod) ModifyCurrentLoops();
        else throw new ArgumentOutOfRangeException();
    }

    private void CreateNew()
    {
        // The mark is taken before the plane reset and updater changes, so the returned position
        // comes before them.
        _positionMark = CreateUndoRedoMark();
        EnableUpdater();
        ResetSketchPlane();
        SendShortCutCreateToposolid();
        RaiseAfterCreationEvent(_positionMark);
    }

    private void ResetSketchPlane()
    {
        View activeView = _uiDoc.ActiveGraphicalView;
        var viewPlan = activeView as ViewPlan;
        // Only plan views get a new sketch plane; other views leave without opening a transaction.
        if (viewPlan is null) return;
        using var tr = new Transaction(_doc);
        tr.Start("Reset Sketch Plane");

        Level level = viewPlan.GenLevel;
        // The old work plane is hidden, then a new sketch plane is created on the plan's
        // generating level and assigned to the view.
        activeView.HideActiveWorkPlane();
        var plane = SketchPlane.Create(_doc, level.Id);
        activeView.SketchPlane = plane;
        tr.Commit();
    }

    private PositionMark CreateUndoRedoMark() => _undoRedoManager.Mark();

    private void RaiseAfterCreationEvent(PositionMark positionMark)
    {
        _afterNewCreationReturnEvent.Raise(positionMark);
        _afterNewCreationReturnEvent.Raise(positionMark);
    }

    private void SendShortCutCreateToposolid()
    {
        _shortcutManager.SendCreateNewToposolid();
        // SendEsc unsubscribes itself, so Esc is pressed only after the first document change that
        // follows the shortcut.
        _uiApp.Application.DocumentChanged += SendEsc;
    }

    private void EnableUpdater()
    {
        _updatersManager.SetUpdaterEnable(UpdaterType.ToposolidSketchEraser, true);
    }

    private void ModifyCurrentLoops()
    {
        _positionMark = _undoRedoManager.Mark();
        ResetSketchPlane();
        Element recreatedIniElem;
        using (var tr = new Transaction(_doc))
        {
            // The failure preprocessor is attached before Start, so it can handle failures raised
            // while the copy is created.
            _toposolidFailurePreProcessor.Set(tr);
            tr.Start("Initial Copy");
            recreatedIniElem = RecreateIniElem(_loops);
            _copyiedElemId = recreatedIniElem.Id;
            tr.Commit();
            // The preview style is switched to hidden after the commit, once the copy exists in
            // the document.
            SetHiddenStyleToCurrentSketch();
        }

        ZoomToFitElement(_copyiedElemId);
        // The shortcut timers start on the next Idling, after this handler has returned control to
        // Revit.
        _uiApp.Idling += SetTimerForShortCut;
        _uiApp.Application.DocumentChanged += SendEsc;
        // Selecting the copy makes it the target of the edit-sketch shortcut sent later.
        _uiDoc.Selection.SetElementIds(new List<ElementId> { _copyiedElemId });
    }

    private void SetHiddenStyleToCurrentSketch() => _sketchPreviewCreator.SetStyle(InnerLineStyle.Hidden);

    private void SendEsc(object sender, DocumentChangedEventArgs e)
    {
        // Unsubscribing first limits each subscription to a single Esc press.
        _uiApp.Application.DocumentChanged -= SendEsc;
        _pressKey.Esc();
    }

    private SketchCreationType GetSketchCreationType()
    {
        if (_loops.Any()) return SketchCreationType.Mod;
        return SketchCreationType.New;
    }

    private Element RecreateIniElem(IList<CurveLoop> curveLoops)
    {
        Toposolid toposolid = _referenceToposolidCreator.CreateFromLoops(_doc, curveLoops);
        SetExistingPhase(toposolid);
        return toposolid;
    }

    private void SetExistingPhase(Toposolid toposolid)
    {
        // Picks the phase with the lowest sequence number, and phases without the parameter sort
        // last; with sequences 1 and 2, phase 1 is chosen.
        Phase existingPhase = _doc.Phases.Cast<Phase>().OrderBy(x => x.get_Parameter(BuiltInParameter.PHASE_SEQUENCE_NUMBER)?.AsInteger() ?? int.MaxValue).FirstOrDefault();
        Parameter parameter = toposolid.get_Parameter(BuiltInParameter.PHASE_CREATED);
        if (parameter is null) return;
        ElementId elId = existingPhase is not null ? existingPhase.Id : null;
        // With no phases in the document, the created phase is set to InvalidElementId.
        if (elId is null) elId = ElementId.InvalidElementId;
        parameter.Set(elId);
    }

    private void HideIniElemOnAllViews()
    {
        ElementId id = _topoManager.GetTopoId();
        if (!IsElemValid(id)) return;
        _interfaceManager.HideElementOnAllOpenedViews(_doc.GetElement(id));
    }

    /// <summary>
    /// An element counts as valid only if its id is not InvalidElementId, the document resolves it,
    /// and the object is still valid.
    /// </summary>
    private bool IsElemValid(ElementId elementId)
    {
        if (elementId.Equals(ElementId.InvalidElementId)) return false;
        Element element = _doc.GetElement(elementId);
        if (element is null) return false;
        return element.IsValidObject;
    }

    private void SetTimerForShortCut(object sender, Autodesk.Revit.UI.Events.IdlingEventArgs e)
    {
        // Detaches at once, so the timers are set up only once per modification.
        _uiApp.Idling -= SetTimerForShortCut;
        // Both timers fire once (AutoReset false) and start together, so the return event follows
        // the edit-sketch shortcut by about 400 ms.
        var shortcutTimer = new Timer
        {
            AutoReset = false,
            Interval = 400
        };
        shortcutTimer.Elapsed += SendShortCut;
        var timer = new Timer
        {
            AutoReset = false,
            Interval = 800
        };
        timer.Elapsed += RaiseReturnEvent;
        shortcutTimer.Start();
        timer.Start();
    }

    /// <summary>
    /// Runs on a thread-pool timer thread and only raises another event, using the id and mark
    /// saved by ModifyCurrentLoops.
    /// </summary>
    private void RaiseReturnEvent(object sender, ElapsedEventArgs e)
    {
        _editSketchReturnEvent.Raise(_copyiedElemId, _positionMark);
    }

    private void SendShortCut(object sender, ElapsedEventArgs elapsedEventArgs)
    {
        _shortcutManager.SendEditSketch();
    }

    private void ZoomToFitElement(ElementId copyiedElemId)
    {
        _uiDoc.ShowElements(copyiedElemId);
    }

    private void Initialise(UIApplication uiApp)
    {
        // The document is captured again on every Execute, so each run acts on whatever document
        // is active at that moment.
        _doc = uiApp.ActiveUIDocument.Document;
        _uiApp = uiApp;
        _uiDoc = uiApp.ActiveUIDocument;
        // The dialog-box supressor is activated on every run, before either path begins.
        _dialogBoxesSupressor.Activate();
    }

    public string GetName() => "EditSketchEvent";
}
