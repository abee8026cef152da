/*
 * Creates a toposolid from curve loops through a Revit external event, or starts the native sketch
 * workflow when no loops are given. Initialize creates the event, Process stores the loops and
 * raises it, and Execute then runs in the Revit API context, caching the document and UI objects
 * before it branches. In the curve branch, a toposolid is created inside a transaction and then
 * shown and selected. An Idling handler then starts two one-shot timers that send the edit-sketch
 * shortcut and link the element to the name holder. Both branches subscribe a DocumentChanged
 * handler that removes itself and runs the tool command once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;
using UltimateTopographyEditTool.Entities.CommonToolsNS.InterfaceManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ShortcutManagerNS;
using ResultingSurfaceIoC.Model;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class ToposolidCreationHandler : ICurveLoopProcessor, IExternalEventHandler
{
    private readonly IInterfaceManager interfaceManager;
    private readonly IInnerLineSetter innerLineSetter;
    private readonly IToposolidEditor toposolidEditor;
    private readonly FailureContext failureContext;
    private readonly IElementLinker4 elementLinker;
    private readonly IViewController viewController;
    private readonly IShortcutManager shortcutManager;
    private readonly IUpdaterRegistrar updaterRegistrar;
    private readonly IPropertyApplier propertyApplier;
    private readonly IProfileEditor profileEditor;
    private readonly ILifecycleHandler lifecycleHandler;
    private readonly IToolCommandHandler toolCommandHandler;
    private ExternalEvent externalEvent;
    private Document document;
    private UIApplication uiApplication;
    private UIDocument uiDocument;
    private ElementId toposolidId;
    private NameHolder nameHolder;
    private IList<CurveLoop> curveLoops;

    public ToposolidCreationHandler(IInterfaceManager interfaceManager, IInnerLineSetter innerLineSetter, IToposolidEditor toposolidEditor, FailureContext failureContext, IElementLinker4 elementLinker, IViewController viewController, IShortcutManager shortcutManager, IUpdaterRegistrar updaterRegistrar, IPropertyApplier propertyApplier, IProfileEditor profileEditor, ILifecycleHandler lifecycleHandler, IToolCommandHandler toolCommandHandler)
    {
        this.interfaceManager = interfaceManager;
        this.innerLineSetter = innerLineSetter;
        this.toposolidEditor = toposolidEditor;
        this.failureContext = failureContext;
        this.elementLinker = elementLinker;
        this.viewController = viewController;
        this.shortcutManager = shortcutManager;
        this.updaterRegistrar = updaterRegistrar;
        this.propertyApplier = propertyApplier;
        this.profileEditor = profileEditor;
        this.lifecycleHandler = lifecycleHandler;
        this.toolCommandHandler = toolCommandHandler;
    }

    public void Initialize()
    {
        externalEvent = ExternalEvent.Create(this);
    }

    /// <summary>
    /// Requests are dropped silently before Initialize and while an earlier raise is still pending,
    /// so loops passed at those times are never processed. Otherwise the loops are kept in
    /// curveLoops for Execute to read.
    /// </summary>
    public void Process(IList<CurveLoop> loops)
    {
        if (externalEvent == null)
        {
            return;
        }
        if (externalEvent.IsPending)
        {
            return;
        }
        curveLoops = loops;
        externalEvent.Raise();
    }

    public void Execute(UIApplication application)
    {
        InitializeContext(application);
        var mode = GetCreationMode();
        innerLineSetter.SetEnabled(false);
        switch (mode)
        {
            case CreationMode.FromCurves:
                CreateFromCurves();
                return;
            case CreationMode.Sketch:
                StartSketch();
                return;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    /// <summary>
    /// The steps run in this order: show the view to get the name holder, enable the sketch
    /// updater, set the plan's sketch plane, send the create-toposolid shortcut and listen for the
    /// next document change, then apply properties to the holder.
    /// </summary>
    private void StartSketch()
    {
        nameHolder = GetNameHolder();
        EnableSketchUpdater();
        SetSketchPlane();
        StartCreation();
        ApplyProperties(nameHolder);
    }

    /// <summary>
    /// Only plan views get a new sketch plane, created on the view's generating level in its own
    /// transaction; for any other active view this does nothing.
    /// </summary>
    private void SetSketchPlane()
    {
        var view = uiDocument.ActiveGraphicalView;
        var viewPlan = view as ViewPlan;
        if (viewPlan == null)
            return;
        using (var transaction = new Transaction(document))
        {
            transaction.Start(StringResolver.Lookup2(-1193608122));
            var level = viewPlan.GenLevel;
            var sketchPlane = SketchPlane.Create(document, level.Id);
            view.SketchPlane = sketchPlane;
            view.HideActiveWorkPlane();
            transaction.Commit();
        }
    }

    private NameHolder GetNameHolder()
    {
        return viewController.ShowView();
    }

    private void ApplyProperties(NameHolder holder)
    {
        propertyApplier.ApplyTo(holder);
        propertyApplier.ApplyTo(holder);
    }

    private void StartCreation()
    {
        shortcutManager.SendCreateNewToposolid();
        uiApplication.Application.DocumentChanged += OnDocumentChanged;
    }

    private void EnableSketchUpdater()
    {
        updaterRegistrar.SetUpdaterEnabled(global::Controls.UpdaterKind.SketchIntermediateFloorCreationUpdater, true);
    }

    private void CreateFromCurves()
    {
        nameHolder = viewController.ShowView();
        SetSketchPlane();
        using (var transaction = new Transaction(document))
        {
            ((TransactionSetter)failureContext).Set(transaction);
            transaction.Start(StringResolver.Lookup2(-1193608148));
            var toposolid = CreateToposolid(curveLoops);
            toposolidId = toposolid.Id;
            SetHiddenLineStyle();
            transaction.Commit();
        }
        // Showing and selecting use the id stored in toposolidId, which the link timer reads again
        // later.
        ShowToposolid(toposolidId);
        uiDocument.Selection.SetElementIds(new List<ElementId> { toposolidId });
        uiApplication.Idling += OnIdling;
        uiApplication.Application.DocumentChanged += OnDocumentChanged;
    }

    private void SetHiddenLineStyle()
    {
        innerLineSetter.SetLineStyle(UltimateTopographyEditTool.Common.EnumsNS.InnerLineStyle.HiddenLine);
    }

    /// <summary>
    /// Removes itself before running the command, so each subscription reacts to exactly one
    /// document change.
    /// </summary>
    private void OnDocumentChanged(object sender, DocumentChangedEventArgs args)
    {
        uiApplication.Application.DocumentChanged -= OnDocumentChanged;
        toolCommandHandler.RunWithoutContext();
    }

    /// <summary>
    /// An empty loop list selects Sketch and any non-empty list selects FromCurves; curveLoops must
    /// already have been set by Process.
    /// </summary>
    private CreationMode GetCreationMode()
    {
        if (!curveLoops.Any())
        {
            return CreationMode.Sketch;
        }
        return CreationMode.FromCurves;
    }

    private Element CreateToposolid(IList<CurveLoop> loops)
    {
        var toposolid = toposolidEditor.CreateToposolid(document, loops);
        AssignFirstPhase(toposolid);
        return toposolid;
    }

    private void AssignFirstPhase(Toposolid toposolid)
    {
        // Picks the phase with the lowest integer id. With no phases, InvalidElementId is written,
        // and if the parameter is missing nothing is set.
        var phase = document.Phases.Cast<Phase>().OrderBy(o => o.Id.IntegerValue).FirstOrDefault();
        toposolid.get_Parameter((BuiltInParameter)(-1012100L))?.Set(phase?.Id ?? ElementId.InvalidElementId);
    }

    /// <summary>
    /// Hides the profile element in all open views, but only when its id is valid and still
    /// resolves to a valid element.
    /// </summary>
    private void HideProfileElement()
    {
        var profileElementId = profileEditor.GetProfileElementId();
        if (!IsValid(profileElementId))
            return;
        interfaceManager.HideElementOnAllOpenedViews(document.GetElement(profileElementId));
    }

    private bool IsValid(ElementId element)
    {
        if (element.Equals(ElementId.InvalidElementId))
            return false;
        return document.GetElement(element)?.IsValidObject ?? false;
    }

    /// <summary>
    /// Unsubscribes so that it runs only once, then starts two one-shot timers (AutoReset false).
    /// After 50 ms the edit-sketch shortcut is sent, and after 1000 ms the toposolid is linked to
    /// the name holder.
    /// </summary>
    private void OnIdling(object sender, Autodesk.Revit.UI.Events.IdlingEventArgs args)
    {
        uiApplication.Idling -= OnIdling;
        var timer = new System.Timers.Timer();
        timer.AutoReset = false;
        timer.Interval = 50.0;
        timer.Elapsed += OnSketchTimerElapsed;
        var timer2 = new System.Timers.Timer
        {
            AutoReset = false,
            Interval = 1000.0
        };
        timer2.Elapsed += OnLinkTimerElapsed;
        timer.Start();
        timer2.Start();
    }

    private void OnLinkTimerElapsed(object sender, System.Timers.ElapsedEventArgs args)
    {
        elementLinker.LinkTo(toposolidId, nameHolder);
    }

    private void OnSketchTimerElapsed(object sender, System.Timers.ElapsedEventArgs args)
    {
        shortcutManager.SendEditSketch();
    }

    private void ShowToposolid(ElementId element)
    {
        uiDocument.ShowElements(element);
    }

    /// <summary>
    /// The document and UI references are refreshed on every Execute, so the rest of the class
    /// works on the document that is active at that moment.
    /// </summary>
    private void InitializeContext(UIApplication application)
    {
        document = application.ActiveUIDocument.Document;
        uiApplication = application;
        uiDocument = application.ActiveUIDocument;
        lifecycleHandler.Initialize();
    }

    /// <summary>
    /// Supplies the name Revit reports for this external event handler.
    /// </summary>
    public string GetName()
    {
        return StringResolver.Lookup2(-1193608178);
    }
}
