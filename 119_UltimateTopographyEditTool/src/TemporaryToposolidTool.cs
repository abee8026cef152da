/*
 * Runs a two-step sequence through Revit external events. The first step builds a temporary
 * toposolid and selects it. Once that selection appears, the pick-by-rectangle command is posted.
 * When the next dialog box shows, the second step deletes the temporary toposolid and switches the
 * service state to SketchEditMode.EditType. Both events share this object as their handler, so
 * Execute picks the step by __stateForExternalEvent, not by which event fired. Init must run
 * before Launch because it creates the events and stores the document that every transaction uses.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using StdIntTools.StringTranslatorNS;
using UltimateTopographyEditTool;
using UltimateTopographyEditTool.Entities.MainPropertiesNS.EditTypePostMasterNS;
using Document = Autodesk.Revit.DB.Document;
using UIDocument = Autodesk.Revit.UI.UIDocument;
using UIApplication = Autodesk.Revit.UI.UIApplication;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class TemporaryToposolidTool : IEditTypePostMaster, IExternalEventHandler
{
    private readonly ICommandRunner __commandRunner;
    private readonly IToposolidEditor __toposolidEditor;
    private readonly FailureContext __failureContext;
    private UIDocument __uidoc;
    private UIApplication __uiapp;
    private ExternalEvent __externalEvent;
    private Document __document;
    private ExternalEvent __externalEvent2;
    private int __stateForExternalEvent;
    private Autodesk.Revit.DB.ElementId __new_topo_id;

    public TemporaryToposolidTool(
        ICommandRunner commandRunner,
        IToposolidEditor toposolidEditor,
        FailureContext failureContext
    )
    {
        __commandRunner = commandRunner;
        __toposolidEditor = toposolidEditor;
        __failureContext = failureContext;
    }

    public void Init(UIApplication uiapp)
    {
        __uidoc = uiapp.ActiveUIDocument;
        __uiapp = uiapp;
        __document = uiapp.ActiveUIDocument.Document;
        CreateExternalEvents();
    }

    private void CreateExternalEvents()
    {
        __externalEvent = ExternalEvent.Create(this);
        __externalEvent2 = ExternalEvent.Create(this);
    }

    public void Launch()
    {
        // Resetting the state makes this raise run the build step, even if an earlier run stopped
        // part way.
        __stateForExternalEvent = 0;
        __externalEvent2.Raise();
    }

    private Autodesk.Revit.DB.ElementId Staff()
    {
        Transaction tr = new Transaction(__document);
        try
        {
            ((TransactionSetter)__failureContext).Set(tr);
            tr.Start(StringTranslatorUtility.Translate(StringId.FCID_348));
            var new_topo = __toposolidEditor.BuildToposolid(
                __commandRunner.Get()
            );

            tr.Commit();
            return new_topo.Id;
        }
        finally
        {
            tr.Dispose();
        }
    }

    private void OnSelectionCHanged(object sender, SelectionChangedEventArgs e)
    {
        // Events with an empty selection are ignored. The first non-empty one unsubscribes, so the
        // command is posted once per run.
        if (!e.GetSelectedElements().Any())
            return;
        __uiapp.SelectionChanged -= OnSelectionCHanged;
        RunSelectTopo();
        SubscribeToDialogueBoxShowingEvent();
    }

    private void SubscribeToDialogueBoxShowingEvent()
    {
        __uiapp.DialogBoxShowing += OnDialogBoxShowing;
    }

    private void OnDialogBoxShowing(object sender, DialogBoxShowingEventArgs args)
    {
        __uiapp.DialogBoxShowing -= OnDialogBoxShowing;
        // The handler has already unsubscribed, so only the first dialog box counts. A raise is
        // skipped while the delete event is already pending.
        if (__externalEvent.IsPending) return;
        
        __externalEvent?.Raise();
    }

    private void RunSelectTopo()
    {
        // PostCommand only queues the command; Revit runs it after the current API context
        // returns.
        RevitCommandId commandId = RevitCommandId.LookupPostableCommandId(PostableCommand.PickByRectangle);
        __uiapp.PostCommand(commandId);
    }

    public void Execute(UIApplication app)
    {
        // The state advances before the step runs, so the next raise runs the other step even if
        // this one throws.
        switch (__stateForExternalEvent)
        {
            case 0:
                __stateForExternalEvent = 1;
                X_Code2();
                break;
            case 1:
                __stateForExternalEvent = 0;
                X_Ok();
                break;
            
        }
    }

    private void X_Code2()
    {
        // The handler is subscribed before SetElementIds, so the selection made here can already
        // trigger it and start the next part of the sequence.
        __new_topo_id = Staff();
        __uiapp.SelectionChanged += OnSelectionCHanged;
        __uidoc.Selection.SetElementIds(new List<Autodesk.Revit.DB.ElementId>()
        {
            __new_topo_id
        });
    }

    private void X_Ok()
    {
        X_Code3();
        ServiceContainer.GetInstance().OverrideCurrentState(SketchEditMode.EditType);
    }

    private void X_Code3()
    {
        var __transaction = new Transaction(__document);
        try
        {
            ((TransactionSetter)__failureContext).Set(__transaction);
            __transaction.Start(StringTranslatorUtility.Translate(StringId.FCID_348));
            // Deletes the toposolid whose id the build step stored, so the build step must have
            // run first.
            __document.Delete(__new_topo_id);
            __transaction.Commit();
        }
        finally
        {
            __transaction.Dispose();
        }
    }

    public string GetName()
    {
        return StringTranslatorUtility.Translate(StringId.FCID_974);
    }
}
