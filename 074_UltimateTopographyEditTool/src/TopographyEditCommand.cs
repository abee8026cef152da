/*
 * Runs the topography edit tool: the UIControlledApplication overloads handle add-in startup and
 * shutdown, and the UIApplication overload runs one edit session. A session configures its
 * services in a fixed order, obtains a topography surface from the factory, stops if the validator
 * rejects it, then runs the tool and updates the surface. Whatever happens, the finally block
 * restores thin lines, resumes the phase, deactivates tool events and disables the view handler,
 * undoing the matching set-up steps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using ToolStep = UltimateTopographyEditTool.Common.EnumsNS.MainMode; // ToolStep is 161's MainMode under another name
using UltimateTopographyEditTool.Entities.CommonToolsNS.Messages.PointsOutsideTheBoundaryMessageNS;
using UltimateTopographyEditTool.Entities.StartModeNS.PointsSelectorNS.RegistryManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ViewChangeManagerNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class TopographyEditCommand : IAddinRegistrar
{
    private readonly ISurfaceFactory surfaceFactory;
    private readonly IRunnable runnable;
    private readonly ISurfaceUpdater surfaceUpdater;
    private readonly IEditorContext editorContext;
    private readonly IModeSwitcher modeSwitcher;
    private readonly IToolLifecycle toolLifecycle;
    private readonly IToleranceSettings toleranceSettings;
    private readonly IPropertyBinder propertyBinder;
    private readonly IUnitConverter unitConverter;
    private readonly ITransactionHandler transactionHandler;
    private readonly IDialogHost dialogHost;
    private readonly IAppInitializer2 appInitializer;
    private readonly IConsumerLookup consumerLookup;
    private readonly IPointsOutsideTheBoundaryMessage pointsOutsideTheBoundaryMessage;
    private readonly IEditCommandRunner editCommandRunner;
    private readonly IRegistryManager registryManager;
    private readonly IViewOpener viewOpener;
    private readonly IThinRestorable thinRestorable;
    private readonly IPhaseControl phaseControl;
    private readonly IToolEventHandler toolEventHandler;
    private readonly ISurfaceValidator surfaceValidator;
    private readonly IViewChangeManager viewHandler;
    private readonly IDocumentSnapshot documentSnapshot;
    private readonly IMessageDisplay messageDisplay;
    private readonly IPointResolver pointResolver;
    private readonly IElementBinder elementBinder;
    private readonly IReferenceRegistry referenceRegistry;
    private readonly IReferencePicker referencePicker;
    private readonly IStringLocalizer stringLocalizer;

    /// <summary>
    /// Only stores its dependencies; nothing is called until one of the RegisterApplication
    /// overloads runs.
    /// </summary>
    public TopographyEditCommand(ISurfaceFactory surfaceFactory, IRunnable runnable, ISurfaceUpdater surfaceUpdater, IEditorContext editorContext, IModeSwitcher modeSwitcher, IToolLifecycle toolLifecycle, IToleranceSettings toleranceSettings, IPropertyBinder propertyBinder, IUnitConverter unitConverter, ITransactionHandler transactionHandler, IDialogHost dialogHost, IAppInitializer2 appInitializer, IConsumerLookup consumerLookup, IPointsOutsideTheBoundaryMessage pointsOutsideTheBoundaryMessage, IEditCommandRunner editCommandRunner, IRegistryManager registryManager, IViewOpener viewOpener, IThinRestorable thinRestorable, IPhaseControl phaseControl, IToolEventHandler toolEventHandler, ISurfaceValidator surfaceValidator, IViewChangeManager viewHandler, IDocumentSnapshot documentSnapshot, IMessageDisplay messageDisplay, IPointResolver pointResolver, IElementBinder elementBinder, IReferenceRegistry referenceRegistry, IReferencePicker referencePicker, IStringLocalizer stringLocalizer)
    {
        this.surfaceFactory = surfaceFactory;
        this.runnable = runnable;
        this.surfaceUpdater = surfaceUpdater;
        this.editorContext = editorContext;
        this.modeSwitcher = modeSwitcher;
        this.toolLifecycle = toolLifecycle;
        this.toleranceSettings = toleranceSettings;
        this.propertyBinder = propertyBinder;
        this.unitConverter = unitConverter;
        this.transactionHandler = transactionHandler;
        this.dialogHost = dialogHost;
        this.appInitializer = appInitializer;
        this.consumerLookup = consumerLookup;
        this.pointsOutsideTheBoundaryMessage = pointsOutsideTheBoundaryMessage;
        this.editCommandRunner = editCommandRunner;
        this.registryManager = registryManager;
        this.viewOpener = viewOpener;
        this.thinRestorable = thinRestorable;
        this.phaseControl = phaseControl;
        this.toolEventHandler = toolEventHandler;
        this.surfaceValidator = surfaceValidator;
        this.viewHandler = viewHandler;
        this.documentSnapshot = documentSnapshot;
        this.messageDisplay = messageDisplay;
        this.pointResolver = pointResolver;
        this.elementBinder = elementBinder;
        this.referenceRegistry = referenceRegistry;
        this.referencePicker = referencePicker;
        this.stringLocalizer = stringLocalizer;
    }

    public void RegisterApplication(UIApplication uiApplication)
    {
        try
        {
            // Set-up runs before the surface is requested; a failure inside it skips selection and
            // editing but still reaches the catch and finally blocks.
            InstallEntities(uiApplication);
            TopographySurface topographSurface = SelectFacilities(uiApplication);
            // A rejected surface ends the session quietly; the finally block still runs.
            if (!IsFacilitiesSelected(topographSurface)) return;
            EditFacilities(uiApplication, topographSurface);
        }
        catch (Exception exception)
        {
            // The dialog title comes from ResourceCache; its body shows the exception message and
            // stack trace.
            new TaskDialog(ResourceCache.GetString(2099170717)) { MainInstruction = exception.Message, MainContent = exception.StackTrace }.Show();
            // After reporting, the licence session for this assembly's location is cancelled.
            LicenseManager.EnvLicenseManagerProvider.GetInstance().Cancel(uiApplication,Assembly.GetExecutingAssembly().Location);
        }
        finally
        {
            // These undo the SetThin, Pause, OnActivate and Init calls made in InstallEntities and
            // run on success, early return and failure alike.
            RestoreThinLines();
            ResumePhase();
            toolEventHandler.OnDeactivate(uiApplication);
            viewHandler.Disable(uiApplication);
        }
    }

    private void EditFacilities(UIApplication uiApplication, TopographySurface topographySurface)
    {
        // The tool runs first; the surface is updated only after Run returns.
        runnable.Run(uiApplication);
        surfaceUpdater.UpdateSurface(uiApplication, topographySurface);
    }

    private TopographySurface SelectFacilities(UIApplication uiApplication)
    {
        return surfaceFactory.CreateSurface(uiApplication);
    }

    private bool IsFacilitiesSelected(TopographySurface topographSurface)
    {
        return surfaceValidator.IsValid(topographSurface);
    }

    private void ResumePhase()
    {
        phaseControl.Resume();
    }

    private void RestoreThinLines()
    {
        thinRestorable.Restore();
    }

    public void RegisterApplication(UIControlledApplication application)
    {
        stringLocalizer.GetLocalizedText();
        InitializeApplication(application);
        ReinitialisePointsOutsideTheBourndaryWarningSign();
        OpenConfigIfNotRegistered();
        ResumePhase(application);
    }

    private void ResumePhase(UIControlledApplication application)
    {
        phaseControl.Resume();
    }

    private void ReinitialisePointsOutsideTheBourndaryWarningSign()
    {
        pointsOutsideTheBoundaryMessage.Initialise();
    }

    private void InitializeApplication(UIControlledApplication application)
    {
        appInitializer.InitializeApp(application);
    }

    public void UnregisterApplication(UIControlledApplication application)
    {
        // Shutdown goes to the parameterless InitializeApp overload of the same initializer used
        // at startup.
        DisposeApplication();
    }

    private void DisposeApplication()
    {
        appInitializer.InitializeApp();
    }

    private void InstallEntities(UIApplication uiApplication)
    {
        // Units come from the active document's settings, and the document snapshot is taken
        // before the later set-up steps run.
        unitConverter.ConvertUnits(uiApplication.ActiveUIDocument.Document.GetUnits());
        documentSnapshot.TakeSnapshot(uiApplication.ActiveUIDocument.Document);
        thinRestorable.SetThin();
        // Every session starts in the Start step, with the mode reset a few steps later.
        editorContext.MainMode = ToolStep.Start;
        toolLifecycle.InitializeTool(uiApplication);
        // Fixed tolerance and angle tolerance values are applied every session, while the
        // short-curve tolerance is copied from the running application.
        toleranceSettings.Tolerance(0.001);
        toleranceSettings.AngleTolerance(1d);
        toleranceSettings.ShortCurveTolerance(uiApplication.Application.ShortCurveTolerance);
        modeSwitcher.ResetMode();
        propertyBinder.Bind(uiApplication);
        transactionHandler.ManageTransaction(uiApplication.ActiveUIDocument.Document);
        dialogHost.Show(uiApplication);
        editorContext.SetHighlightMode(HighlightMode.HighlightNew);
        editorContext.SetSurfaceType(BridgeService.Topography);
        // From here the editor context holds the active document, which ImportCurveResolver reads
        // when building face groups; the list of open views follows.
        editorContext.Document = uiApplication.ActiveUIDocument.Document;
        editorContext.SetViews(GetOpenViews(uiApplication));
        consumerLookup.FindConsumer();
        editCommandRunner.RunCommand(uiApplication.ActiveUIDocument.Document);
        editorContext.SetIndex(0);
        phaseControl.Pause();
        toolEventHandler.OnActivate(uiApplication);
        viewHandler.Init(uiApplication);
        messageDisplay.ShowMessage(uiApplication);
        pointResolver.SetDocument(uiApplication.ActiveUIDocument.Document);
        elementBinder.BindElement(uiApplication.ActiveUIDocument.Document);
        // Registers the active document with the reference registry before PickReference runs;
        // ReferenceCache needs this call before any reference lookup.
        referenceRegistry.RegisterReference(uiApplication.ActiveUIDocument.Document);
        referencePicker.PickReference();
        // The value is discarded; reading the static member makes sure the EnvTextBox type is
        // initialized before the session goes on.
        _ = EnvironmentTextBox.EnvTextBox.UnitTypeProperty;
    }

    private IList<View> GetOpenViews(UIApplication uiApplication)
    {
        // Only open views whose id resolves to a View in the active document are kept; other
        // elements and null lookups drop out at the type test.
        Document document = uiApplication.ActiveUIDocument.Document;
        return uiApplication.ActiveUIDocument.GetOpenUIViews()
            .Select(item => item.ViewId)
            .Select(id => document.GetElement(id))
            .Where(item => item is View)
            .Cast<View>()
            .ToList();
    }

    private void OpenConfigIfNotRegistered()
    {
        // Runs at every startup; only an unregistered status opens the configuration path.
        if (registryManager.GetStatus()) return;
        string path = registryManager.GetPath();
        viewOpener.Open(path);
    }
}
