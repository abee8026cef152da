/*
 * Startup and shutdown for the export: the constructor receives every collaborator, and OnStartup
 * runs Initialize, then the picker, then the command, in that order. Initialization resets shared
 * state before any picking starts: the element source gets the active document, the key-posting
 * window list is filled, the current action is set to User, the version is read and the id counter
 * is reset. OnShutdown only calls Disable2 on the view initializer. ElementFilterProvider limits
 * picks to topography, roof and floor elements and hands itself to both selection filters it
 * builds.
 */
namespace ExportLandXmlIoC; // the export's own classes: other parts hold global classes of the same names
using System;
using System.Collections.Generic;
using ExportLandXmlIoC.Common.MiscClasses;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;

class AppStartupHandler : IStartupHandler
{
    private readonly Pickers picker;
    private readonly CommandBase command;
    private readonly ElementSource elementSource;
    private readonly IRevitVersionDetector unitHandler;
    private readonly ViewInitializer viewInitializer;
    private readonly Localizer localizer;
    
    public AppStartupHandler(Pickers picker, 
        CommandBase command,
        ElementSource elementSource, 
        IRevitVersionDetector unitHandler,
        ViewInitializer viewInitializer,
        Localizer localizer)
    {
        this.picker = picker;
        this.command = command;
        this.elementSource = elementSource;
        this.unitHandler = unitHandler;
        this.viewInitializer = viewInitializer;
        this.localizer = localizer;
    }

    public void OnStartup(UIApplication uiapp)
    {
        // Initialize runs before the picker and the command, so both start with a freshly
        // initialized element source and a reset counter.
        Initialize(uiapp);
        picker.Run(uiapp);
        command.Execute(uiapp);
    }

    public void OnShutdown()
    {
        viewInitializer.Disable2();
    }

    private void Initialize(UIApplication uiapp)
    {
        localizer.InitializeMultilingual();
        // This needs an open document, because ActiveUIDocument is null when none is active and
        // the Document access would then throw.
        elementSource.Initialize(uiapp.ActiveUIDocument.Document);
        // PressKey.Init records a window only on its first call, so later startups keep the first
        // main window handle.
        PressKey.Init(uiapp);
        DependencyContainer.GetCurrentState().CurrentAction = ExportLandXmlIoC.Common.Action.User;
        unitHandler.ReadRevitVersion(uiapp);
        IdCounter.Reset();
    }
}

class ElementFilterProvider : SelectionFilterProvider
{
    public ElementFilter CreateElementFilter()
    {
        // The multiclass filter passes an element whose class is any one of the three listed
        // types.
        return new ElementMulticlassFilter(new List<Type>
        {
            typeof(TopographySurface),
            typeof(RoofBase),
            typeof(Floor)
        }); 
    }

    public ISelectionFilter CreateSelectionFilter()
    {
        return new LinkAwareSelectionFilter(this);
    }

    public ISelectionFilter CreateAlternateSelectionFilter()
    {
        return new ElementSelectionFilter(this);
    }
}
