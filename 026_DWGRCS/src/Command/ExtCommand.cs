/*
 * Acts as both the Revit application and the command behind its ribbon button. OnStartup registers
 * the warning definition and adds a button whose class name points back to this type. Execute
 * stores the session objects in the static Data class and makes sure a DWG import is selected and
 * the project has a level. It then creates one ExternalEvent per request handler, builds the
 * MainViewModel and reads stored data inside a transaction. Finally it shows the start window
 * modelessly, owned by Revit's main window. IsCommandAvailable turns the button off where no
 * suitable view is active.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Interop;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using DWGR;
using DWGRCS.Common;
using DWGRCS.MVVM.DataValidation;
using DWGRCS.MVVM.View;
using DWGRCS.MVVM.VM;
using DWGRCS.RequestHandlers;
using Storage;
using Application = Autodesk.Revit.ApplicationServices.Application;
using Resources = DWGRCS.Properties.Resources;

namespace DWGRCS.Command;

[Transaction(TransactionMode.Manual)]
public class ExtCommand : IExternalCommand, IExternalApplication, IExternalCommandAvailability
{
    private UIApplication _uiApp;
    private UIDocument _uiDoc;
    private Application _app;
    private Document _doc;
    /// <summary>
    /// Static, so the instance set in OnStartup is visible to whichever ExtCommand instance runs
    /// Execute; it is assigned nowhere else.
    /// </summary>
    private static WrongOriginsMessage _message;

    public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
    {
        #region Assemblies

        //подгружаем библиотеки для создания PDF
        Assembly.Load(Resources.pdfsharp);
        Assembly.Load(Resources.pdfsharpcharts);

        #endregion

        // The try covers only the steps after the assembly loads; any exception inside it is shown
        // with its stack trace and ends the command as Failed.
        try
        {
            #region Revit variables

            _uiApp = commandData.Application;
            _uiDoc = _uiApp.ActiveUIDocument;
            // Published to the static Data class so code running outside this method can reach the
            // active document and application.
            Data.UiDocument = _uiDoc;
            Data.UIApp = _uiApp;
            _app = _uiApp.Application;
            _doc = _uiDoc.Document;

            #endregion

            // Cleared on every run so a value left on this static field by an earlier run is not
            // reused.
            clBlocks.itemInFilterDWGLayers = null;

            // Cancelled covers both refusals: no import was selected or picked, or the project has
            // no levels.
            if (!TrySelectDwgImport())
                return Result.Cancelled;

            CreateRibbonPanel();

            return Result.Succeeded;
        }
        catch (Exception ex)
        {
            TaskDialog.Show("Revit", ex.Message + Properties.Lang.langu.tdcad2Revit03 + ex.StackTrace);
            return Result.Failed;
        }
    }

    /// <summary>
    /// Returns true only when an import instance ends up selected and the document has at least one
    /// Level. A current selection containing any element that passes HostElementFilter, which is
    /// limited to ImportInstance, is kept as it is. Otherwise the user is asked to pick one.
    /// </summary>
    private bool TrySelectDwgImport()
    {
        ICollection<ElementId> activeElementIds = _uiDoc.Selection.GetElementIds();

        var activeElements = activeElementIds.Select(_doc.GetElement)
            .Where(Data.HostElementFilter.PassesFilter).Cast<Element>().ToList();

        if(activeElements.Count < 1)
        {
            try
            {
                // The pick filter accepts only ImportInstance. Pressing Escape makes PickObject
                // throw, and the catch below turns that into the no-DWG message.
                Reference reference = _uiDoc.Selection.PickObject(
                    ObjectType.Element, 
                    new Common.Filters.clSelectImportInstanceFilter(_doc),
                    Translation.Dictionary.lbPickObjectItem);
                
                ICollection<ElementId> SelectedDWGs = new List<ElementId>();
                SelectedDWGs.Add(_doc.GetElement(reference).Id);
                // Replaces the selection with the picked import, so later code that reads the
                // selection finds it.
                _uiDoc.Selection.SetElementIds(SelectedDWGs);
            }
            catch (Exception)
            {
                TaskDialog.Show(Properties.Lang.langu.tdCaptionMessage, Properties.Lang.langu.tdNODWGSelectedText);
                return false;
            }
        }

        // Levels are counted across the whole document, not just the active view.
        FilteredElementCollector levelCollector = new FilteredElementCollector(_doc);
        var levels = levelCollector.OfClass(typeof(Level)).ToElementIds().ToList();
        if (levels.Count == 0)
        {
            TaskDialog.Show(Properties.Lang.langu.tdCaptionMessage, Properties.Lang.langu.tdNoLevelsInProjectText);
            return false;
        }

        return true;
    }

    /// <summary>
    /// Each handler is wrapped in its own ExternalEvent here, while Execute still holds the API
    /// context. That lets the modeless window ask Revit to run the handler later.
    /// </summary>
    private void CreateRibbonPanel()
    {
        ExternalEvent evBlocksSelection = ExternalEvent.Create(new BlocksSelectionHandler());
        ExternalEvent evShowBtn = ExternalEvent.Create(new ShowButtonOnHandler());
        ExternalEvent evHideBtn = ExternalEvent.Create(new ShowButtonOffHandler());
        ExternalEvent evShowBtnClear = ExternalEvent.Create(new ShowButtonClearHandler());

        ExternalEvent evShowBlocks = ExternalEvent.Create(new ShowBlocksHandler());
        ExternalEvent evGetFamilyParameters = ExternalEvent.Create(new GetFamilyParametersHandler());

        StartWindow startWindow = new StartWindow();
        ExternalEvent evScheduleCreation = ExternalEvent.Create(new DWGRCSElementHandler());
        ExternalEvent evEraseData = ExternalEvent.Create(new EraseDataHandler());
        ExternalEvent evDuplicateFamily = ExternalEvent.Create(new DuplicateFamilyTypeHandler());
        ExternalEvent evGetUnits = ExternalEvent.Create(new UnitsHandler());

        var viewModel = new MainViewModel(startWindow, _uiDoc, evBlocksSelection, evScheduleCreation, evEraseData, evShowBtn,
            evHideBtn, evShowBtnClear, evShowBlocks, evGetFamilyParameters, evDuplicateFamily, _uiApp.Application.VersionNumber, _message, evGetUnits);

        // A null static lstBlocks after the view model is constructed stops here, before any
        // transaction starts and before the window is shown.
        if (MainViewModel.lstBlocks == null)
            return;
        
        startWindow.DataContext = viewModel;
        // Storage creation and the read run inside a manual transaction, matching
        // TransactionMode.Manual on the class, and commit before the window opens.
        Transaction transaction = new Transaction(_doc, "Plugin start");
        transaction.Start();
        viewModel.clds = new ClDWGDataStorage(_doc);
        viewModel.ReadDataFromStorage();
        transaction.Commit();
        MainViewModel.IsSelectBlockRunning = false;
        MainViewModel.IsWaiting = false;
        WindowPositioning(startWindow);
        WindowInteropHelper wih = new WindowInteropHelper(startWindow);
        // Making Revit's main window the owner keeps the WPF window above Revit and lets it
        // minimize with Revit.
        wih.Owner = _uiApp.MainWindowHandle;

        Data.EscSender = EscSender.User;
        // When DwgCommand.IsManageLinksRun is set, everything is prepared but the window stays
        // hidden.
        if (DwgCommand.IsManageLinksRun)
            return;

        // Show is non-modal, so Execute returns Succeeded while the window stays open and works
        // through the external events.
        startWindow.Show();
    }

    private void WindowPositioning(Window window)
    {
        var palettePoint = WindowLocationProviderNS.WindowLocationProvider.GetLocationPoint(_uiApp);
        // Manual startup location is required, or WPF ignores the Left and Top set below.
        window.WindowStartupLocation = WindowStartupLocation.Manual;
        window.Left = palettePoint.X;
        window.Top = palettePoint.Y;
    }

    public bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories)
    {
        UIDocument uiDoc = applicationData.ActiveUIDocument;
        View view = uiDoc?.ActiveGraphicalView;

        // Returns false when there is no open document, no graphical view, or the view is a
        // section or an elevation.
        if (view is null or { ViewType: ViewType.Section or ViewType.Elevation })
            return false;

        return true;
    }

    public Result OnStartup(UIControlledApplication application)
    {
        _message = new WrongOriginsMessage();
        // Init registers the warning's failure definition once, at application startup.
        _message.Init();
        RibbonPanel ribbonPanel = application.CreateRibbonPanel("DWGRCS");

        string path = Assembly.GetExecutingAssembly().Location;
        // Assembly path plus the full class name make Revit create this same class when the button
        // is pressed.
        PushButtonData buttonPushDataScheduleCreation = new PushButtonData("DWGRCS", "DWGRCS", path, "DWGRCS.Command.ExtCommand");
        
        buttonPushDataScheduleCreation.ToolTip = "Parameter mark";
        PushButtonData pushButton = buttonPushDataScheduleCreation;
        PushButtonData button = buttonPushDataScheduleCreation;
        Uri uriSource2 = new Uri(@"resource/PMIcon_3.png", UriKind.Relative);
        var imageSource2 = new System.Windows.Media.Imaging.BitmapImage(uriSource2);
        button.LargeImage = imageSource2;
        pushButton.LargeImage = imageSource2;
        ribbonPanel.AddItem(buttonPushDataScheduleCreation);
        return Result.Succeeded;
    }

    //3. выгрузка плагина
    public Result OnShutdown(UIControlledApplication application)
    {
        // Nothing is held that needs releasing on shutdown.
        return Result.Succeeded;
    }
}
