/*
 * Starts a toposolid sketch edit from Revit's external-event context, choosing a path by whether
 * the loops given to Raise are empty. With no loops it records an undo mark and sends the
 * create-toposolid shortcut. It then resets the sketch plane on a plan view, hands the mark to a
 * follow-up event and enables the create-new updater. With loops it records a mark, builds a
 * reference toposolid from them in a transaction, then zooms to it and selects it. The next Idling
 * callback starts two one-shot timers that send the edit-sketch shortcut and raise the return
 * event. Init must run before Raise, and fields set in Execute carry state into the later
 * handlers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.InterfaceManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.SkecthPreviewCreatorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ReferenceToposolidCreatorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FailureProcessorsNS.ToposolidFailurePreProcessorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.UndoRedoManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ShortcutManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.DialogBoxesSupressorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.PressKeyNS;
using UltimateTopographyEditTool.Entities.EditSketchNS.AfterNewCreationReturnEventNS;
using UltimateTopographyEditTool.Entities.UpdatersNS;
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
    /// Stays null until Init runs; until then Raise returns without doing anything.
    /// </summary>
    private ExternalEvent? _extEvent;
    private Document _doc;
    private UIApplication _uiApp;
    private UIDocument _uiDoc;
    /// <summary>
    /// Id of the toposolid built in ModifyCurrentLoops; RaiseReturnEvent reads it later from a
    /// timer callback.
    /// </summary>
    private ElementId _copyiedElemId;
    /// <summary>
    /// Undo position recorded at the start of either path and passed on to the return events.
    /// </summary>
    private PositionMark _positionMark;
    /// <summary>
    /// Set by Raise and read when Execute later runs; an empty list selects the New path.
    /// </summary>
    private IList<CurveLoop> _loops;

    public EditSketchEvent(IInterfaceManager interfaceManager, ISketchPreviewCreator sketchPreviewCreator,
        IReferenceToposolidCreator referenceToposolidCreator, IToposolidFailurePreProcessor toposolidFailurePreProcessor,
        IEditSketchReturnEvent editSketchReturnEvent, IUndoRedoManager undoRedoManager, IShortcutManager shortcutManager,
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

    public void Init()
    {
        _extEvent = ExternalEvent.Create(this);
    }

    public void Raise(IList<CurveLoop> loops)
    {
        if (_extEvent is null)
        {
            return;
        }

        // Ignoring a call while an earlier one is pending keeps a second Raise from replacing
        // _loops before the first Execute has read them.
        if (_extEvent.IsPending)
        {
            return;
        }

        _loops = loops;
        _extEvent.Raise();
    }

    public void Execute(UIApplication uiApp)
    {
        // Must come first, because every later step reads _doc, _uiApp or _uiDoc.
        Initialise(uiApp);
        _sketchPreviewCreator.SetWasChanged(false);
        // Example: zero loops gives New; one or more loops gives FromExisting.
        var creationType = GetSketchCreationType();

        switch (creationType)
        {
            case SketchCreationType.New:
                CreateNew();
                break;
            case SketchCreationType.FromExisting:
                ModifyCurrentLoops();
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    private void CreateNew()
    {
        // The mark is taken before the shortcut is sent, so it records the state from before the
        // new toposolid.
        _positionMark = CreateUndoRedoMark();
        SendShortCutCreateToposolid();
        ResetSketchPlane();
        RaiseAfterCreationEvent(_positionMark);
        EnableUpdater();
    }

    private void ResetSketchPlane()
    {
        var activeView = _uiDoc.ActiveGraphicalView;

        // Only plan views have a GenLevel to build the plane on; other views keep their current
        // sketch plane.
        if (activeView is not ViewPlan viewPlan)
        {
            return;
        }

        {
            using var transaction = new Transaction(_doc);
            var level = viewPlan.GenLevel;
            transaction.Start("Reset Sketch Plane");

            // A new sketch plane is created at the plan's level on each call, inside this
            // transaction.
            var sketchPlane = SketchPlane.Create(_doc, level.Id);
            activeView.HideActiveWorkPlane();
            activeView.SketchPlane = sketchPlane;

            transaction.Commit();
        }
    }

    private PositionMark CreateUndoRedoMark()
    {
        return _undoRedoManager.Mark();
    }

    private void RaiseAfterCreationEvent(PositionMark positionMark)
    {
        _afterNewCreationReturnEvent.Raise(positionMark);
        _afterNewCreationReturnEvent.Raise(positionMark);
    }

    private void SendShortCutCreateToposolid()
    {
        _shortcutManager.SendCreateNewToposolid();
        // SendEsc removes itself when it runs, so the next DocumentChanged event triggers exactly
        // one Esc press.
        _uiApp.Application.DocumentChanged += SendEsc;
    }

    private void EnableUpdater()
    {
        _updatersManager.SetUpdaterEnable(UpdaterType.CreateNew, true);
    }

    private void ModifyCurrentLoops()
    {
        _positionMark = _undoRedoManager.Mark();
        ResetSketchPlane();

        using (var transaction = new Transaction(_doc))
        {
            // The failure handling is attached before Start so that it covers failures raised
            // while this transaction commits.
            _toposolidFailurePreProcessor.Set(transaction);
            transaction.Start("Modify current sketch");
            // Creation and phase assignment happen inside the open transaction, because both
            // change the document.
            var createdElem = RecreateIniElem(_loops);
            _copyiedElemId = createdElem.Id;
            SetHiddenStyleToCurrentSketch();
            transaction.Commit();
        }

        ZoomToFitElement(_copyiedElemId);
        // Esc is sent after the next document change, and the edit-sketch shortcut waits for the
        // next Idling event, which comes after Execute has returned.
        _uiApp.Application.DocumentChanged += SendEsc;
        _uiApp.Idling += SetTimerForShortCut;
        _uiDoc.Selection.SetElementIds(new List<ElementId>() { _copyiedElemId });
    }

    private void SetHiddenStyleToCurrentSketch()
    {
        _sketchPreviewCreator.SetStyle(InnerLineStyle.HiddenLine);
    }

    private void SendEsc(object sender, Autodesk.Revit.DB.Events.DocumentChangedEventArgs e)
    {
        // Unsubscribing before pressing Esc means any change caused by the key press cannot
        // trigger a second Esc.
        _uiApp.Application.DocumentChanged -= SendEsc;
        _pressKey.Esc();
    }

    private SketchCreationType GetSketchCreationType()
    {
        return _loops.Any() ? SketchCreationType.FromExisting : SketchCreationType.New;
    }

    private Element RecreateIniElem(IList<CurveLoop> curveLoops)
    {
        var toposolid = _referenceToposolidCreator.CreateFromLoops(_doc, curveLoops);
        SetExistingPhase(toposolid);
        return toposolid;
    }

    private void SetExistingPhase(Toposolid toposolid)
    {
        // Phases are sorted by sequence number, and a missing parameter counts as 0. Example:
        // phases numbered 2 and 1 put the phase numbered 1 first.
        var phases = _doc.Phases.Cast<Phase>().OrderBy(x => x.get_Parameter(BuiltInParameter.PHASE_SEQUENCE_NUMBER)?.AsInteger() ?? 0).ToList();
        var existingPhase = phases.FirstOrDefault();
        var existingPhaseId = existingPhase?.Id;
        // With no phases in the document the id becomes InvalidElementId.
        existingPhaseId ??= ElementId.InvalidElementId;
        var phaseParam = toposolid.get_Parameter(BuiltInParameter.PHASE_CREATED);
        // If the toposolid has no phase-created parameter, nothing is set.
        phaseParam?.Set(existingPhaseId);
    }

    /// <summary>
    /// Looks up the topo id held by the topo manager and hides that element on the opened views,
    /// returning early if the id does not resolve to a live element.
    /// </summary>
    private void HideIniElemOnAllViews()
    {
        var iniTopoObjId = _topoManager.GetTopoId();

        if (!IsElemValid(iniTopoObjId))
        {
            return;
        }

        var iniTopoObj = _doc.GetElement(iniTopoObjId);
        _interfaceManager.HideElementOnAllOpenedViews(iniTopoObj);
    }

    /// <summary>
    /// Returns true only when the id is not InvalidElementId, the document returns an element for
    /// it, and that element is still a valid object.
    /// </summary>
    private bool IsElemValid(ElementId elementId)
    {
        if (elementId.Equals(ElementId.InvalidElementId))
        {
            return false;
        }

        var elem = _doc.GetElement(elementId);

        if (elem is null)
        {
            return false;
        }

        return elem.IsValidObject;
    }

    private void SetTimerForShortCut(object sender, Autodesk.Revit.UI.Events.IdlingEventArgs e)
    {
        Timer timer;
        // Unsubscribing first makes the handler run on one Idling event only.
        _uiApp.Idling -= SetTimerForShortCut;
        // With AutoReset false, each timer fires once. The shortcut timer fires at 10 ms and the
        // return timer at 30 ms, so the edit-sketch shortcut is sent before the return event is
        // raised.
        timer = new Timer
        {
            AutoReset = false,
            Interval = 10
        };

        // System.Timers.Timer without a SynchronizingObject raises Elapsed on a thread-pool
        // thread, not on Revit's API thread.
        timer.Elapsed += SendShortCut;
        var timerEscKeyReturn = new Timer
        {
            AutoReset = false,
            Interval = 30
        };

        timerEscKeyReturn.Elapsed += RaiseReturnEvent;
        timer.Start();
        timerEscKeyReturn.Start();
    }

    private void RaiseReturnEvent(object sender, System.Timers.ElapsedEventArgs e)
    {
        // Passes on the element id and undo mark stored by ModifyCurrentLoops.
        _editSketchReturnEvent.Raise(_copyiedElemId, _positionMark);
    }

    private void SendShortCut(object sender, System.Timers.ElapsedEventArgs elapsedEventArgs)
    {
        _shortcutManager.SendEditSketch();
    }

    private void ZoomToFitElement(ElementId copyiedElemId)
    {
        // ShowElements brings the new toposolid into view in the active UI document.
        _uiDoc.ShowElements(copyiedElemId);
    }

    private void Initialise(UIApplication uiApp)
    {
        _doc = uiApp.ActiveUIDocument.Document;
        _uiApp = uiApp;
        // The dialog suppressor is switched on at the start of every Execute, before either path
        // runs.
        _dialogBoxesSupressor.Activate();
        _uiDoc = uiApp.ActiveUIDocument;
    }

    public string GetName()
    {
        // This name is what Revit reports for the external event handler.
        return nameof(EditSketchEvent);
    }
}
