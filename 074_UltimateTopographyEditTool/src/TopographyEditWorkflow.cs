/*
 * Runs one topography editing session through injected services. UpdateSurface stores the
 * application and document, binds the surface, and calls RunEditSession. That method initializes
 * services, applies the initial settings and edits the surface points, each in its own committed
 * transaction, then loops ProcessStep. Each step switches to the editor's current main mode and
 * hands control to that mode's handler, which reports whether the session is finished and whether
 * it succeeded. A successful session saves data from the property binder between the Run and
 * Finish calls; an unsuccessful one triggers Cancel.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ToolStep = UltimateTopographyEditTool.Common.EnumsNS.MainMode; // ToolStep is 161's MainMode under another name
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class TopographyEditWorkflow : ISurfaceUpdater
{
    private readonly UltimateTopographyEditTool.Entities.CommonToolsNS.InterfaceManagerNS.IInterfaceManager interfaceManager;
    private readonly IGeometryResolver geometryResolver;
    private readonly ITopoPointEditor topoPointEditor;
    private readonly IModeSwitcher modeSwitcher;
    private readonly IEditorContext editorContext;
    private readonly IFlagProvider flagProvider;
    private readonly ITransactionHandler transactionHandler;
    private readonly ITopoPointProvider topoPointProvider;
    private readonly IPairStateProvider pairStateProvider;
    private readonly IAddinState addinState;
    private readonly IAppCommand appCommand;
    private readonly IIdleHandler idleHandler;
    private readonly IStartupHandler startupHandler;
    private readonly IAppClosingHandler appClosingHandler;
    private readonly ISurfaceBinder surfaceBinder;
    /// <summary>
    /// Initialize is the only method that sets document, uiDocument and uiApplication. Every other
    /// method therefore expects UpdateSurface to have run first.
    /// </summary>
    private Autodesk.Revit.DB.Document document;
    private Autodesk.Revit.UI.UIDocument uiDocument;
    private UltimateTopographyEditTool.Entities.CommonToolsNS.ViewNavigatorNS.IViewNavigator viewNavigator;
    private readonly IRunnable runnable;
    private readonly ISecondaryAccessor secondaryAccessor;
    private readonly IPropertyBinder propertyBinder;
    private Autodesk.Revit.UI.UIApplication uiApplication;

    /// <summary>
    /// Stores the nineteen services as given, with no null checks.
    /// </summary>
    public TopographyEditWorkflow(UltimateTopographyEditTool.Entities.CommonToolsNS.InterfaceManagerNS.IInterfaceManager interfaceManager, IGeometryResolver geometryResolver, ITopoPointEditor topoPointEditor, IModeSwitcher modeSwitcher, IEditorContext editorContext, IFlagProvider flagProvider, ITransactionHandler transactionHandler, ITopoPointProvider topoPointProvider, IPairStateProvider pairStateProvider, IAddinState addinState, IAppCommand appCommand, IIdleHandler idleHandler, IStartupHandler startupHandler, IAppClosingHandler appClosingHandler, ISurfaceBinder surfaceBinder, UltimateTopographyEditTool.Entities.CommonToolsNS.ViewNavigatorNS.IViewNavigator viewNavigator, IRunnable runnable, ISecondaryAccessor secondaryAccessor, IPropertyBinder propertyBinder)
    {
        this.interfaceManager = interfaceManager;
        this.geometryResolver = geometryResolver;
        this.topoPointEditor = topoPointEditor;
        this.modeSwitcher = modeSwitcher;
        this.editorContext = editorContext;
        this.flagProvider = flagProvider;
        this.transactionHandler = transactionHandler;
        this.topoPointProvider = topoPointProvider;
        this.pairStateProvider = pairStateProvider;
        this.addinState = addinState;
        this.appCommand = appCommand;
        this.idleHandler = idleHandler;
        this.startupHandler = startupHandler;
        this.appClosingHandler = appClosingHandler;
        this.surfaceBinder = surfaceBinder;
        this.viewNavigator = viewNavigator;
        this.runnable = runnable;
        this.secondaryAccessor = secondaryAccessor;
        this.propertyBinder = propertyBinder;
    }

    /// <summary>
    /// Cancel, or Run followed by Finish, is called on the same license manager instance with this
    /// assembly's path. Secondary data is saved only between Run and Finish, after a successful
    /// session.
    /// </summary>
    public void UpdateSurface(Autodesk.Revit.UI.UIApplication application, Autodesk.Revit.DB.Architecture.TopographySurface surface)
    {
        this.Initialize(application, surface);
        if (this.RunEditSession(surface) == false)
        {
            LicenseManager.EnvLicenseManagerProvider.GetInstance().Cancel(application, System.Reflection.
                Assembly.GetExecutingAssembly().Location);
            return;
        }
        LicenseManager.EnvLicenseManagerProvider.GetInstance().Run(application, System.Reflection.
            Assembly.GetExecutingAssembly().Location);
        this.SaveSecondaryData();
        LicenseManager.EnvLicenseManagerProvider.GetInstance().Finish(application, System.Reflection.
            Assembly.GetExecutingAssembly().Location);
    }
    private void Initialize(Autodesk.Revit.UI.UIApplication application, Autodesk.Revit.DB.Architecture.TopographySurface surface)
    {
        this.document = application.ActiveUIDocument.Document;
        this.uiDocument = application.ActiveUIDocument;
        this.uiApplication = application;
        this.surfaceBinder.BindSurface(surface);
    }
    private void SaveSecondaryData()
    {
        // If anything throws before Commit, disposing the started transaction rolls it back, so no
        // partial data stays in the document.
        Transaction transaction = new Transaction(this.document);
        try
        {
            transaction.Start(
                ResourceCache.bhv(2099180803));
            // The saved data is whatever propertyBinder returns once all steps have finished.
            DocumentData mView = this.propertyBinder.__n1f07081e1746e12edba6b722();
            this.secondaryAccessor.AccessSecondary(this.document, mView);
            transaction.Commit();
        }
        finally
        {
            ((IDisposable)transaction).Dispose();
        }
    }
    /// <summary>
    /// Services are initialized before the settings and point editing use them. The loop repeats
    /// ProcessStep until its first value is true and returns the second value of that last step.
    /// For example, the AddLines step returns (false, false), which keeps the loop going.
    /// </summary>
    private bool RunEditSession(Autodesk.Revit.DB.Architecture.TopographySurface surface)
    {
        this.InitializeServices();
        this.ApplyInitialTopoSettings(surface);
        this.EditSurfacePoints(surface);
        bool flag;
        bool item2;
        do
        {
            ValueTuple<bool, bool> valueTuple = this.ProcessStep();

            flag = valueTuple.Item1;
            item2 = valueTuple.Item2;
        }
        while (flag == false);
        return item2;
    }

    private void ApplyInitialTopoSettings(Autodesk.Revit.DB.Architecture.TopographySurface surface)
    {
        // Without a surface, no settings are applied and no transaction is opened.
        if (surface == null)
        {
            return;
        }
        Transaction transaction = new Transaction(this.document);
        try
        {
            transaction.Start(ResourceCache.bhv(2099180837));
            this.interfaceManager.SetIniTopoSettings(surface.Id);
            transaction.Commit();
        }
        finally
        {
            ((IDisposable)transaction).Dispose();
        }
    }
    private ValueTuple<bool, bool> ProcessStep()
    {
        // A disabled editor ends the session. Success then means the mode reported by
        // ServiceLocator.ent() equals ElevationMode.Accepted.
        if (editorContext.IsEnabled() == false)
        {
            return new ValueTuple<bool, bool>(
                true,
                ServiceLocator.ent().__n8953ea93744c27820724bf5a().Equals(
                ElevationMode.Accepted));
        }
        // The mode switcher is told the current mode before that mode's handler runs.
        this.SwitchToCurrentMode();
        switch (editorContext.MainMode)
        {
            case ToolModes.ToolStep.Start:
                return this.RunStart();
            case ToolModes.ToolStep.AddPoints:
                return this.RunAddPoints();
            case ToolModes.ToolStep.AddFace:
                return this.RunAddFace();
            case ToolModes.ToolStep.SlopePath:
                return this.RunSlopePath();
            case ToolModes.ToolStep.InsertMidPoints:
                return this.RunInsertMidPoints();
            case ToolModes.ToolStep.SurfaceFromEdge:
                return this.RunSurfaceFromEdge();
            case ToolModes.ToolStep.AddLines:
                return this.RunAddLines();
            default:
                // A main mode with no case here throws, which ends the loop.
                throw new System.ArgumentOutOfRangeException();
        }
    }
    /// <summary>
    /// These four handlers run their service and return (false, false), so the session never ends
    /// on them. Only a disabled editor or the Start, AddPoints and AddFace services can end it.
    /// </summary>
    private ValueTuple<bool, bool> RunAddLines()
    {
        this.appClosingHandler.OnAppClosing(this.uiApplication);
        return new ValueTuple<bool, bool>(false, false);
    }
    private ValueTuple<bool, bool> RunSurfaceFromEdge()
    {
        this.startupHandler.OnStartup(this.uiApplication);
        return new ValueTuple<bool, bool>(false, false);
    }
    private ValueTuple<bool, bool> RunInsertMidPoints()
    {
        this.idleHandler.__nddb16f258e05fbbe1f8b627a(this.uiApplication);
        return new ValueTuple<bool, bool>(false, false);
    }
    private ValueTuple<bool, bool> RunSlopePath()
    {
        this.appCommand.OnCommand(this.uiApplication);
        return new ValueTuple<bool, bool>(false, false);
    }
    /// <summary>
    /// The AddFace, AddPoints and Start services choose both tuple values themselves.
    /// </summary>
    private ValueTuple<bool, bool> RunAddFace()
    {
        return this.addinState.GetAddinState(this.uiApplication);
    }
    private ValueTuple<bool, bool> RunAddPoints()
    {
        return this.pairStateProvider.GetPairState(this.uiApplication);
    }
    private ValueTuple<bool, bool> RunStart()
    {
        return this.flagProvider.GetFlags(this.uiApplication);
    }
    private void SwitchToCurrentMode()
    {
        this.modeSwitcher.SwitchMode(this.editorContext.MainMode);
    }
    private void InitializeServices()
    {
        // One transaction covers all three initializations, so an exception in any of them rolls
        // back all three.
        Transaction transaction = new Transaction(this.document);
        try
        {
            transaction.Start(
                ResourceCache.bhv(2099180872));
            this.interfaceManager.Init(this.uiApplication);
            this.geometryResolver.ResolveElement(this.document);
            this.topoPointProvider.__n07baca2a2d090289af40a2f6(this.document);
            transaction.Commit();
        }
        finally
        {
            ((IDisposable)transaction).Dispose();
        }
    }
    private void EditSurfacePoints(Autodesk.Revit.DB.Architecture.TopographySurface surface)
    {
        Transaction transaction = new Transaction(this.document);
        try
        {
            transaction.Start(ResourceCache.bhv(2099180891));
            this.topoPointEditor.EditPoints(this.uiDocument, surface);
            transaction.Commit();
        }
        finally
        {
            ((IDisposable)transaction).Dispose();
        }
        // RunDefault runs after the transaction has been committed and disposed, outside any
        // transaction.
        this.runnable.RunDefault();
    }
}
