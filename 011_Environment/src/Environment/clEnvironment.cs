using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Forms;
using System.Windows.Media;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using Autodesk.Revit.UI.Selection;
using Microsoft.Win32;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using AdWin = Autodesk.Windows;

namespace Environment
{
    /// <summary>
    /// The Regeneration and Transaction attributes declare manual modes, so any code here that
    /// changes a document, as the saving handler does, has to open and commit its own Transaction
    /// around the change.
    /// </summary>
    [Autodesk.Revit.Attributes.Regeneration(Autodesk.Revit.Attributes.RegenerationOption.Manual)]
    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    public class clEnvironment : Autodesk.Revit.UI.IExternalApplication
    {
        /// <summary>
        /// Static, so the flag is shared by every instance in the Revit process. It is set only
        /// after AddApplicationNamedMember has found and processed the environment panel, so the
        /// About panel and the reshaping of that panel are attempted on each opened or created
        /// document until one attempt gets that far, and never again afterwards.
        /// </summary>
        private static bool m_hasAbout = false;
        private CheckMulti.clCheck _check;
        /// <summary>
        /// Replaced by a new ModelLineContext each time a non-family document is opened, so only
        /// the context of the most recently opened project is held here.
        /// </summary>
        private ModelLineContext _hstMngr;
        /// <summary>
        /// Stored as the first step of OnStartup. Initial and the created-document handler later
        /// pass it to HelpLinksManager, and OnShutdown uses it to detach ViewActivated, so those
        /// paths rely on OnStartup having run at least that far.
        /// </summary>
        private UIControlledApplication _uiCtrlApp;
        /// <summary>
        /// The Revit version number string, assigned in OnStartup before CreateWorkButtons runs.
        /// Every Convert.ToInt32(RevitVers) gate below relies on it being set; if it were still
        /// null, Convert.ToInt32 would yield 0, so every "at least" check fails and every "at most"
        /// check passes.
        /// </summary>
        public static string RevitVers;
        /// <summary>
        /// The path fields from here to _grLink are resolved once in OnStartup and kept so that
        /// UnloadingStackDLLs can call into the same assemblies at shutdown. A field left null
        /// because OnStartup stopped before assigning it makes the later Assembly.LoadFrom throw,
        /// and LoadAssembly catches that and reports it in a TaskDialog.
        /// </summary>
        private string _isUpdtrExeExistInApp;
        private string _EnvLoader;
        private string _ManInt;
        private string _installFormwork;
        private string _installFileChk;
        private string _installActUp;
        /// <summary>
        /// Assigned in OnStartup and assigned again inside the one-argument LoadAssembly overload.
        /// UnloadingStackDLLs reads whichever value was stored last.
        /// </summary>
        private string AppPlant;
        private string _delSup;
        private string _TopoCreate;
        private string _appExit;
        private string _pathUpdateDLL;
        private string _grLink;
        /// <summary>
        /// Created as the very last step of OnStartup's outer try block. UnloadingStackDLLs calls
        /// UnRegister on it, so shutdown through that path needs every earlier startup step to have
        /// completed.
        /// </summary>
        private ObsoleteStoragesManager.ManagerNS.Manager _obsoleteStoragesMngr;
        /// <summary>
        /// Instances kept in fields so that UnloadingStackDLLs can call OnShutdown on the same
        /// objects whose OnStartup ran; _setProjectBasePoint and _wallCastCreatorApplication are
        /// used that way.
        /// </summary>
        private SetProjectBasePoint.App _setProjectBasePoint;
        private EnvParametersForToposolid.App _envParametersForToposolid;
        private FloorToToposolidConverter.ExtApp.ExternalApplication _floorToToposolidExternalApplication;
        private WallCastCreator.WallCastCreatorApplication _wallCastCreatorApplication;
        /// <summary>
        /// Replaced in OnStartup by MultiLan.ResourceConfigurator.Title before any ribbon work. It
        /// is the tab name and is also joined into almost every panel and item id that the Find
        /// helpers and SetTitle look up, so it must not change once CreateWorkButtons has run or
        /// those lookups stop matching.
        /// </summary>
        private string AppName { get; set; } = "Pridedex";
        /// <summary>
        /// Pairs each icon-providing button object with the RibbonItem that was created from it.
        /// CreateWorkButtons fills it, the configurator and RibbonPanelBuilder may add to it
        /// through ref, RibbonItemBinder.BindAll receives it, and OnThemeChanged walks it to redraw
        /// icons. Every key is a freshly created object, so Add never meets an existing key within
        /// one build.
        /// </summary>
        private Dictionary<IThemeButton, RibbonItem> _themeButtons = new Dictionary<IThemeButton, RibbonItem>();
        /// <summary>
        /// Keyed by SplitButtonData.Name and filled with the indexer, so a repeated name overwrites
        /// the earlier entry instead of throwing. AddAbout hands this map to RibbonWatcher.Start.
        /// </summary>
        private Dictionary<string, SplitButton> _splitButtonCollection { get; set; } = new Dictionary<string, SplitButton>();
        private IConfigurator _configurator { get; set; } = new EnvironmentConfigurator();
        /// <summary>
        /// The add-in's own file name. Replacing it in the executing assembly's location yields
        /// sibling paths; for example, a location ending in "\EnvLoader.dll" becomes the same
        /// folder plus "Additional\ManInt.dll" in AddAbout.
        /// </summary>
        private string _pathForHelpFiles = "EnvLoader.dll";
        private readonly string _envCheckName = "EnViCheck";
        /// <summary>
        /// The initial value is the same StringDecoder.jb result that CreateWorkButtons uses as the
        /// id of its first panel.
        /// </summary>
        private string EnViCheck { get; set; } = StringDecoder.jb(1483210621);
        private readonly string _reservedId = StringDecoder.jb(1483210594);
        private string _reservedKey = StringDecoder.jb(1483210506);
        public double LocationY;
        public AdWin.RibbonPanel adWinSysPanel = null;

        /// <summary>
        /// Runs on every Revit idle pass, so it returns at once when there is no active UI
        /// document. Otherwise it recomputes the topography button visibility from the current
        /// document and selection, then hides the check panel when every button in it is invisible.
        /// Nothing in this handler makes that panel visible again.
        /// </summary>
        public void Idling(object sender, IdlingEventArgs e)
        {
            // For Idling the sender is the UIApplication, which gives access to the active UI
            // document.
            UIApplication uiApp = (UIApplication)sender;
            UIDocument _uiDoc = uiApp.ActiveUIDocument;
            if (Information.IsNothing(_uiDoc))
                return;
            Document doc = _uiDoc.Document;
            Selection sel = _uiDoc.Selection;
            CheckSelectionAndSetButtonVisibility.ModifyTopoButtonsVisibility(doc, sel, AppName);
            // The panel id is the prefix, AppName and suffix combination that
            // OnApplicationInitialized moves to its final tab with MovePanelToTab, so the lookup
            // only finds the panel once that move has taken place.
            AdWin.RibbonPanel rbnPanel = RibbonPanelHelper2.FindPanelById(StringDecoder.jb(1483169527) + AppName + StringDecoder.jb(1483169434), "EnViCheck");
            if (!Information.IsNothing(rbnPanel) && EnvFtt.Visibility.CheckAllButtonsInvisible(rbnPanel))
                rbnPanel.IsVisible = false;
        }

        /// <summary>
        /// Shows the check item only while the active document has a non-empty selection, and hides
        /// it otherwise. The item id matches the first check button that OnApplicationInitialized
        /// gives a tooltip video.
        /// </summary>
        public void TabPropertyChangedEvent(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            UIApplication uiApp = (UIApplication)sender;
            UIDocument _uiDoc = uiApp.ActiveUIDocument;
            if (Information.IsNothing(_uiDoc))
                return;

            var tr = RibbonPanelHelper2.FindItemById(RibbonPanelHelper2.FindPanelById(StringDecoder.jb(1483169527) + AppName + StringDecoder.jb(1483169434), "EnViCheck"), StringDecoder.jb(1483169457) + AppName + StringDecoder.jb(1483169360));
            if (_uiDoc.Selection.GetElementIds().Count > 0)
                tr.IsVisible = true;
            else
                tr.IsVisible = false;
        }

        /// <summary>
        /// Copies every PNG file found directly in inputFolder (subfolders are not visited) into
        /// outputFolder under the same file name, with its resolution metadata set to 96 DPI.
        /// SetResolution changes only the DPI tag, not the pixels, so a 200 by 200 pixel image
        /// saved at 144 DPI comes out as 200 by 200 pixels at 96 DPI.
        /// </summary>
        public void FixPngDpi(string inputFolder, string outputFolder)
        {
            // Directory.CreateDirectory also creates any missing parent folders of the output
            // path.
            if (!Directory.Exists(outputFolder))
            {
                Directory.CreateDirectory(outputFolder);
            }

            foreach (var file in Directory.GetFiles(inputFolder, "*.png"))
            {
                var fileName = System.IO.Path.GetFileName(file);
                var outputPath = System.IO.Path.Combine(outputFolder, fileName);

                // The using block disposes the Bitmap, which releases the source file that GDI+
                // keeps open while the image is loaded.
                using (var bitmap = new System.Drawing.Bitmap(file))
                {
                    bitmap.SetResolution(96.0f, 96.0f);
                    bitmap.Save(outputPath, System.Drawing.Imaging.ImageFormat.Png);
                }
            }

            // Shown after the loop in every case, including when the folder held no PNG files.
            System.Windows.MessageBox.Show("Done.");
        }

        /// <summary>
        /// The whole startup sits in one try block, so the first exception that is not caught by an
        /// inner try shows its message and skips every later step, yet Succeeded is still returned.
        /// Steps that may fail without stopping the rest have their own empty catch. The order
        /// matters: RevitVers and AppName are set before the ribbon is built, FileListLoader is
        /// loaded before any reflective load, and the ribbon exists before the add-ins that look
        /// for its panels start.
        /// </summary>
        public Autodesk.Revit.UI.Result OnStartup(UIControlledApplication uiConApp)
        {
            try
            {
                _uiCtrlApp = uiConApp;
                // OnThemeChanged is registered here, before CreateWorkButtons fills _themeButtons;
                // a theme change reported before then walks an empty dictionary and changes
                // nothing.
                ThemeCompat.Init(uiConApp, OnThemeChanged);
                KeyInterception.KeyInterception.GetInstance().Init();
                // UIConfig is initialized before LoadVersion runs on the next line, because
                // LoadVersion reads its "Lastuserserial" value through UIConfig.GetValue.
                UIConfig.Initialize();
                string versionNumber = uiConApp.ControlledApplication.VersionNumber;
                // The license key is the Revit version, a separator and the result of LoadVersion.
                // LoadVersion also writes registry values and may set the update flag, so calling
                // it here is where that work happens once per startup.
                string licenseKey = versionNumber + StringDecoder.jb(1483209941) + LoadVersion();
                clEnvironment.RevitVers = versionNumber;
                // Caps the version at "2022": any version string ordered after "2022" becomes
                // "2022", any other stays as it is. For example "2024" gives "2022" and "2021"
                // gives "2021". Resolutions below that pass enVersionNum use this capped value,
                // those that pass versionNumber use the running version.
                string enVersionNum = Convert.ToString(RuntimeHelpers.GetObjectValue(Interaction.IIf(string.Compare(versionNumber, "2022", false) > 0, "2022", versionNumber)));
                clCommonLibs.LoadCommonDlls(enVersionNum);
                // From here on AppName holds the translated title, which is what CreateWorkButtons
                // uses for the tab and every panel and item id.
                AppName = MultiLan.ResourceConfigurator.Title;
                // The instance is not kept; only the UpdateChecker constructor's own work takes
                // effect.
                new UpdateChecker();
                // Fills FileListLoader.Lines, which the five-argument LoadAssembly uses to skip
                // listed type names and which two later gates read, so it has to run before the
                // first reflective load.
                FileListLoader.Load();
                // Strips the file name from the executing assembly's location, so
                // "C:\Addins\EnvLoader.dll" gives the folder "C:\Addins\" that every
                // AssemblyPathResolver3 call below starts from.
                string basePath = Assembly.GetExecutingAssembly().Location.Replace("EnvLoader.dll", string.Empty);
                // Each FindLatestFilePath call gets the base folder, a version string and two
                // names. The calls that pass versionNumber resolve for the running Revit version;
                // the calls further down that pass enVersionNum resolve for the capped version, so
                // on Revit 2024 they use "2022".
                _isUpdtrExeExistInApp = AssemblyPathResolver3.FindLatestFilePath(basePath, versionNumber, StringDecoder.jb(1483209933), StringDecoder.jb(1483209933));
                _EnvLoader = AssemblyPathResolver3.FindLatestFilePath(basePath, versionNumber, StringDecoder.jb(1483201455), StringDecoder.jb(1483201455));
                _ManInt = AssemblyPathResolver3.FindLatestFilePath(basePath, versionNumber, StringDecoder.jb(1483209961), StringDecoder.jb(1483209961));
                _installFormwork = AssemblyPathResolver3.FindLatestFilePath(basePath, versionNumber, StringDecoder.jb(1483209881), StringDecoder.jb(1483209881));
                _installActUp = AssemblyPathResolver3.FindLatestFilePath(basePath, versionNumber, StringDecoder.jb(1483209870), StringDecoder.jb(1483209870));
                // Unlike the resolver calls, _appExit and _pathUpdateDLL are fixed paths next to
                // the executing assembly, built by replacing its file name, so the Revit version
                // plays no part in them.
                _appExit = Assembly.GetExecutingAssembly().Location.Replace("EnvLoader.dll", StringDecoder.jb(1483209918));
                _pathUpdateDLL = Assembly.GetExecutingAssembly().Location.Replace("EnvLoader.dll", StringDecoder.jb(1483209818));
                string _freeCoordinates = AssemblyPathResolver3.FindLatestFilePath(basePath, versionNumber, StringDecoder.jb(1483209854), StringDecoder.jb(1483209854));
                string app2023_2024 = AssemblyPathResolver3.FindLatestFilePath(basePath, enVersionNum, StringDecoder.jb(1483209825), StringDecoder.jb(1483199010));
                string app2023_2024_2025 = AssemblyPathResolver3.FindLatestFilePath(basePath, enVersionNum, StringDecoder.jb(1483199786), StringDecoder.jb(1483199010));
                string app2021_2022 = AssemblyPathResolver3.FindLatestFilePath(basePath, enVersionNum, StringDecoder.jb(1483209738), StringDecoder.jb(1483199010));
                string _wallHelper2025 = AssemblyPathResolver3.FindLatestFilePath(basePath, versionNumber, StringDecoder.jb(1483209776), StringDecoder.jb(1483200064));
                string wallHelper = AssemblyPathResolver3.FindLatestFilePath(basePath, versionNumber, StringDecoder.jb(1483200064), StringDecoder.jb(1483200064));
                string wallHelperExtra = AssemblyPathResolver3.FindLatestFilePath(basePath, versionNumber, StringDecoder.jb(1483210192), StringDecoder.jb(1483200064));
                string startupAddin = AssemblyPathResolver3.FindLatestFilePath(basePath, versionNumber, StringDecoder.jb(1483198676), StringDecoder.jb(1483198676));
                string connectorAddin = AssemblyPathResolver3.FindLatestFilePath(basePath, versionNumber, StringDecoder.jb(1483210235), StringDecoder.jb(1483210235));
                string exporterAddin = AssemblyPathResolver3.FindLatestFilePath(basePath, versionNumber, StringDecoder.jb(1483195785), StringDecoder.jb(1483195785));
                string weightCalcAddin = AssemblyPathResolver3.FindLatestFilePath(basePath, versionNumber, StringDecoder.jb(1483210142), StringDecoder.jb(1483210142));
                // Uses ResolveVersionedPath rather than FindLatestFilePath, the only path here
                // resolved that way.
                string versionedAddin = AssemblyPathResolver3.ResolveVersionedPath(basePath, versionNumber, StringDecoder.jb(1483210115), StringDecoder.jb(1483210115));
                string groundingAddin = AssemblyPathResolver3.FindLatestFilePath(basePath, versionNumber, StringDecoder.jb(1483199577), StringDecoder.jb(1483199577));
                _TopoCreate = AssemblyPathResolver3.FindLatestFilePath(basePath, enVersionNum, StringDecoder.jb(1483210153), StringDecoder.jb(1483210069));
                _delSup = AssemblyPathResolver3.FindLatestFilePath(basePath, enVersionNum, StringDecoder.jb(1483210106), StringDecoder.jb(1483210106));
                _grLink = AssemblyPathResolver3.FindLatestFilePath(basePath, enVersionNum, StringDecoder.jb(1483210094), StringDecoder.jb(1483210094));
                string formworkAddin = AssemblyPathResolver3.FindLatestFilePath(basePath, versionNumber, StringDecoder.jb(1483200909), StringDecoder.jb(1483200909));
                // Default paths for the two assemblies, overridden by the version branches below.
                // string.Compare on four-digit version strings orders them like numbers, so "2023"
                // counts as at least "2022" and takes the first branch, "2019" takes the second
                // branch and only swaps topoCreate, and "2021" keeps both defaults.
                string topoCreate = Assembly.GetExecutingAssembly().Location.Replace("EnvLoader.dll", StringDecoder.jb(1483209998));
                string delSupports = Assembly.GetExecutingAssembly().Location.Replace("EnvLoader.dll", StringDecoder.jb(1483210023));
                if (string.Compare(RevitVers, "2022", false) >= 0)
                {
                    topoCreate = Assembly.GetExecutingAssembly().Location.Replace("EnvLoader.dll", StringDecoder.jb(1483209410));
                    delSupports = Assembly.GetExecutingAssembly().Location.Replace("EnvLoader.dll", StringDecoder.jb(1483209371));
                }
                else if (string.Compare(RevitVers, "2020", false) <= 0)
                {
                    topoCreate = Assembly.GetExecutingAssembly().Location.Replace("EnvLoader.dll", StringDecoder.jb(1483209350));
                }

                // AppPlant is resolved for a fixed version string returned by StringDecoder.jb
                // instead of the running version.
                AppPlant = AssemblyPathResolver3.FindLatestFilePath(basePath, StringDecoder.jb(1483168860), StringDecoder.jb(1483198302), StringDecoder.jb(1483198328));
                // Passed, together with _forAllApps, to ObsoleteStorageManagerRunner.Run at the
                // end of startup. Its six entries are also the first six entries of _forAllApps,
                // which adds the remaining resolved add-ins.
                List<string> _releasedApps = new List<string>()
                {
                    _appExit,
                    _pathUpdateDLL,
                    _installActUp,
                    _freeCoordinates,
                    _ManInt,
                    app2023_2024
                };
                List<string> _forAllApps = new List<string>()
                {
                    _appExit,
                    _pathUpdateDLL,
                    _installActUp,
                    _freeCoordinates,
                    _ManInt,
                    app2023_2024,
                    app2023_2024_2025,
                    app2021_2022,
                    _wallHelper2025,
                    wallHelperExtra,
                    startupAddin,
                    connectorAddin,
                    exporterAddin,
                    weightCalcAddin,
                    groundingAddin,
                    versionedAddin
                };
                // Document handlers are attached before the ribbon is built. UnloadingStackDLLs
                // later detaches the opened, changed, closed and created handlers.
                uiConApp.ControlledApplication.DocumentOpened += new EventHandler<DocumentOpenedEventArgs>(Initial);
                uiConApp.ControlledApplication.DocumentChanged += new EventHandler<DocumentChangedEventArgs>(onChanged);
                uiConApp.ControlledApplication.DocumentClosed += new EventHandler<DocumentClosedEventArgs>(cFileMenu_TaskDocumentClosed);
                uiConApp.ControlledApplication.DocumentSaving += new EventHandler<DocumentSavingEventArgs>(saving);
                uiConApp.ControlledApplication.DocumentCreated += new EventHandler<DocumentCreatedEventArgs>(cFileMenu_TaskDocumentCreated);
                uiConApp.Idling += new EventHandler<IdlingEventArgs>(Idling);
                // Builds the tab and every panel now, so they exist before
                // OnApplicationInitialized reshapes them and before the add-ins below look for
                // their panels.
                CreateWorkButtons(uiConApp, true, -1);
                // License initialization follows the ribbon build; AddAbout later reads
                // license.License.GetState to decide between the trial and the regular button
                // layout.
                license.License.Init(licenseKey);
                // The created clCheck instance is not stored; only its constructor's work takes
                // effect.
                new CheckMulti.clCheck("FFCalculator2018");
                // ApplicationInitialized is raised after Revit has finished starting and all
                // external applications have run OnStartup, so the panels added by the add-ins
                // loaded below already exist when OnApplicationInitialized looks them up.
                uiConApp.ControlledApplication.ApplicationInitialized += OnApplicationInitialized;

                // клавиатурные сочетания от ShortcutManager
                try
                {
                    // Kept in its own try so that a failure in the shortcut setup does not abort
                    // the rest of startup.
                    ShortcutManager.ShortcutOrganiserNS.ShortcutOrganiser.Init(uiConApp);
                }
                catch (Exception)
                {
                }

                // ShapeByTopography
                try
                {
                    // Started directly rather than by reflection, inside its own try so that its
                    // failure is ignored and startup goes on.
                    ShapeByTopography.ExternalApp _externalApp = new ShapeByTopography.ExternalApp();
                    _externalApp.OnStartup(uiConApp);
                }
                catch (Exception)
                {
                }

                // In every LoadAssembly call the second argument is the assembly path, the third
                // is used as the full type name and the fourth as the name of the public method to
                // invoke. Most startup calls share one method-name value; this call and the next
                // use different ones.
                LoadAssembly(uiConApp, startupAddin, StringDecoder.jb(1483209311), StringDecoder.jb(1483209282), true);
                LoadAssembly(uiConApp, _installFormwork, StringDecoder.jb(1483209330), StringDecoder.jb(1483209259), true);
                // The add-in is loaded only when the stored registry value compares equal to the
                // same StringDecoder.jb value that is also passed as the read's fallback, so
                // whenever ReadStringValue returns that fallback the assembly is loaded.
                if (Operators.CompareString(RegistryStore.ReadStringValue(StringDecoder.jb(1483209691), StringDecoder.jb(1483169222), StringDecoder.jb(1483169257)), StringDecoder.jb(1483169257), false) == 0)
                {
                    LoadAssembly(uiConApp, topoCreate, StringDecoder.jb(1483209678), StringDecoder.jb(1483209697), true);
                }

                if (Operators.CompareString(RegistryStore.ReadStringValue(StringDecoder.jb(1483209613), StringDecoder.jb(1483169222), StringDecoder.jb(1483169257)), StringDecoder.jb(1483169257), false) == 0)
                {
                    // Gated the same way as the load above, but started by direct construction.
                    new RevitSectionPropertyLines.RevitApplication().OnStartup(uiConApp);
                }

                // The four assemblies loaded here are the same ones UnloadingStackDLLs calls again
                // first at shutdown, with a different method name.
                LoadAssembly(uiConApp, _isUpdtrExeExistInApp, StringDecoder.jb(1483209650), StringDecoder.jb(1483209259), true);
                LoadAssembly(uiConApp, exporterAddin, StringDecoder.jb(1483209550), StringDecoder.jb(1483209259), true);
                LoadAssembly(uiConApp, _EnvLoader, StringDecoder.jb(1483209571), StringDecoder.jb(1483209259), true);
                LoadAssembly(uiConApp, _ManInt, StringDecoder.jb(1483209523), StringDecoder.jb(1483209259), true);

                // SnapSketchPlans
                new SnapSketchPlan.ExtApp.ExternalApp().OnStartup(uiConApp);
                // prjUE
                new prjUE.clApplication().OnStartup(uiConApp);
                LoadAssembly(uiConApp, connectorAddin, StringDecoder.jb(1483208904), StringDecoder.jb(1483209259), true);
                LoadAssembly(uiConApp, groundingAddin, StringDecoder.jb(1483208863), StringDecoder.jb(1483209259), true);
                LoadAssembly(uiConApp, _wallHelper2025, StringDecoder.jb(1483208876), StringDecoder.jb(1483209259), true);
                LoadAssembly(uiConApp, wallHelper, StringDecoder.jb(1483208806), StringDecoder.jb(1483209259), true);
                LoadAssembly(uiConApp, _freeCoordinates, StringDecoder.jb(1483208738), StringDecoder.jb(1483209259), true);
                LoadAssembly(uiConApp, _installActUp, StringDecoder.jb(1483209200), StringDecoder.jb(1483209259), true);

                string wallWrapper = AssemblyPathResolver3.FindLatestFilePath(basePath, versionNumber, StringDecoder.jb(1483209104), StringDecoder.jb(1483209104));
                // The non-short-circuit | evaluates both comparisons; when RevitVers equals either
                // of the two values, the wrapper is resolved for "2020" instead of the running
                // version.
                if (Operators.CompareString(RevitVers, StringDecoder.jb(1483168955), false) == 0 | Operators.CompareString(RevitVers, StringDecoder.jb(1483168950), false) == 0)
                {
                    wallWrapper = AssemblyPathResolver3.FindLatestFilePath(basePath, "2020", StringDecoder.jb(1483209104), StringDecoder.jb(1483209104));
                }

                // For exactly "2022" the wrapper is resolved for another fixed version string,
                // replacing the value chosen above.
                if (string.Compare(RevitVers, "2022", false) == 0)
                {
                    wallWrapper = AssemblyPathResolver3.FindLatestFilePath(basePath, StringDecoder.jb(1483168834), StringDecoder.jb(1483209104), StringDecoder.jb(1483209104));
                }

                LoadAssembly(uiConApp, delSupports, StringDecoder.jb(1483209137), StringDecoder.jb(1483209259), true);
                LoadAssembly(uiConApp, wallWrapper, StringDecoder.jb(1483209039), StringDecoder.jb(1483209259), true);
                // Loaded only from one version onward; at exactly that version a different file
                // next to the executing assembly is used instead of the default one.
                if (Operators.CompareString(RevitVers, StringDecoder.jb(1483168860), false) >= 0)
                {
                    string advancedSupports = Assembly.GetExecutingAssembly().Location.Replace("EnvLoader.dll", StringDecoder.jb(1483208976));
                    if (Operators.CompareString(RevitVers, StringDecoder.jb(1483168860), false) == 0)
                    {
                        advancedSupports = Assembly.GetExecutingAssembly().Location.Replace("EnvLoader.dll", StringDecoder.jb(1483209021));
                    }

                    LoadAssembly(uiConApp, advancedSupports, StringDecoder.jb(1483208410), StringDecoder.jb(1483209259), true);
                }

                LoadAssembly(uiConApp, app2023_2024, StringDecoder.jb(1483208344), StringDecoder.jb(1483209259), true);
                LoadAssembly(uiConApp, app2021_2022, StringDecoder.jb(1483208334), StringDecoder.jb(1483209259), true);
                LoadAssembly(uiConApp, weightCalcAddin, StringDecoder.jb(1483208360), StringDecoder.jb(1483209259), true);
                LoadAssembly(uiConApp, versionedAddin, StringDecoder.jb(1483208256), StringDecoder.jb(1483209259), true);

                // WalEditorAdvanced
                try
                {
                    WalEditorAdvanced.Application.ExternalApplication _walEditorAdvanced = new WalEditorAdvanced.Application.ExternalApplication();
                    // isRunUpdaters becomes false when FileListLoader.Lines contains the given
                    // entry, so the same list that skips type names also switches options of
                    // add-ins started directly.
                    _walEditorAdvanced.isRunUpdaters = !FileListLoader.Lines.Contains(StringDecoder.jb(1483208208));
                    _walEditorAdvanced.OnStartup(uiConApp);
                }
                catch (Exception)
                {
                }

                // A failure while resolving or loading this add-in is swallowed by the empty catch
                // and startup continues.
                try
                {
                    string additionalAddin = AssemblyPathResolver3.FindLatestFilePath(basePath, versionNumber, StringDecoder.jb(1483208193), StringDecoder.jb(1483208232));
                    // The branches pick the version used for resolution: at or below one value, a
                    // fixed older version; otherwise, at or below a second value, that value. The
                    // "2022" check runs last in the else branch, so for "2022" its result replaces
                    // whatever the check before it chose.
                    if (Operators.CompareString(RevitVers, StringDecoder.jb(1483208668), false) <= 0)
                    {
                        additionalAddin = AssemblyPathResolver3.FindLatestFilePath(basePath, StringDecoder.jb(1483208668), StringDecoder.jb(1483208193), StringDecoder.jb(1483208232));
                    }
                    else
                    {
                        if (Operators.CompareString(RevitVers, StringDecoder.jb(1483168860), false) <= 0)
                        {
                            additionalAddin = AssemblyPathResolver3.FindLatestFilePath(basePath, StringDecoder.jb(1483168860), StringDecoder.jb(1483208193), StringDecoder.jb(1483208232));
                        }

                        if (string.Compare(RevitVers, "2022", false) == 0)
                        {
                            additionalAddin = AssemblyPathResolver3.FindLatestFilePath(basePath, StringDecoder.jb(1483168834), StringDecoder.jb(1483208193), StringDecoder.jb(1483208232));
                        }
                    }

                    LoadAssembly(uiConApp, additionalAddin, StringDecoder.jb(1483208663), StringDecoder.jb(1483209259), true);
                }
                catch (Exception)
                {
                }

                // Kept in a field because UnloadingStackDLLs calls OnShutdown on this same
                // instance.
                _setProjectBasePoint = new SetProjectBasePoint.App();
                _setProjectBasePoint.OnStartup(uiConApp);
                // Started only from a given version onward and only when FileListLoader.Lines does
                // not list the given entry; its own try keeps a failure from stopping startup.
                if (Operators.CompareString(versionNumber, StringDecoder.jb(1483168860), false) >= 0 && !FileListLoader.Lines.Contains(StringDecoder.jb(1483208592)))
                {
                    try
                    {
                        _envParametersForToposolid = new EnvParametersForToposolid.App();
                        _envParametersForToposolid.OnStartup(uiConApp);
                    }
                    catch (Exception)
                    {
                    }
                }

                new PlantingAreaSchedule.ExternalAppNS.ExternalApp().OnStartup(uiConApp);
                // Numeric version gates: "2023" parses to 2023 and skips this block, "2024" or
                // later runs it. The converter's events are subscribed here, and
                // UnloadingStackDLLs calls EnvFtt.ClFloorToTopo.Unsubscribe.
                if (Convert.ToInt32(RevitVers) >= 2024)
                {
                    _floorToToposolidExternalApplication = new FloorToToposolidConverter.ExtApp.ExternalApplication();
                    _floorToToposolidExternalApplication.OnStartup(uiConApp);
                    EnvFtt.ClFloorToTopo.Subscribe();
                }

                _wallCastCreatorApplication = new WallCastCreator.WallCastCreatorApplication();
                _wallCastCreatorApplication.OnStartup(uiConApp);
                // The three gates below are separate checks with the same condition, so on 2019
                // all three loads are skipped and on 2020 or later all three run, in this order.
                if (Convert.ToInt32(RevitVers) >= 2020)
                {
                    LoadAssembly(uiConApp, AppPlant, StringDecoder.jb(1483208628), StringDecoder.jb(1483209259), true);
                }

                if (Convert.ToInt32(RevitVers) >= 2020)
                {
                    LoadAssembly(uiConApp, _TopoCreate, StringDecoder.jb(1483208568), StringDecoder.jb(1483209259), true);
                }

                if (Convert.ToInt32(RevitVers) >= 2020)
                {
                    LoadAssembly(uiConApp, _delSup, StringDecoder.jb(1483208472), StringDecoder.jb(1483209259), true);
                }

                // The formwork assembly is loaded only from 2021 on.
                if (Convert.ToInt32(RevitVers) >= 2021)
                {
                    LoadAssembly(uiConApp, formworkAddin, StringDecoder.jb(1483208448), StringDecoder.jb(1483209259), true);
                }

                // Loaded for every version here, while UnloadingStackDLLs calls it again only from
                // 2020 on.
                LoadAssembly(uiConApp, _grLink, StringDecoder.jb(1483207876), StringDecoder.jb(1483209259), true);

                // Copy paste manager
                new CopyPastemanagerNS.ExternalApplication().OnStartup(uiConApp);

                // Failure definitions are registered during startup, where the Revit API accepts
                // them, before any document can raise them.
                MatInform.ClErrorMessage.RegisterErrorMessage();
                RegisterErrorMessage();
                MatInform.ClErrorMessage.RegisterApproximatePathMessage();
                // ViewActivated is attached as one of the last steps, so it stays detached if
                // startup failed earlier; OnShutdown removes it again.
                _uiCtrlApp.ViewActivated += new EventHandler<ViewActivatedEventArgs>(OnViewActivated);
                // The returned manager is kept for UnRegister in UnloadingStackDLLs. It receives
                // both path lists built earlier in this method.
                _obsoleteStoragesMngr = ObsoleteStorageManagerRunner.Run(_uiCtrlApp, RevitVers, _releasedApps, _forAllApps);
            }
            catch (Exception ex)
            {
                // Any exception not caught by an inner try lands here, shows only its message, and
                // the remaining startup steps are skipped.
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }

            // Succeeded is returned even after a failure, so Revit keeps the application loaded
            // and will still call OnShutdown.
            return Autodesk.Revit.UI.Result.Succeeded;
        }

        /// <summary>
        /// Hides the add-in's tab whenever a family document's view becomes active and shows it for
        /// project views. Any exception, such as no active UI document, is ignored so view
        /// switching is never interrupted.
        /// </summary>
        private void OnViewActivated(object sender, ViewActivatedEventArgs e)
        {
            try
            {
                var uiApp = (UIApplication)sender;
                var document = uiApp.ActiveUIDocument.Document;
                // RibbonControl.FindTab returns null when the tab does not exist, in which case
                // visibility is left untouched.
                var v = UIFramework.RevitRibbonControl.RibbonControl.FindTab(AppName);
                if (v != null)
                {
                    v.IsVisible = !document.IsFamilyDocument;
                }
            }
            catch (Exception)
            {
                //ignore
            }
        }

        /// <summary>
        /// Clears the UI document the floor-to-topography code holds as soon as any document
        /// closes.
        /// </summary>
        private void cFileMenu_TaskDocumentClosed(object sender, DocumentClosedEventArgs a)
        {
            EnvFtt.ClFloorToTopo.cUIDocument = null;
            if (!Operators.ConditionalCompareObjectNotEqual(NewLateBinding.LateGet(NewLateBinding.LateGet(sender, null, "Application", new object[0], null, null, null), null, "Documents", new object[0], null, null, null), 0, false))
                _configurator.MessagesBeforeUpdate(AppName);
        }

        public void RegisterErrorMessage()
        {
            // A fixed GUID is required so the same failure can be recognized every time;
            // re-registering an id that already exists throws, which the try around the creation
            // absorbs.
            Guid generalFailureId = new Guid("7DAA5938-D72C-4E4D-B9AA-DC3B6ACB105D");
            // This FailureDefinitionId is the same in both add-ins
            var fid = new FailureDefinitionId(generalFailureId);
            try
            {
                // Create failure definition
                FailureDefinition.CreateFailureDefinition(fid, FailureSeverity.Warning, TranslationHelper.GetTranslator().Translate("m0024"));
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Loads a fixed set of assemblies from the add-in folder into the process. openModelPath
        /// is the folder of the executing assembly; strFilePath is that folder for versions before
        /// "2022" and its parent folder from "2022" on, so "C:\A\B\EnvLoader.dll" gives "C:\A\B"
        /// and, for 2022 and later, "C:\A".
        /// </summary>
        private void LoadAssembly(UIControlledApplication ConsoleUIControlledApp)
        {
            var openModelPath = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            var strFilePath = openModelPath;
            if (string.Compare(RevitVers, "2022", false) >= 0)
            {
                strFilePath = System.IO.Path.GetDirectoryName(openModelPath);
            }

            // Each path is the folder joined to the returned name by plain string concatenation,
            // not Path.Combine.
            Assembly.LoadFile(openModelPath + StringDecoder.jb(1483207787));
            Assembly.LoadFile(openModelPath + StringDecoder.jb(1483207697));
            Assembly.LoadFile(openModelPath + StringDecoder.jb(1483207684));
            Assembly.LoadFile(openModelPath + StringDecoder.jb(1483197141));
            Assembly.LoadFile(openModelPath + StringDecoder.jb(1483197181));
            // At or below one version value three assemblies are loaded, above it a single
            // different one.
            if (Operators.CompareString(RevitVers, StringDecoder.jb(1483168860), false) <= 0)
            {
                Assembly.LoadFile(openModelPath + StringDecoder.jb(1483197083));
                Assembly.LoadFile(openModelPath + StringDecoder.jb(1483197059));
                Assembly.LoadFile(openModelPath + StringDecoder.jb(1483197099));
            }
            else
            {
                Assembly.LoadFile(openModelPath + StringDecoder.jb(1483197383));
            }

            // Up to 2024 three more assemblies are loaded and AppPlant is resolved again for a
            // fixed version; its path then has the running version text replaced by that fixed
            // version before loading.
            if (Convert.ToInt32(RevitVers) <= 2024)
            {
                Assembly.LoadFile(openModelPath + StringDecoder.jb(1483198426));
                Assembly.LoadFile(openModelPath + StringDecoder.jb(1483198454));
                Assembly.LoadFile(openModelPath + StringDecoder.jb(1483198338));
                AppPlant = AssemblyPathResolver3.FindLatestFilePath(Assembly.GetExecutingAssembly().Location.Replace("EnvLoader.dll", string.Empty), StringDecoder.jb(1483168860), StringDecoder.jb(1483198302), StringDecoder.jb(1483198328));
                Assembly.LoadFile(AppPlant.Replace(RevitVers, StringDecoder.jb(1483168860)));
            }

            // The running version appears twice in this path, so a different file is loaded for
            // each Revit version.
            Assembly.LoadFile(openModelPath + StringDecoder.jb(1483197936) + RevitVers + StringDecoder.jb(1483197850) + RevitVers + StringDecoder.jb(1483198093));
            Assembly.LoadFile(strFilePath + StringDecoder.jb(1483198537));
            Assembly.LoadFile(openModelPath + StringDecoder.jb(1483197736));
            Assembly.LoadFile(openModelPath + StringDecoder.jb(1483197915));
            Assembly.LoadFile(openModelPath + StringDecoder.jb(1483196099));
            Assembly.LoadFile(strFilePath + StringDecoder.jb(1483196070));
            Assembly.LoadFile(strFilePath + StringDecoder.jb(1483197198));
            Assembly.LoadFile(openModelPath + StringDecoder.jb(1483207727) + RevitVers + StringDecoder.jb(1483198093));
            // Overwrites the AppPlant value set above with a path resolved for the running version
            // and then rewritten to the fixed version text.
            AppPlant = AssemblyPathResolver3.FindLatestFilePath(Assembly.GetExecutingAssembly().Location.Replace("EnvLoader.dll", string.Empty), ConsoleUIControlledApp.ControlledApplication.VersionNumber, StringDecoder.jb(1483198302), StringDecoder.jb(1483198328)).Replace(RevitVers, StringDecoder.jb(1483168860));
            Assembly.LoadFile(openModelPath + StringDecoder.jb(1483197709));
            Assembly.LoadFile(strFilePath + StringDecoder.jb(1483195914));
            Assembly.LoadFile(strFilePath + StringDecoder.jb(1483196008));
            // This one assembly uses LoadFrom, which also resolves its dependencies from its own
            // folder, while LoadFile loads only the given file.
            if (Convert.ToInt32(RevitVers) < 2025)
            {
                Assembly.LoadFrom(openModelPath + StringDecoder.jb(1483197261));
            }

            Assembly.LoadFile(openModelPath + StringDecoder.jb(1483196885) + RevitVers + StringDecoder.jb(1483196922) + RevitVers + StringDecoder.jb(1483198093));
            Assembly.LoadFile(openModelPath + StringDecoder.jb(1483208131));
            Assembly.LoadFile(openModelPath + StringDecoder.jb(1483197228));
            Assembly.LoadFile(openModelPath + StringDecoder.jb(1483196670));
            Assembly.LoadFile(openModelPath + StringDecoder.jb(1483196150));
            Assembly.LoadFile(openModelPath + StringDecoder.jb(1483196774));
            Assembly.LoadFile(openModelPath + StringDecoder.jb(1483196057));
            Assembly.LoadFile(openModelPath + StringDecoder.jb(1483196639));
            Assembly.LoadFile(openModelPath + StringDecoder.jb(1483208174));
            Assembly.LoadFile(openModelPath + StringDecoder.jb(1483196704));
            Assembly.LoadFile(strFilePath + StringDecoder.jb(1483195981));
            Assembly.LoadFile(openModelPath + StringDecoder.jb(1483208083) + RevitVers + StringDecoder.jb(1483208104) + RevitVers + StringDecoder.jb(1483198093));
            Assembly.LoadFile(strFilePath + StringDecoder.jb(1483198572));
            Assembly.LoadFile(strFilePath + StringDecoder.jb(1483198487));
            Assembly.LoadFile(openModelPath + StringDecoder.jb(1483197281));
            Assembly.LoadFile(openModelPath + StringDecoder.jb(1483196646));
            Assembly.LoadFile(openModelPath + StringDecoder.jb(1483196846));
            Assembly.LoadFile(strFilePath + StringDecoder.jb(1483195955));
        }

        /// <summary>
        /// Loads the assembly at pathing, finds the type whose full name is openModelPath, finds a
        /// public method named strFilePath and invokes it on a new instance created through the
        /// public parameterless constructor. A method with no parameters is called bare; any other
        /// gets the UIControlledApplication as its single argument. A type name listed in
        /// FileListLoader.Lines is skipped, and a missing type or method silently does nothing.
        /// Each call makes a fresh instance, so the shutdown-time call never runs on the object
        /// used at startup.
        /// </summary>
        private void LoadAssembly(UIControlledApplication consoleUiControlledApp, string pathing, string openModelPath, string strFilePath, bool boolean)
        {
            try
            {
                // The type name is trimmed before the lookup, so a listed entry matches regardless
                // of spaces around the argument.
                if (!FileListLoader.Lines.Contains(openModelPath.Trim()))
                {
                    var usableAssembly = Assembly.LoadFrom(pathing);
                    // Assembly.GetType returns null rather than throwing when the type is absent,
                    // which the check below handles.
                    var objectFolderInfo = usableAssembly.GetType(openModelPath);
                    if (objectFolderInfo != null)
                    {
                        // GetMethod finds public methods only; if several overloads share the name
                        // it throws an ambiguity exception, which the catch below reports.
                        var method = objectFolderInfo.GetMethod(strFilePath);
                        if (method != null)
                        {
                            var paramsAreIn = method.GetParameters();
                            var instance = RuntimeHelpers.GetObjectValue(Activator.CreateInstance(objectFolderInfo));
                            // Only the parameter count is checked: a method with two or more
                            // parameters receives one argument, Invoke throws a parameter-count
                            // exception, and the catch reports it.
                            if (paramsAreIn.Length == 0)
                            {
                                method.Invoke(instance, null);
                            }
                            else
                            {
                                var paramValues = new object[]
                                {
                                    consoleUiControlledApp
                                };
                                method.Invoke(instance, paramValues);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions thrown inside the invoked method arrive wrapped in a
                // TargetInvocationException, so InnerException carries the add-in's own error. The
                // dialog shows the outer message, the assembly path and the inner message.
                var e = ex;
                if (Operators.CompareString(e.InnerException?.Source, "ReinforcingApp", false) == 0)
                {
                    TaskDialog.Show("Event", "In plugin " + e.Message + "\nAssembly " + pathing + "\n" + e.InnerException?.Message);
                }
                else
                {
                    TaskDialog.Show("Event", "In plugin " + e.Message + "\nAssembly " + pathing + "\n" + e.InnerException?.Message);
                }
            }
        }

        /// <summary>
        /// Регистрация ошибки ShowSeveralRebarInHostError
        /// </summary>
        private void RegisterSeveralRebarInHostError()
        {
            // The GUID is fixed so Revit can identify this failure every time. The definition is
            // an error whose default resolution deletes the offending elements; unlike
            // RegisterErrorMessage, it has no try, so re-registering the same id would throw to
            // the caller.
            Guid generalFailureId = new Guid("7DAA5937-D72C-4E4D-B9AA-DC3B6ACB105D");
            var fid = new FailureDefinitionId(generalFailureId);
            var fd = FailureDefinition.CreateFailureDefinition(fid, FailureSeverity.Error, TranslationHelper.GetTranslator().Translate("m0022"));
            fd.AddResolutionType(FailureResolutionType.DeleteElements, TranslationHelper.GetTranslator().Translate("m0023"), typeof(DeleteElements));
            fd.SetDefaultResolutionType(FailureResolutionType.DeleteElements);
        }

        /// <summary>
        /// Событие изменения документа
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void onChanged(object sender, DocumentChangedEventArgs e)
        {
        }

        /// <summary>
        /// Событие сохранения документа.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        public void saving(object sender, DocumentSavingEventArgs args)
        {
            // The sender of DocumentSaving is the Document being saved. Regenerate runs inside a
            // transaction started and committed here, so the document is regenerated before the
            // save proceeds.
            var doc = (Document)sender;
            var trans = new Transaction(doc, "perform regeneration");
            trans.Start();
            doc.Regenerate();
            trans.Commit();
        }

        /// <summary>
        /// Событие открытия документа.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        public void Initial(object sender, DocumentOpenedEventArgs args)
        {
            // For a valid document the UI document is handed to the floor-to-topography code, the
            // About panel and panel colouring are attempted once per process, and help links are
            // applied when none are loaded yet. For an invalid document the held UI document is
            // cleared instead.
            if (args.Document.IsValidObject)
            {
                var uiApp = new UIApplication(args.Document.Application);
                EnvFtt.ClFloorToTopo.cUIDocument = uiApp.ActiveUIDocument;
                InitializeCheck(uiApp);
                AddApplicationNamedMember(uiApp, _pathForHelpFiles);
                // helpLinks counts as empty when it is null or its Count, read by late binding,
                // equals 0; only then are links applied to the tab, so later documents leave links
                // loaded by an earlier one alone.
                if (HelpLinksManager.helpLinks == null || Operators.ConditionalCompareObjectEqual(NewLateBinding.LateGet(HelpLinksManager.helpLinks, null, "Count", new object[0], null, null, null), 0, false))
                {
                    HelpLinksManager.ApplyHelpLinksToTab(_uiCtrlApp, AppName);
                }
            }
            else
            {
                EnvFtt.ClFloorToTopo.cUIDocument = null;
            }

            if (!args.Document.IsFamilyDocument)
            {
                // Family documents skip this block, so only project documents get a new
                // ModelLineContext and the registry value removed.
                _hstMngr = new ModelLineContext();
                _hstMngr.SetContext(args.Document);
                RegistryStore.DeleteValue(StringDecoder.jb(1483169222), StringDecoder.jb(1483207196));
            }
        }

        /// <summary>
        /// Добавление команды "О программе" в ленту
        /// </summary>
        public void AddAbout(UIApplication uiConApp)
        {
            // Adds the Info panel with either the trial buttons (contact text with remaining days
            // and a license window button) or the regular About button, then subscribes ribbon
            // watchers.
            RibbonPanel panel;
            try
            {
                // If creating the panel throws, for instance because a panel of that name already
                // exists on the tab, nothing else is added and the watchers are not started.
                panel = uiConApp.CreateRibbonPanel(AppName, "Info");
            }
            catch (Exception)
            {
                return;
            }

            panel.Title = TranslationHelper.GetTranslator().Translate("m0227");
            var pathManInt = Assembly.GetExecutingAssembly().Location;
            // The compact button always comes first in the stacked group, in both layouts.
            PushButtonData buttonDataExit = new CompactRibbonButton().CreateButton(string.Empty, "EnvLoader.dll");
            license.License.ExportState licenseState = license.License.GetState();
            try
            {
                if (!Information.IsNothing(licenseState) && licenseState.isTrial)
                {
                    // Remaining days are the whole days from today's date to the trial end date,
                    // clamped at zero. An end date five days ahead gives 5; an end date in the
                    // past gives 0 instead of a negative number.
                    int days = Conversions.ToInteger(Interaction.IIf((licenseState.endDate - DateAndTime.Now.Date).Days > 0, (licenseState.endDate - DateAndTime.Now.Date).Days, 0));
                    PushButtonData buttonData1 = new PushButtonData("ContactCompany", TranslationHelper.GetTranslator().Translate("m0228") + " ее > " + Conversions.ToString(days) + TranslationHelper.GetTranslator().Translate("m0211"), pathManInt, "licenseWindow.licenseWindow");
                    PushButtonData buttonData2 = new PushButtonData(StringDecoder.jb(1483207578), TranslationHelper.GetTranslator().Translate("m0229"), pathManInt, "licenseWindow.licenseWindow");
                    buttonData2.Image = ResourceImages.ResourceImage269();
                    panel.AddStackedItems(buttonDataExit, buttonData1, buttonData2);
                }
                else
                {
                    string aboutPath = Assembly.GetExecutingAssembly().Location.Replace(_pathForHelpFiles, @"Additional\ManInt.dll");
                    PushButtonData buttonData3 = new PushButtonData("InfoAboutCompany", TranslationHelper.GetTranslator().Translate("m0230"), aboutPath, "InfoAboutCompany.InfoAboutCompany");
                    buttonData3.Image = ResourceImages.ResourceImage270();
                    panel.AddStackedItems(buttonDataExit, buttonData3);
                }
            }
            catch (Exception)
            {
                // If building the trial layout throws, the regular About layout is added instead.
                string aboutPath = Assembly.GetExecutingAssembly().Location.Replace(_pathForHelpFiles, @"Additional\ManInt.dll");
                PushButtonData buttonData3 = new PushButtonData("InfoAboutCompany", TranslationHelper.GetTranslator().Translate("m0230"), aboutPath, "InfoAboutCompany.InfoAboutCompany");
                buttonData3.Image = ResourceImages.ResourceImage270();
                panel.AddStackedItems(buttonDataExit, buttonData3);
            }

            RibbonPanelHelper.TrySubscribeToPanel(AppName);

            #region RibbonWatcher Start
            // The cast requires helpLinks to be a Dictionary<string, string> or null; any other
            // type makes it throw.
            RibbonWatcher.Start(AppName, (Dictionary<string, string>)HelpLinksManager.helpLinks, _splitButtonCollection);
            #endregion
        }

        /// <summary>
        /// Colouring Environment panel
        /// </summary>
        private void AddApplicationNamedMember(UIApplication application, string ErrorLinksPath)
        {
            // Runs at most until one call completes its try block, because the static flag is set
            // only there. A call that finds no environment panel leaves the flag false, so the
            // next document open tries again; AddAbout's panel creation then fails on the existing
            // Info panel and returns early.
            if (m_hasAbout)
                return;
            AddAbout(application);
            var panelEnvironment = FindPanel(StringDecoder.jb(1483169527) + AppName + StringDecoder.jb(1483201724));
            if (panelEnvironment != null)
            {
                try
                {
                    // A first item that is a split button, or an empty panel, skips both the
                    // reshaping and the colouring, yet the flag below is still set.
                    if (panelEnvironment.Source.Items.Count > 0 && panelEnvironment.Source.Items[0].GetType() != typeof(AdWin.RibbonSplitButton))
                    {
                        // The first item is cast to a row panel; any other type throws and the
                        // catch leaves the flag unset. With three or fewer row items the panel
                        // floats vertically, the third item of the first row panel is hidden and
                        // two titles are set; for example a row of exactly three items loses the
                        // one at index 2. Otherwise the panel is coloured instead.
                        if (((AdWin.RibbonRowPanel)panelEnvironment.Source.Items[0]).Items.Count <= 3)
                        {
                            panelEnvironment.FloatingOrientation = System.Windows.Controls.Orientation.Vertical;
                            foreach (AdWin.RibbonItem item in panelEnvironment.Source.Items)
                            {
                                // Only the first row panel met is changed, because the loop breaks
                                // right after it.
                                if (item.GetType() == typeof(AdWin.RibbonRowPanel))
                                {
                                    ((AdWin.RibbonRowPanel)item).Items[2].IsVisible = false;
                                    SetTitle(StringDecoder.jb(1483169527) + AppName + StringDecoder.jb(1483201724), StringDecoder.jb(1483169457) + AppName + StringDecoder.jb(1483207448), TranslationHelper.GetTranslator().Translate("m0203"));
                                    SetTitle(StringDecoder.jb(1483169527) + AppName + StringDecoder.jb(1483201724), StringDecoder.jb(1483169457) + AppName + StringDecoder.jb(1483207458), TranslationHelper.GetTranslator().Translate("m0230"));
                                    break;
                                }
                            }
                        }
                        else
                            ColorPanel(panelEnvironment);
                    }

                    // Reached only when nothing above threw, which stops further calls from
                    // redoing this work.
                    m_hasAbout = true;
                }
                catch (Exception)
                {
                    //ignore
                }
            }
        }

        /// <summary>
        /// Puts a dialog-launcher button on a named panel of a named tab. First throws when no tab
        /// has that title and Single throws when zero or several panels have that automation name.
        /// Only for the panel whose name equals the id CreateWorkButtons gives its second panel
        /// does the button get a handler raising an external event; on any other panel it has no
        /// command handler.
        /// </summary>
        public void AddLauncher(string TabName, string panelAutomationName, string btnId, string btnName, string btnText)
        {
            var panelCollection = AdWin.ComponentManager.Ribbon.Tabs.First(e => string.Compare(e.Title, TabName, false) == 0).Panels;
            var panelSource = panelCollection.Select(e => e.Source).Single(e => string.Compare(e.Name, panelAutomationName, false) == 0);
            var btn = new AdWin.RibbonButton();
            btn.Id = btnId;
            btn.Name = btnName;
            btn.Text = btnText;
            btn.IsEnabled = true;
            if (string.Compare(panelAutomationName, StringDecoder.jb(1483206862), false) == 0)
            {
                var ev = ExternalEvent.Create(new ExternalEventMy());
                btn.CommandHandler = new LaunchDialogCommand(ev);
            }

            panelSource.DialogLauncher = btn;
        }

        /// <summary>
        /// Добавление кнопок в ленту Revit"а
        /// </summary>
        /// <param name="uiConApp"></param>
        /// <param name="bCreateRegButton"></param>
        /// <param name="TrialDayCount"></param>
        public void CreateWorkButtons(UIControlledApplication uiConApp, bool bCreateRegButton, int TrialDayCount = 0)
        {
            // Capped version for the button factories, computed the same way as enVersionNum in
            // OnStartup: "2024" gives "2022" and "2021" stays "2021".
            string RevVers = Convert.ToString(RuntimeHelpers.GetObjectValue(Interaction.IIf(string.Compare(uiConApp.ControlledApplication.VersionNumber, "2022", false) > 0, "2022", uiConApp.ControlledApplication.VersionNumber)));
            string envDllName = "EnvLoader.dll";
            // Creating a tab that already exists throws, so a second call in the same session
            // fails at this first step.
            uiConApp.CreateRibbonTab(AppName);
            // The first panel's id is the same value EnViCheck holds by default.
            RibbonPanel panelConstruct = uiConApp.CreateRibbonPanel(AppName, StringDecoder.jb(1483210621));
            panelConstruct.Title = TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483206911));
            PushButtonData btnNoIcon = new NoIconButton().CreateButton(string.Empty, envDllName);
            panelConstruct.AddItem(btnNoIcon);
            var themedIconButton = new ThemedIconButton();
            PushButtonData btnThemedIcon = themedIconButton.CreateButton(string.Empty, envDllName);
            PushButtonData btnPlainIcon = new PlainIconButton().CreateButton(string.Empty, envDllName);
            var commandThemeButton = new CommandThemeButton();
            PushButtonData btnCommandTheme = commandThemeButton.CreateButton(string.Empty, envDllName);
            // AddStackedItems returns the created items in argument order, so index 0 is the
            // themed icon button and index 2 the command theme button; the plain icon button at
            // index 1 is not registered and so never has its icon redrawn.
            IList<RibbonItem> stdItems = panelConstruct.AddStackedItems(btnThemedIcon, btnPlainIcon, btnCommandTheme);
            panelConstruct.AddSeparator();
            _themeButtons.Add(themedIconButton, stdItems[0]);
            _themeButtons.Add(commandThemeButton, stdItems[2]);

            SplitButtonData splitDataFirst = new SplitButtonData(StringDecoder.jb(1483206812), StringDecoder.jb(1483206844));
            SplitButton splitFirst = (SplitButton)panelConstruct.AddItem(splitDataFirst);
            // The map is keyed by the split button data's name, which RibbonWatcher later receives
            // through _splitButtonCollection.
            _splitButtonCollection[splitDataFirst.Name] = splitFirst;
            PushButtonData btnExportCommand = new ExportCommandButton().CreateButton(string.Empty, envDllName);
            PushButtonData btnBasicRibbon = new BasicRibbonButton().CreateButton(RevVers, envDllName);
            splitFirst.AddPushButton(btnExportCommand);
            splitFirst.AddPushButton(btnBasicRibbon);

            PushButtonData btnPlainRibbon2 = new PlainRibbonButton2().CreateButton(RevVers, envDllName);
            var themedButtonWithDllPath = new ThemedButtonWithDllPath();
            PushButtonData btnThemedWithDllPath = themedButtonWithDllPath.CreateButton(RevVers, envDllName);
            PushButtonData btnStandardRibbon = new StandardRibbonButton().CreateButton(RevVers, envDllName);
            // Only the first of these three stacked items, the one built from
            // themedButtonWithDllPath, is registered for theme updates.
            IList<RibbonItem> stdItems2 = panelConstruct.AddStackedItems(btnPlainRibbon2, btnThemedWithDllPath, btnStandardRibbon);
            _themeButtons.Add(themedButtonWithDllPath, stdItems2[0]);
            panelConstruct.AddSeparator();
            PushButtonData btnPlain = new PlainButton().CreateButton(RevVers, envDllName);
            panelConstruct.AddItem(btnPlain);
            var themedButtonPrimary = new ThemedButtonPrimary();
            PushButtonData btnPrimary = themedButtonPrimary.CreateButton(RevVers, envDllName);
            var tertiaryRibbonButton = new TertiaryRibbonButton();
            PushButtonData btnTertiaryRibbon = tertiaryRibbonButton.CreateButton(RevVers, envDllName);
            var themedCommandButton2 = new ThemedCommandButton2();
            PushButtonData btnThemedCommand2 = themedCommandButton2.CreateButton(RevVers, envDllName);
            IList<RibbonItem> stdItems3 = panelConstruct.AddStackedItems(btnPrimary, btnTertiaryRibbon, btnThemedCommand2);
            _themeButtons.Add(themedButtonPrimary, stdItems3[0]);
            _themeButtons.Add(tertiaryRibbonButton, stdItems3[1]);
            _themeButtons.Add(themedCommandButton2, stdItems3[2]);

            RibbonPanel panel2 = uiConApp.CreateRibbonPanel(AppName, StringDecoder.jb(1483206862));
            panel2.Title = TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483206824));
            PushButtonData btnImageOnly = new ImageOnlyButton().CreateButton(string.Empty, envDllName);
            PushButtonData btnStandard = new StandardButton().CreateButton(string.Empty, envDllName);
            panel2.AddItem(btnImageOnly);
            panel2.AddItem(btnStandard);
            SplitButtonData splitDataSecond = new SplitButtonData(StringDecoder.jb(1483206738), StringDecoder.jb(1483206782));
            SplitButton splitSecond = (SplitButton)panel2.AddItem(splitDataSecond);
            _splitButtonCollection[splitDataSecond.Name] = splitSecond;
            // With IsSynchronizedWithCurrentItem false the split button keeps showing its first
            // button instead of switching to the one used last.
            splitSecond.IsSynchronizedWithCurrentItem = false;
            var themedButtonC = new ThemedButtonC();
            PushButtonData btnThemedC = themedButtonC.CreateButton(string.Empty, envDllName);
            var themedExportButton = new ThemedExportButton();
            PushButtonData btnThemedExport = themedExportButton.CreateButton(string.Empty, envDllName);
            // The export button is added first, so it is the one this split button shows.
            PushButton pushThemedExport = splitSecond.AddPushButton(btnThemedExport);
            PushButton pushThemedC = splitSecond.AddPushButton(btnThemedC);
            _themeButtons.Add(themedExportButton, pushThemedExport);
            _themeButtons.Add(themedButtonC, pushThemedC);
            var themedButtonG = new ThemedButtonG();
            PushButtonData btnThemedG = themedButtonG.CreateButton(RevVers, envDllName);
            RibbonItem itemThemedG = panel2.AddItem(btnThemedG);
            _themeButtons.Add(themedButtonG, itemThemedG);
            SplitButtonData splitDataThird = new SplitButtonData(StringDecoder.jb(1483206752), StringDecoder.jb(1483206667));
            SplitButton splitThird = (SplitButton)panel2.AddItem(splitDataThird);
            _splitButtonCollection[splitDataThird.Name] = splitThird;
            splitThird.IsSynchronizedWithCurrentItem = false;
            var themedButtonB = new ThemedButtonB();
            PushButtonData btnThemedB = themedButtonB.CreateButton(RevVers, envDllName);
            var themedRibbonButton3 = new ThemedRibbonButton3();
            PushButtonData btnThemedRibbon3 = themedRibbonButton3.CreateButton(RevVers, envDllName);
            var themeIconButtonTwo = new ThemeIconButtonTwo();
            PushButtonData btnThemeIconTwo = themeIconButtonTwo.CreateButton(RevVers, envDllName);
            PushButton pushThemedB = splitThird.AddPushButton(btnThemedB);
            PushButton pushThemedRibbon3 = splitThird.AddPushButton(btnThemedRibbon3);
            PushButton pushThemeIconTwo = splitThird.AddPushButton(btnThemeIconTwo);
            _themeButtons.Add(themedButtonB, pushThemedB);
            _themeButtons.Add(themedRibbonButton3, pushThemedRibbon3);
            _themeButtons.Add(themeIconButtonTwo, pushThemeIconTwo);
            panel2.AddSeparator();
            var themedLabelButton = new ThemedLabelButton();
            PushButtonData btnThemedLabel = themedLabelButton.CreateButton(RevVers, envDllName);
            RibbonItem itemThemedLabel = panel2.AddItem(btnThemedLabel);
            _themeButtons.Add(themedLabelButton, itemThemedLabel);

            RibbonPanel panel3 = uiConApp.CreateRibbonPanel(AppName, StringDecoder.jb(1483206716));
            panel3.Title = TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483206703));
            var themedRibbonButtonC = new ThemedRibbonButtonC();
            PushButtonData btnThemedRibbonC = themedRibbonButtonC.CreateButton(string.Empty, envDllName);
            RibbonItem itemThemedRibbonC = panel3.AddItem(btnThemedRibbonC);
            _themeButtons.Add(themedRibbonButtonC, itemThemedRibbonC);

            RibbonPanel panel4 = uiConApp.CreateRibbonPanel(AppName, StringDecoder.jb(1483207114));
            panel4.Title = TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483207153));
            SplitButtonData splitDataFourth = new SplitButtonData(StringDecoder.jb(1483207057), StringDecoder.jb(1483207098));
            SplitButton splitFourth = (SplitButton)panel4.AddItem(splitDataFourth);
            _splitButtonCollection[splitDataFourth.Name] = splitFourth;
            PushButtonData btnSecondary = new SecondaryButton().CreateButton(string.Empty, envDllName);
            PushButtonData btnBasicRevit = new BasicRevitButton().CreateButton(RevVers, envDllName);
            splitFourth.AddPushButton(btnSecondary);
            splitFourth.AddPushButton(btnBasicRevit);
            PushButtonData btnPlainIconTwo = new PlainIconButtonTwo().CreateButton(string.Empty, envDllName);
            panel4.AddItem(btnPlainIconTwo);
            SplitButtonData splitDataFifth = new SplitButtonData(StringDecoder.jb(1483207081), StringDecoder.jb(1483206998));
            SplitButton splitFifth = (SplitButton)panel4.AddItem(splitDataFifth);
            _splitButtonCollection[splitDataFifth.Name] = splitFifth;
            PushButtonData btnPlainB = new PlainButtonB().CreateButton(RevVers, envDllName);
            PushButtonData btnSecondaryRibbon = new SecondaryRibbonButton().CreateButton(RevVers, envDllName);
            splitFifth.AddPushButton(btnPlainB);
            splitFifth.AddPushButton(btnSecondaryRibbon);
            // This factory receives the capped version through its constructor and an empty string
            // in CreateButton.
            PushButtonData btnVersionRibbon = new VersionRibbonButton(RevVers).CreateButton(string.Empty, envDllName);
            panel4.AddItem(btnVersionRibbon);

            RibbonPanel panel5 = uiConApp.CreateRibbonPanel(AppName, StringDecoder.jb(1483206980));
            panel5.Title = TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483207039));
            // Gated on the numeric running version, while these two buttons are built with the
            // full version number instead of the capped RevVers.
            if (Convert.ToInt32(RevitVers) >= 2021)
            {
                SplitButtonData splitDataVersioned = new SplitButtonData(StringDecoder.jb(1483207011), StringDecoder.jb(1483206923));
                SplitButton splitVersioned = (SplitButton)panel5.AddItem(splitDataVersioned);
                _splitButtonCollection[splitDataVersioned.Name] = splitVersioned;
                var themedRibbonButtonSecondary = new ThemedRibbonButtonSecondary();
                PushButtonData btnThemedRibbonSecondary = themedRibbonButtonSecondary.CreateButton(uiConApp.ControlledApplication.VersionNumber, envDllName);
                var themedCreateButton = new ThemedCreateButton();
                PushButtonData btnThemedCreate = themedCreateButton.CreateButton(uiConApp.ControlledApplication.VersionNumber, envDllName);
                PushButton pushThemedRibbonSecondary = splitVersioned.AddPushButton(btnThemedRibbonSecondary);
                _themeButtons.Add(themedRibbonButtonSecondary, pushThemedRibbonSecondary);
                PushButton pushThemedCreate = splitVersioned.AddPushButton(btnThemedCreate);
                _themeButtons.Add(themedCreateButton, pushThemedCreate);
            }

            SplitButtonData splitDataSixth = new SplitButtonData(StringDecoder.jb(1483206969), StringDecoder.jb(1483206950));
            SplitButton splitSixth = (SplitButton)panel5.AddItem(splitDataSixth);
            _splitButtonCollection[splitDataSixth.Name] = splitSixth;
            var themeAwareButton = new ThemeAwareButton();
            PushButtonData btnThemeAware = themeAwareButton.CreateButton(RevVers, envDllName);
            var themedRevitButton = new ThemedRevitButton();
            PushButtonData btnThemedRevit = themedRevitButton.CreateButton(RevVers, envDllName);
            PushButton pushThemeAware = splitSixth.AddPushButton(btnThemeAware);
            PushButton pushThemedRevit = splitSixth.AddPushButton(btnThemedRevit);
            _themeButtons.Add(themeAwareButton, pushThemeAware);
            _themeButtons.Add(themedRevitButton, pushThemedRevit);
            // Added from 2020 on but not registered in _themeButtons, so its icon is not refreshed
            // on theme change.
            if (Convert.ToInt32(RevitVers) >= 2020)
            {
                var themedRibbonButtonA = new ThemedRibbonButtonA();
                PushButtonData btnThemedRibbonA = themedRibbonButtonA.CreateButton(RevVers, envDllName);
                splitSixth.AddPushButton(btnThemedRibbonA);
            }

            // From 2024 on the same two button types are added here and, hidden, to panelNew
            // further below.
            if (Convert.ToInt32(RevitVers) >= 2024)
            {
                PushButtonData btnPlainIconThree = new PlainIconButtonThree().CreateButton(string.Empty, envDllName);
                PushButtonData btnVersioned = new VersionedButton().CreateButton(RevVers, envDllName);
                panel5.AddStackedItems(btnPlainIconThree, btnVersioned);
            }

            panel5.AddSeparator();
            PushButtonData btnAddinRibbon = new AddinRibbonButton().CreateButton(RevVers, envDllName);
            panel5.AddItem(btnAddinRibbon);
            SplitButtonData splitDataSeventh = new SplitButtonData(StringDecoder.jb(1483206345), StringDecoder.jb(1483206381));
            SplitButton splitSeventh = (SplitButton)panel5.AddItem(splitDataSeventh);
            _splitButtonCollection[splitDataSeventh.Name] = splitSeventh;
            PushButtonData btnResource = new ResourceButton().CreateButton(RevVers, envDllName);
            PushButtonData btnDefaultRibbon = new DefaultRibbonButton().CreateButton(RevVers, envDllName);
            PushButtonData btnAltCommand = new AltCommandButton().CreateButton(RevVers, envDllName);
            splitSeventh.AddPushButton(btnResource);
            splitSeventh.AddPushButton(btnDefaultRibbon);
            splitSeventh.AddPushButton(btnAltCommand);
            var themedContextButton = new ThemedContextButton();
            PushButtonData btnThemedContext = themedContextButton.CreateButton(RevVers, envDllName);
            var themedButtonF = new ThemedButtonF();
            PushButtonData btnThemedF = themedButtonF.CreateButton(string.Empty, envDllName);
            PushButtonData btnPlainCommand = new PlainCommandButton().CreateButton(string.Empty, envDllName);
            // The argument order is F, context, plain command, so index 0 maps themedButtonF and
            // index 1 themedContextButton; the plain command item is not registered.
            IList<RibbonItem> stdItems4 = panel5.AddStackedItems(btnThemedF, btnThemedContext, btnPlainCommand);
            _themeButtons.Add(themedButtonF, stdItems4[0]);
            _themeButtons.Add(themedContextButton, stdItems4[1]);

            RibbonPanel panel6 = uiConApp.CreateRibbonPanel(AppName, StringDecoder.jb(1483206290));
            panel6.Title = TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483206273));
            SplitButtonData splitDataEighth = new SplitButtonData(StringDecoder.jb(1483206313), StringDecoder.jb(1483206228));
            SplitButton splitEighth = (SplitButton)panel6.AddItem(splitDataEighth);
            _splitButtonCollection[splitDataEighth.Name] = splitEighth;
            PushButtonData btnPlainImage = new PlainImageButton().CreateButton(RevVers, envDllName);
            PushButtonData btnArchive = new ArchiveButton().CreateButton(RevVers, envDllName);
            splitEighth.AddPushButton(btnPlainImage);
            splitEighth.AddPushButton(btnArchive);
            var themeIconButtonThree = new ThemeIconButtonThree();
            PushButtonData btnThemeIconThree = themeIconButtonThree.CreateButton(RevVers, envDllName);
            PushButton pushThemeIconThree = splitEighth.AddPushButton(btnThemeIconThree);
            _themeButtons.Add(themeIconButtonThree, pushThemeIconThree);
            // Items added to the panel after AddSlideOut go to the panel's slide-out area, so the
            // two buttons that follow are out of the panel's main row.
            panel6.AddSlideOut();
            PushButtonData btnSecondaryRibbon2 = new SecondaryRibbonButton2().CreateButton(RevVers, envDllName);
            panel6.AddItem(btnSecondaryRibbon2);
            PushButtonData btnThemeAwareAlt = new ThemeAwareAltButton().CreateButton(RevVers, envDllName);
            panel6.AddItem(btnThemeAwareAlt);

            RibbonPanel panel7 = uiConApp.CreateRibbonPanel(AppName, StringDecoder.jb(1483206213));
            panel7.Title = TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483206248));
            var themedIconButton2 = new ThemedIconButton2();
            PushButtonData btnThemedIcon2 = themedIconButton2.CreateButton(string.Empty, envDllName);
            PushButtonData btnListCommand = new ListCommandButton().CreateButton(string.Empty, envDllName);
            PushButtonData btnAbout = new AboutRibbonButton().CreateButton(string.Empty, envDllName);
            SplitButtonData splitDataNinth = new SplitButtonData(StringDecoder.jb(1483206164), StringDecoder.jb(1483206196));
            SplitButton splitNinth = (SplitButton)panel7.AddItem(splitDataNinth);
            _splitButtonCollection[splitDataNinth.Name] = splitNinth;
            splitNinth.IsSynchronizedWithCurrentItem = false;
            // themedIconButton2 is paired with the push button built from btnListCommand, so theme
            // refreshes write its icons onto that button; the button built from btnThemedIcon2 is
            // added afterwards without a registration.
            PushButton pushListCommand = splitNinth.AddPushButton(btnListCommand);
            _themeButtons.Add(themedIconButton2, pushListCommand);
            splitNinth.AddPushButton(btnAbout);
            splitNinth.AddPushButton(btnThemedIcon2);
            PushButtonData btnHelpIcon = new HelpIconButton().CreateButton(string.Empty, envDllName);
            panel7.AddItem(btnHelpIcon);
            var themeAwareButtonB = new ThemeAwareButtonB();
            PushButtonData btnThemeAwareB = themeAwareButtonB.CreateButton(RevVers, envDllName);
            RibbonItem itemThemeAwareB = panel7.AddItem(btnThemeAwareB);
            _themeButtons.Add(themeAwareButtonB, itemThemeAwareB);
            panel7.AddSeparator();
            SplitButtonData splitDataTenth = new SplitButtonData(StringDecoder.jb(1483206181), StringDecoder.jb(1483206596));
            SplitButton splitTenth = (SplitButton)panel7.AddItem(splitDataTenth);
            _splitButtonCollection[splitDataTenth.Name] = splitTenth;
            splitTenth.IsSynchronizedWithCurrentItem = false;
            var alternateThemedRibbonButton = new AlternateThemedRibbonButton();
            PushButtonData btnAlternateThemedRibbon = alternateThemedRibbonButton.CreateButton(RevVers, envDllName);
            var alternateThemedRevitButton = new AlternateThemedRevitButton();
            PushButtonData btnAlternateThemedRevit = alternateThemedRevitButton.CreateButton(RevVers, envDllName);
            PushButton pushAlternateThemedRibbon = splitTenth.AddPushButton(btnAlternateThemedRibbon);
            _themeButtons.Add(alternateThemedRibbonButton, pushAlternateThemedRibbon);
            PushButton pushAlternateThemedRevit = splitTenth.AddPushButton(btnAlternateThemedRevit);
            _themeButtons.Add(alternateThemedRevitButton, pushAlternateThemedRevit);
            PushButtonData btnDefaultRibbon2 = new DefaultRibbonButton2().CreateButton(RevVers, envDllName);
            var themedRibbonButton2 = new ThemedRibbonButton2();
            PushButtonData btnThemedRibbon2 = themedRibbonButton2.CreateButton(RevVers, envDllName);
            panel7.AddItem(btnDefaultRibbon2);
            RibbonItem itemThemedRibbon2 = panel7.AddItem(btnThemedRibbon2);
            _themeButtons.Add(themedRibbonButton2, itemThemedRibbon2);
            var themedButtonSecondary = new ThemedButtonSecondary();
            PushButtonData btnThemedSecondary = themedButtonSecondary.CreateButton(string.Empty, envDllName);
            RibbonItem itemThemedSecondary = panel7.AddItem(btnThemedSecondary);
            _themeButtons.Add(themedButtonSecondary, itemThemedSecondary);
            // The same StringDecoder.jb value serves as both name and text of this split button,
            // and with synchronization on it shows whichever of its buttons was used last.
            SplitButtonData splitDataEleventh = new SplitButtonData(StringDecoder.jb(1483206642), StringDecoder.jb(1483206642));
            SplitButton splitEleventh = (SplitButton)panel7.AddItem(splitDataEleventh);
            _splitButtonCollection[splitDataEleventh.Name] = splitEleventh;
            splitEleventh.IsSynchronizedWithCurrentItem = true;
            var themedButtonE = new ThemedButtonE();
            PushButtonData btnThemedE = themedButtonE.CreateButton(RevVers, envDllName);
            var themeIconButtonFour = new ThemeIconButtonFour();
            PushButtonData btnThemeIconFour = themeIconButtonFour.CreateButton(RevVers, envDllName);
            PushButton pushThemedE = splitEleventh.AddPushButton(btnThemedE);
            PushButton pushThemeIconFour = splitEleventh.AddPushButton(btnThemeIconFour);
            _themeButtons.Add(themeIconButtonFour, pushThemeIconFour);
            _themeButtons.Add(themedButtonE, pushThemedE);
            // Everything added to panel7 after this call goes to its slide-out area.
            panel7.AddSlideOut();
            var mainCommandButton = new MainCommandButton();
            PushButtonData btnMainCommand = mainCommandButton.CreateButton(RevVers, envDllName);
            var themedButtonD = new ThemedButtonD();
            PushButtonData btnThemedD = themedButtonD.CreateButton(string.Empty, envDllName);
            panel7.AddItem(btnMainCommand);
            PushButtonData btnTertiary = new TertiaryButton().CreateButton(RevVers, envDllName);
            panel7.AddItem(btnTertiary);
            RibbonItem itemThemedD = panel7.AddItem(btnThemedD);
            _themeButtons.Add(themedButtonD, itemThemedD);

            RibbonPanel panel8 = uiConApp.CreateRibbonPanel(AppName, StringDecoder.jb(1483206631));
            panel8.Title = TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483206551));
            var themedButtonTertiary = new ThemedButtonTertiary();
            PushButtonData btnThemedTertiary = themedButtonTertiary.CreateButton(string.Empty, envDllName);
            var themedRibbonButtonB = new ThemedRibbonButtonB();
            PushButtonData btnThemedRibbonB = themedRibbonButtonB.CreateButton(string.Empty, envDllName);
            RibbonItem itemThemedTertiary = panel8.AddItem(btnThemedTertiary);
            _themeButtons.Add(themedButtonTertiary, itemThemedTertiary);
            RibbonItem itemThemedRibbonB = panel8.AddItem(btnThemedRibbonB);
            _themeButtons.Add(themedRibbonButtonB, itemThemedRibbonB);
            PushButtonData btnReference = new ReferenceRibbonButton().CreateButton(RevVers, envDllName);
            panel8.AddItem(btnReference);
            SplitButtonData splitDataTwelfth = new SplitButtonData(StringDecoder.jb(1483206576), StringDecoder.jb(1483206844));
            SplitButton splitTwelfth = (SplitButton)panel8.AddItem(splitDataTwelfth);
            _splitButtonCollection[splitDataTwelfth.Name] = splitTwelfth;
            splitTwelfth.IsSynchronizedWithCurrentItem = false;
            var themedCommandButton = new ThemedCommandButton();
            PushButtonData btnThemedCommand = themedCommandButton.CreateButton(string.Empty, envDllName);
            var themedRibbonButton = new ThemedRibbonButton();
            PushButtonData btnThemedRibbon = themedRibbonButton.CreateButton(string.Empty, envDllName);
            PushButton pushThemedCommand = splitTwelfth.AddPushButton(btnThemedCommand);
            PushButton pushThemedRibbon = splitTwelfth.AddPushButton(btnThemedRibbon);
            _themeButtons.Add(themedRibbonButton, pushThemedRibbon);
            _themeButtons.Add(themedCommandButton, pushThemedCommand);
            var preferencesRibbonButton = new PreferencesRibbonButton();
            PushButtonData btnPreferences = preferencesRibbonButton.CreateButton(string.Empty, envDllName);
            RibbonItem itemPreferences = panel8.AddItem(btnPreferences);
            _themeButtons.Add(preferencesRibbonButton, itemPreferences);
            // The configurator adds its own buttons after the fixed panels; GeneralDescription
            // gets _themeButtons by ref so it can register its themed items too.
            _configurator.NewVersionAndButton(uiConApp, AppName);
            _configurator.GeneralDescription(uiConApp, _pathForHelpFiles, AppName, ref _themeButtons);

            // The whole panel and each of its items are hidden right after creation; the items
            // still exist, and the two themed ones are registered for icon updates.
            RibbonPanel panelNew = uiConApp.CreateRibbonPanel(AppName, StringDecoder.jb(1483206566));
            var themedRibbonButtonAlt = new ThemedRibbonButtonAlt();
            PushButtonData btnThemedRibbonAlt = themedRibbonButtonAlt.CreateButton(RevVers, envDllName);
            RibbonItem btnRoutine = panelNew.AddItem(btnThemedRibbonAlt);
            _themeButtons.Add(themedRibbonButtonAlt, btnRoutine);
            var truncatedNameRibbonButton = new TruncatedNameRibbonButton();
            PushButtonData btnTruncatedName = truncatedNameRibbonButton.CreateButton(RevVers, envDllName);
            RibbonItem btnRouteI2 = panelNew.AddItem(btnTruncatedName);
            _themeButtons.Add(truncatedNameRibbonButton, btnRouteI2);
            btnRoutine.Visible = false;
            btnRouteI2.Visible = false;
            panelNew.Visible = false;
            if (Convert.ToInt32(RevitVers) >= 2024)
            {
                PushButtonData btnPlainIconThree2 = new PlainIconButtonThree().CreateButton(string.Empty, envDllName);
                panelNew.AddItem(btnPlainIconThree2).Visible = false;
                PushButtonData btnVersioned2 = new VersionedButton().CreateButton(RevVers, envDllName);
                panelNew.AddItem(btnVersioned2).Visible = false;
            }

            // Theme buttons from RibbonPanelBuilder are added only when IsBlockedEnvironment
            // reports false.
            if (!RibbonPanelBuilder.IsBlockedEnvironment())
            {
                RibbonPanelBuilder.AddThemeButtons(uiConApp, RevVers, AppName, ref _themeButtons);
            }

            // Binding runs last, after every source may have added entries to _themeButtons.
            RibbonItemBinder.BindAll(uiConApp, AppName, _themeButtons);
        }

        /// <summary>
        /// Загрузка версий
        /// </summary>
        /// <returns></returns>
        public static string LoadVersion()
        {
            // Returns a machine value used in the license key. First it looks under a
            // local-machine registry key named from the last user serial and the transformed
            // title; if that key exists, its value is stored through RegistryStore and returned.
            // Otherwise, or when that branch throws, the value comes from the first
            // Win32_ComputerSystemProduct entry in WMI, and a fixed fallback string is stored and
            // returned if that read throws. Each path that completes also compares the previously
            // stored value through UpdateChecker2 and may set the "ver" flag.
            var str = UIConfig.GetValue("Lastuserserial");
            string k = string.Empty;
            RegistryKey baseKey = MyServices2.CurrentComputer.Registry.LocalMachine;
            try
            {
                // Strings.Replace with start 1 and count -1 replaces every occurrence, and
                // CompareMethod.Binary makes the match case-sensitive.
                var x = Microsoft.VisualBasic.Strings.Replace(MultiLan.ResourceConfigurator.Title, StringDecoder.jb(1483206527), StringDecoder.jb(1483206505), 1, -1, CompareMethod.Binary);
                // Opened read-only; OpenSubKey returns null when the key is missing, which sends
                // control to the WMI fallback below.
                var boolKey = baseKey.OpenSubKey("SOFTWARE\\EnVi-Constructor\\EnViConstructor" + str + "\\" + x + "\\", false);
                if (!Information.IsNothing(boolKey))
                {
                    k = Conversions.ToString(boolKey.GetValue(StringDecoder.jb(1483206403)));
                    RegistryStore.OpenOrCreateKey(StringDecoder.jb(1483169222));
                    // The previously stored value is read before it is overwritten on the next
                    // line, so the update check compares against what the last run stored, not the
                    // value just read.
                    var strLocalMachine = RegistryStore.ReadStringValue(StringDecoder.jb(1483206403), StringDecoder.jb(1483169222), string.Empty);
                    RegistryStore.WriteValue(StringDecoder.jb(1483206403), StringDecoder.jb(1483169222), k);
                    UpdateChecker2 updateChecker = new UpdateChecker2();
                    if (updateChecker.IsUpdateAvailable(strLocalMachine))
                    {
                        RegistryStore.WriteValue("ver", StringDecoder.jb(1483169222), StringDecoder.jb(1483169257));
                    }

                    return k;
                }
            }
            catch (Exception)
            {
            }

            // Reached when the registry key was missing or the first branch threw; the stored
            // value is read before the loop below overwrites it, for the same comparison as above.
            var globalSettingText = RegistryStore.ReadStringValue(StringDecoder.jb(1483206403), StringDecoder.jb(1483169222), string.Empty);
            ManagementObjectSearcher objOsDetails = new ManagementObjectSearcher("SELECT * from Win32_ComputerSystemProduct");
            ManagementObjectCollection osDetailsCollection = objOsDetails.Get();
            try
            {
                // Only the first WMI object is used because of the break; k is still empty at this
                // point, so it ends up equal to that object's property text.
                foreach (ManagementObject managementObject in osDetailsCollection)
                {
                    k += managementObject[StringDecoder.jb(1483206403)].ToString();
                    RegistryStore.OpenOrCreateKey(StringDecoder.jb(1483169222));
                    RegistryStore.WriteValue(StringDecoder.jb(1483206403), StringDecoder.jb(1483169222), k);
                    break;
                }
            }
            catch (Exception)
            {
                // On failure the fixed fallback value is stored and returned at once, so this path
                // skips the update check below.
                RegistryStore.OpenOrCreateKey(StringDecoder.jb(1483169222));
                RegistryStore.WriteValue(StringDecoder.jb(1483206403), StringDecoder.jb(1483169222), "E1F655BF-BB34-F945-8F4B-26E800F30750");
                return "E1F655BF-BB34-F945-8F4B-26E800F30750";
            }

            UpdateChecker2 updateChecker2 = new UpdateChecker2();
            if (updateChecker2.IsUpdateAvailable(globalSettingText))
            {
                RegistryStore.WriteValue("ver", StringDecoder.jb(1483169222), StringDecoder.jb(1483169257));
            }

            return k;
        }

        /// <summary>
        /// Метод, вызываемый при смене темы над кнопкой, для обновления картинки
        /// </summary>
        /// <param name="themeKind"></param>
        private void OnThemeChanged(ThemeCompat.ThemeKind themeKind)
        {
            // Each pair first lets the button object recompute its icons for the current Revit
            // theme, then copies the small and large icons onto the item when it is a PushButton.
            // An exception for one pair is swallowed so the remaining buttons are still updated.
            foreach (var kvp in _themeButtons)
            {
                try
                {
                    kvp.Key.UpdateIcon(Autodesk.Revit.UI.UIThemeManager.CurrentTheme);
                    var ribbonItem = kvp.Value;
                    if (ribbonItem is PushButton pushButton)
                    {
                        pushButton.Image = (ImageSource)kvp.Key.SmallIcon;
                        pushButton.LargeImage = (ImageSource)kvp.Key.LargeIcon;
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Закрытие Revit"а
        /// </summary>
        /// <param name="application"></param>
        /// <returns></returns>
        public Autodesk.Revit.UI.Result OnShutdown(UIControlledApplication application)
        {
            // Theme tracking is stopped before any other shutdown work.
            ThemeCompat.Shutdown(application);
            try
            {
                ProgressBar myProgressBar;
                Button btn;
                // Three paths can end shutdown early. When the updater was launched and Revit is
                // not reported as running, a process is stopped, another is started without a
                // window, the add-ins are unloaded, and the method returns. When a registry flag
                // holds a given value and other Revit processes can be closed, the update form
                // runs. When version information cannot be loaded and an update is needed under
                // the allowed settings, the form runs with the download option. Otherwise the
                // add-ins are unloaded normally.
                if (updtr.clPermitionToNewVersion.isUpdtrExecLaunched && !SharedState.statusReporter.IsRevitRunning())
                {
                    try
                    {
                        updtr.Other.KillProcess(StringDecoder.jb(1483205768));
                        // UseShellExecute false with CreateNoWindow true starts the executable
                        // directly, without a console window.
                        Process proc = new Process()
                        {
                            StartInfo =
                            {
                                FileName = StringDecoder.jb(1483205766),
                                UseShellExecute = false,
                                CreateNoWindow = true
                            }
                        };
                        proc.Start();
                    }
                    catch (Exception ex)
                    {
                        ShowTaskDialog(ex);
                    }

                    // Passing a null progress bar makes UnloadingStackDLLs create its own and
                    // never touch the button.
                    myProgressBar = null;
                    btn = null;
                    UnloadingStackDLLs(application, ref myProgressBar, ref btn);
                    return Autodesk.Revit.UI.Result.Succeeded;
                }

                // The flag is read with one StringDecoder.jb value as fallback and compared with a
                // different one, so this path runs only when the flag has actually been set to
                // that value.
                if (Operators.CompareString(RegistryStore.ReadStringValue(StringDecoder.jb(1483205756), StringDecoder.jb(1483169222), StringDecoder.jb(1483169257)), StringDecoder.jb(1483169249), false) == 0)
                {
                    updtr.RegistryQ.DeleteDownloadFolderName();
                    RegistryStore.WriteValue(StringDecoder.jb(1483205658), StringDecoder.jb(1483169222), StringDecoder.jb(1483169257));
                    if (!SharedState.statusReporter.IsRevitRunning() && SharedState.statusReporter.CloseRevitProcesses())
                    {
                        RegistryStore.WriteValue(StringDecoder.jb(1483205756), StringDecoder.jb(1483169222), StringDecoder.jb(1483169257));
                        // The form receives UnloadingStackDLLs as a delegate together with the
                        // controlled application, so unloading happens under the form's control;
                        // the false flag here and true flag below select the form's mode.
                        var frm = new frmRunUpdate(UnloadingStackDLLs, application, false);
                        if (frm.ShowDialog() == DialogResult.OK)
                        {
                            UpdateRevitIfStandardFiles();
                        }

                        return Autodesk.Revit.UI.Result.Succeeded;
                    }
                }

                // Update is offered only when LoadVersionInfo fails, an update is needed,
                // auto-update is enabled or no update is pending, Revit is not reported as
                // running, and other Revit processes could be closed.
                if (!SharedState.statusReporter.LoadVersionInfo() && SharedState.statusReporter.IsUpdateNeeded())
                {
                    if (SharedState.statusReporter.IsAutoUpdateEnabled() || SharedState.statusReporter.HasNoPendingUpdate())
                    {
                        if (!SharedState.statusReporter.IsRevitRunning() && SharedState.statusReporter.CloseRevitProcesses())
                        {
                            var frm = new frmRunUpdate(UnloadingStackDLLs, application, true);
                            if (frm.ShowDialog() == DialogResult.OK)
                                SharedState.statusReporter.DownloadUpdate();
                            return Autodesk.Revit.UI.Result.Succeeded;
                        }
                    }
                }

                // The normal path: unload everything with a self-made progress bar.
                myProgressBar = null;
                btn = null;
                UnloadingStackDLLs(application, ref myProgressBar, ref btn);
            }
            catch (Exception ex)
            {
                ShowTaskDialog(ex);
            }

            // Reached after the normal unload or a caught exception; the early returns above skip
            // this detaching step.
            _uiCtrlApp.ViewActivated -= OnViewActivated;
            return Autodesk.Revit.UI.Result.Succeeded;
        }

        /// <summary>
        /// Shows the exception's message as the main instruction and its stack trace as the content
        /// of a Revit TaskDialog.
        /// </summary>
        public void ShowTaskDialog(System.Exception ex)
        {
            new Autodesk.Revit.UI.TaskDialog(StringDecoder.jb(1483205647))
            {
                MainInstruction = ex.Message,
                MainContent = ex.StackTrace
            }
                .Show();
        }

        /// <summary>
        /// Метод, выгружающий модули плагина и кнопки ленты Revit
        /// </summary>
        /// <param name="e"></param>
        private void UnloadingStackDLLs(UIControlledApplication e, ref ProgressBar myProgressBar, ref Button btn)
        {
            // Steps a progress bar from 0 to 11 while invoking the shutdown-side entry method on
            // the add-ins. On a run with no caught exceptions the steps add up to the maximum: one
            // direct increment and ten PerformStep calls, with the step after
            // SetProjectBasePoint's OnShutdown skipped if that call throws. Thread.Sleep(2) and
            // DoEvents between steps let a visible bar repaint.
            if (Information.IsNothing(myProgressBar))
            {
                myProgressBar = new ProgressBar();
            }
            else
            {
                // When a bar is supplied, a button must be supplied too, because it is disabled
                // here without a null check and enabled again at the end.
                btn.Enabled = false;
                System.Windows.Forms.Application.DoEvents();
            }

            myProgressBar.Minimum = 0;
            myProgressBar.Maximum = 11;
            myProgressBar.Value = 0;
            myProgressBar.Step = 1;
            System.Windows.Forms.Application.DoEvents();
            // Unregisters the storage manager created at the end of OnStartup before any add-in is
            // called.
            _obsoleteStoragesMngr.UnRegister(e);
            System.Windows.Forms.Application.DoEvents();
            // The same assemblies and type names as at startup, but with a different method-name
            // argument, so each type is instantiated anew and another method is invoked on it.
            LoadAssembly(e, _isUpdtrExeExistInApp, StringDecoder.jb(1483209650), StringDecoder.jb(1483205691), true);
            myProgressBar.Value += 1;
            Thread.Sleep(2);
            System.Windows.Forms.Application.DoEvents();
            LoadAssembly(e, _EnvLoader, StringDecoder.jb(1483209571), StringDecoder.jb(1483205691), true);
            myProgressBar.PerformStep();
            Thread.Sleep(2);
            System.Windows.Forms.Application.DoEvents();
            LoadAssembly(e, _ManInt, StringDecoder.jb(1483209523), StringDecoder.jb(1483205691), true);
            myProgressBar.PerformStep();
            Thread.Sleep(2);
            System.Windows.Forms.Application.DoEvents();
            LoadAssembly(e, _installFormwork, StringDecoder.jb(1483209330), StringDecoder.jb(1483205691), true);
            // Two separate gates with the same condition: on 2020 or later the support, topography
            // and link assemblies are all called.
            if (Convert.ToInt32(RevitVers) >= 2020)
            {
                LoadAssembly(e, _delSup, StringDecoder.jb(1483208472), StringDecoder.jb(1483205691), true);
            }

            if (Convert.ToInt32(RevitVers) >= 2020)
            {
                LoadAssembly(e, _TopoCreate, StringDecoder.jb(1483208568), StringDecoder.jb(1483205691), true);
                LoadAssembly(e, _grLink, StringDecoder.jb(1483207876), StringDecoder.jb(1483205691), true);
            }

            myProgressBar.PerformStep();
            Thread.Sleep(2);
            System.Windows.Forms.Application.DoEvents();
            // Paths for these assemblies are resolved again from the version number instead of
            // being read from fields.
            string basePath = Assembly.GetExecutingAssembly().Location.Replace("EnvLoader.dll", string.Empty);
            var connectorAddin = AssemblyPathResolver3.FindLatestFilePath(basePath, e.ControlledApplication.VersionNumber, StringDecoder.jb(1483210235), StringDecoder.jb(1483210235));
            LoadAssembly(e, connectorAddin, StringDecoder.jb(1483208904), StringDecoder.jb(1483205691), true);
            myProgressBar.PerformStep();
            Thread.Sleep(2);
            System.Windows.Forms.Application.DoEvents();
            System.Windows.Forms.Application.DoEvents();
            license.License.ExportState nl = license.License.GetState();
            // A network license that is active ends its session with an empty callback; other
            // license types are left alone.
            if (!Information.IsNothing(nl) && Operators.CompareString(nl.licenseType, "Network", false) == 0 && nl.isActive)
            {
                license.License.sessionExit(delegate ()
                {
                });
            }

            myProgressBar.PerformStep();
            Thread.Sleep(2);
            System.Windows.Forms.Application.DoEvents();
            myProgressBar.PerformStep();
            Thread.Sleep(2);
            System.Windows.Forms.Application.DoEvents();
            // A failure in any of these four calls is shown in a TaskDialog and the remaining
            // calls in this block are skipped.
            try
            {
                var startupAddin = AssemblyPathResolver3.FindLatestFilePath(basePath, e.ControlledApplication.VersionNumber, StringDecoder.jb(1483198676), StringDecoder.jb(1483198676));
                LoadAssembly(e, startupAddin, StringDecoder.jb(1483209311), StringDecoder.jb(1483205676), true);
                var _freeCoordinates2 = AssemblyPathResolver3.FindLatestFilePath(basePath, e.ControlledApplication.VersionNumber, StringDecoder.jb(1483209854), StringDecoder.jb(1483209854));
                LoadAssembly(e, _freeCoordinates2, StringDecoder.jb(1483208738), StringDecoder.jb(1483205691), true);
                if (Convert.ToInt32(RevitVers) >= 2020)
                {
                    LoadAssembly(e, AppPlant, StringDecoder.jb(1483208628), StringDecoder.jb(1483205691), true);
                }

                LoadAssembly(e, _isUpdtrExeExistInApp, StringDecoder.jb(1483206109), StringDecoder.jb(1483205691), true);
            }
            catch (Exception ex)
            {
                ShowTaskDialog(ex);
            }

            myProgressBar.PerformStep();
            Thread.Sleep(2);
            System.Windows.Forms.Application.DoEvents();
            // Called for every version except the one matching this StringDecoder.jb value.
            if (Operators.CompareString(RevitVers, StringDecoder.jb(1483206141), false) != 0)
            {
                var installActUp = AssemblyPathResolver3.FindLatestFilePath(basePath, e.ControlledApplication.VersionNumber, StringDecoder.jb(1483209870), StringDecoder.jb(1483209870));
                LoadAssembly(e, installActUp, StringDecoder.jb(1483209200), StringDecoder.jb(1483205691), true);
            }

            try
            {
                _setProjectBasePoint.OnShutdown(e);
                myProgressBar.PerformStep();
                Thread.Sleep(2);
                System.Windows.Forms.Application.DoEvents();
            }
            catch (Exception ex)
            {
                ShowTaskDialog(ex);
            }

            try
            {
                // Runs only when the version number equals this exact value; in that case the
                // floor-to-topography events are unsubscribed here as well.
                if (Operators.CompareString(e.ControlledApplication.VersionNumber, StringDecoder.jb(1483168860), false) == 0)
                {
                    _envParametersForToposolid = new EnvParametersForToposolid.App();
                    _envParametersForToposolid.OnShutdown(e);
                    EnvFtt.ClFloorToTopo.Unsubscribe();
                }
            }
            catch (Exception ex)
            {
                ShowTaskDialog(ex);
            }

            // Not wrapped in a try, so an exception here propagates to the caller and the handlers
            // below stay attached.
            _wallCastCreatorApplication.OnShutdown(e);
            // InterceptionOfKeystrokes
            new InterceptionOfKeystrokes.InterceptionApplication().OnShutdown(e);
            myProgressBar.PerformStep();
            Thread.Sleep(2);
            System.Windows.Forms.Application.DoEvents();
            // Removing a newly created delegate works because delegate equality compares the
            // target object and method, so these match the delegates added in OnStartup.
            e.ControlledApplication.DocumentOpened -= new EventHandler<DocumentOpenedEventArgs>(Initial);
            e.ControlledApplication.DocumentChanged -= new EventHandler<DocumentChangedEventArgs>(onChanged);
            e.ControlledApplication.DocumentClosed -= new EventHandler<DocumentClosedEventArgs>(cFileMenu_TaskDocumentClosed);
            e.ControlledApplication.DocumentCreated -= new EventHandler<DocumentCreatedEventArgs>(cFileMenu_TaskDocumentCreated);
            myProgressBar.PerformStep();
            Thread.Sleep(2);
            if (!Information.IsNothing(btn))
            {
                btn.Enabled = true;
            }
        }

        /// <summary>
        /// Событие создания документа
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="a"></param>
        private void cFileMenu_TaskDocumentCreated(object sender, DocumentCreatedEventArgs a)
        {
            // Mirrors the opened-document handler for newly created documents, without the
            // project-only registry and context steps.
            if (a.Document.IsValidObject)
            {
                var uiApp = new UIApplication(a.Document.Application);
                EnvFtt.ClFloorToTopo.cUIDocument = uiApp.ActiveUIDocument;
                InitializeCheck(uiApp);
                AddApplicationNamedMember(uiApp, _pathForHelpFiles);
                if (HelpLinksManager.helpLinks == null || Operators.ConditionalCompareObjectEqual(NewLateBinding.LateGet(HelpLinksManager.helpLinks, null, "Count", new object[0], null, null, null), 0, false))
                {
                    HelpLinksManager.ApplyHelpLinksToTab(_uiCtrlApp, AppName);
                }
            }
            else
            {
                EnvFtt.ClFloorToTopo.cUIDocument = null;
            }
        }

        /// <summary>
        /// Builds the same trial or About buttons as AddAbout, but adds them to the given panel and
        /// derives the About assembly path by replacing replacedName in the executing assembly's
        /// location.
        /// </summary>
        private void AddRibbonBtnForHelp(string replacedName, RibbonPanel panelEnvironment)
        {
            string location = Assembly.GetExecutingAssembly().Location;
            PushButtonData buttonDataExit = new CompactRibbonButton().CreateButton(string.Empty, "EnvLoader.dll");
            license.License.ExportState licenseState = license.License.GetState();
            if (!Information.IsNothing(licenseState) && licenseState.isTrial)
            {
                // Same clamped day count as in AddAbout: whole days until the trial end date,
                // never below 0.
                int days = Conversions.ToInteger(Interaction.IIf((licenseState.endDate - DateAndTime.Now.Date).Days > 0, (licenseState.endDate - DateAndTime.Now.Date).Days, 0));
                PushButtonData buttonDataContact = new PushButtonData("ContactCompany", TranslationHelper.GetTranslator().Translate("m0228") + " ее > " + Conversions.ToString(days) + TranslationHelper.GetTranslator().Translate("m0211"), location, "licenseWindow.licenseWindow");
                PushButtonData buttonData = new PushButtonData(StringDecoder.jb(1483207578), TranslationHelper.GetTranslator().Translate("m0229"), location, "licenseWindow.licenseWindow");
                buttonData.Image = ResourceImages.ResourceImage269();
                panelEnvironment.AddStackedItems(buttonDataExit, buttonDataContact, buttonData);
            }
            else
            {
                string aboutPath = Assembly.GetExecutingAssembly().Location.Replace(replacedName, @"Additional\ManInt.dll");
                PushButtonData buttonData = new PushButtonData("InfoAboutCompany", TranslationHelper.GetTranslator().Translate("m0230"), aboutPath, "InfoAboutCompany.InfoAboutCompany");
                buttonData.Image = ResourceImages.ResourceImage270();
                panelEnvironment.AddStackedItems(buttonDataExit, buttonData);
            }
        }

        private void InitializeCheck(UIApplication uiApp)
        {
            // Any exception from creating the check is swallowed, so opening or creating a
            // document never fails here.
            try
            {
                if (!Information.IsNothing(_check))
                {
                    _check = new CheckMulti.clCheck(uiApp, Assembly.GetExecutingAssembly().Location);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Looks through the subkeys of a local-machine registry key for the first product whose
        /// lowercase display value contains a given text, then starts a process with arguments
        /// built around the tail of that product's command line and returns. A missing root key
        /// makes OpenSubKey return null and the next call throw.
        /// </summary>
        private void UpdateRevitIfStandardFiles()
        {
            RegistryKey productsKey = Registry.LocalMachine.OpenSubKey(StringDecoder.jb(1483206120));
            Process process = new Process();
            if (productsKey.GetSubKeyNames().Count() > 0)
            {
                foreach (string subKeyName in productsKey.GetSubKeyNames())
                {
                    RegistryKey productKey = productsKey.OpenSubKey(subKeyName);
                    string productName = Convert.ToString(RuntimeHelpers.GetObjectValue(productKey.GetValue(StringDecoder.jb(1483206063))));
                    string commandLine = Convert.ToString(RuntimeHelpers.GetObjectValue(productKey.GetValue(StringDecoder.jb(1483205969))));
                    if (productName.ToLower().Contains(StringDecoder.jb(1483205959)))
                    {
                        // The command line must contain the searched text; otherwise IndexOf
                        // yields -1 and Substring throws.
                        string argument = commandLine.Substring(commandLine.IndexOf(StringDecoder.jb(1483205993)));
                        process.StartInfo.FileName = StringDecoder.jb(1483205985);
                        process.StartInfo.Arguments = StringDecoder.jb(1483205907) + argument + StringDecoder.jb(1483205902);
                        process.Start();
                        // Returns after the first matching product, so at most one process is
                        // started.
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Runs once after Revit has finished starting. It finds the panels created in
        /// CreateWorkButtons by prefix, AppName and suffix, attaches tooltip videos, sets titles
        /// and sizes, regroups buttons into row panels with row breaks, and moves the check panel
        /// and, when allowed, an extra panel to their tabs. Many lookups here are followed by casts
        /// and calls without null checks, so the method relies on every looked-up panel and item
        /// existing with the expected type.
        /// </summary>
        private void OnApplicationInitialized(object sender, ApplicationInitializedEventArgs args)
        {
            string envDllName = "EnvLoader.dll";
            string panelPrefix = StringDecoder.jb(1483169527) + AppName;
            string itemPrefix = StringDecoder.jb(1483169457) + AppName;
            string subItemPrefix = StringDecoder.jb(1483205332) + AppName;
            // The three prefixes correspond to the three kinds of ids: panels, items on panels,
            // and buttons inside split buttons.
            AdWin.RibbonPanel mainPanel = FindPanel(panelPrefix + StringDecoder.jb(1483205945));
            if (!Information.IsNothing(mainPanel))
            {
                // Casting null to a split button is allowed, so the null check below handles a
                // missing item; an item of another type would throw InvalidCastException here.
                var splitFirst = (AdWin.RibbonSplitButton)FindRibbonItemOnPanel(mainPanel, itemPrefix + StringDecoder.jb(1483205941));
                if (!Information.IsNothing(splitFirst))
                {
                    var button1 = (AdWin.RibbonButton)FindRibbonItemOnSplitButton(splitFirst, subItemPrefix + StringDecoder.jb(1483205359));
                    // SetVideoForButton dereferences the button, so a missing sub-button makes
                    // this call throw.
                    SetVideoForButton(ref button1, envDllName, StringDecoder.jb(1483205305));
                    var button2 = (AdWin.RibbonButton)FindRibbonItemOnSplitButton(splitFirst, subItemPrefix + StringDecoder.jb(1483205286));
                    SetVideoForButton(ref button2, envDllName, StringDecoder.jb(1483205232));
                }

                var splitSecond = (AdWin.RibbonSplitButton)FindRibbonItemOnPanel(mainPanel, itemPrefix + StringDecoder.jb(1483205145));
                if (!Information.IsNothing(splitSecond))
                {
                    var button3 = (AdWin.RibbonButton)FindRibbonItemOnSplitButton(splitSecond, subItemPrefix + StringDecoder.jb(1483205171));
                    SetVideoForButton(ref button3, envDllName, StringDecoder.jb(1483205625));
                    var button4 = (AdWin.RibbonButton)FindRibbonItemOnSplitButton(splitSecond, subItemPrefix + StringDecoder.jb(1483205604));
                    SetVideoForButton(ref button4, envDllName, StringDecoder.jb(1483205546));
                    AdWin.RibbonRowPanel rowPanel;
                    // The row panel holding the next button is chosen by position, and the
                    // position depends on the version: index 4 for one exact version, 6 from a
                    // second version on, and 5 otherwise, matching the differing panel contents
                    // per version.
                    if (Operators.CompareString(RevitVers, StringDecoder.jb(1483208668), false) == 0)
                    {
                        rowPanel = (AdWin.RibbonRowPanel)mainPanel.Source.Items[4];
                    }
                    else if (Operators.CompareString(RevitVers, StringDecoder.jb(1483168860), false) >= 0)
                    {
                        rowPanel = (AdWin.RibbonRowPanel)mainPanel.Source.Items[6];
                    }
                    else
                    {
                        rowPanel = (AdWin.RibbonRowPanel)mainPanel.Source.Items[5];
                    }

                    var button5 = (AdWin.RibbonButton)rowPanel.Items[0];
                    SetVideoForButton(ref button5, envDllName, StringDecoder.jb(1483205461));
                    var splitThird = (AdWin.RibbonSplitButton)FindRibbonItemOnPanel(mainPanel, itemPrefix + StringDecoder.jb(1483205483));
                    if (!Information.IsNothing(splitThird))
                    {
                        var button6 = (AdWin.RibbonButton)FindRibbonItemOnSplitButton(splitThird, subItemPrefix + StringDecoder.jb(1483205385));
                        SetVideoForButton(ref button6, envDllName, StringDecoder.jb(1483205415));
                    }

                    var splitFourth = (AdWin.RibbonSplitButton)FindRibbonItemOnPanel(mainPanel, itemPrefix + StringDecoder.jb(1483204805));
                    if (!Information.IsNothing(splitFourth))
                    {
                        var button7 = (AdWin.RibbonButton)FindRibbonItemOnSplitButton(splitFourth, subItemPrefix + StringDecoder.jb(1483204760));
                        SetVideoForButton(ref button7, envDllName, StringDecoder.jb(1483204791));
                        var button8 = (AdWin.RibbonButton)FindRibbonItemOnSplitButton(splitFourth, subItemPrefix + StringDecoder.jb(1483204688));
                        SetVideoForButton(ref button8, envDllName, StringDecoder.jb(1483204711));
                        var button9 = (AdWin.RibbonButton)FindRibbonItemOnSplitButton(splitFourth, subItemPrefix + StringDecoder.jb(1483204615));
                        if (!Information.IsNothing(button9))
                        {
                            // The tooltip title is the translated text followed by a fixed suffix.
                            SetVideoForButton(ref button9, envDllName, StringDecoder.jb(1483205067));
                            ((AdWin.RibbonToolTip)button9.ToolTip).Title = TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483205099)) + StringDecoder.jb(1483205001);
                        }
                    }
                }
            }

            // Unlike the block above, this lookup has no null checks, so the panel, split button
            // and button must all exist.
            AdWin.RibbonPanel secondPanel = FindPanel(panelPrefix + StringDecoder.jb(1483204999));
            var secondPanelSplit = (AdWin.RibbonSplitButton)FindRibbonItemOnPanel(secondPanel, itemPrefix + StringDecoder.jb(1483205039));
            var button10 = (AdWin.RibbonButton)FindRibbonItemOnSplitButton(secondPanelSplit, subItemPrefix + StringDecoder.jb(1483204986));
            SetVideoForButton(ref button10, envDllName, StringDecoder.jb(1483205232));

            AdWin.RibbonPanel verticalPanel = FindPanel(panelPrefix + StringDecoder.jb(1483204864));
            if (!Information.IsNothing(verticalPanel))
            {
                // A vertical floating orientation stacks this panel's items top to bottom when the
                // panel is torn off the ribbon.
                verticalPanel.FloatingOrientation = System.Windows.Controls.Orientation.Vertical;
                var button11 = (AdWin.RibbonButton)FindRibbonItemOnPanel(verticalPanel, itemPrefix + StringDecoder.jb(1483204914));
                SetVideoForButton(ref button11, envDllName, StringDecoder.jb(1483204305));
                var button12 = (AdWin.RibbonButton)FindRibbonItemOnPanel(verticalPanel, itemPrefix + StringDecoder.jb(1483204349));
                SetVideoForButton(ref button12, envDllName, StringDecoder.jb(1483204255));
                AdWin.RibbonItem verticalItem = FindRibbonItemOnPanel(verticalPanel, itemPrefix + StringDecoder.jb(1483204285));
                if (!Information.IsNothing(verticalItem))
                {
                    var verticalSplit = (AdWin.RibbonSplitButton)verticalItem;
                    var button13 = (AdWin.RibbonButton)FindRibbonItemOnSplitButton(verticalSplit, subItemPrefix + StringDecoder.jb(1483204180));
                    SetVideoForButton(ref button13, envDllName, StringDecoder.jb(1483204199));
                }
            }

            AdWin.RibbonPanel smallButtonsPanel = FindPanel(panelPrefix + StringDecoder.jb(1483204100));
            if (!Information.IsNothing(smallButtonsPanel))
            {
                var smallPanelSplit = (AdWin.RibbonSplitButton)FindRibbonItemOnPanel(smallButtonsPanel, itemPrefix + StringDecoder.jb(1483204148));
                if (!Information.IsNothing(smallPanelSplit))
                {
                    var button14 = (AdWin.RibbonButton)FindRibbonItemOnSplitButton(smallPanelSplit, subItemPrefix + StringDecoder.jb(1483204553));
                    SetVideoForButton(ref button14, envDllName, StringDecoder.jb(1483204509));
                    var button15 = (AdWin.RibbonButton)FindRibbonItemOnSplitButton(smallPanelSplit, subItemPrefix + StringDecoder.jb(1483204542));
                    SetVideoForButton(ref button15, envDllName, StringDecoder.jb(1483204430));
                }
            }

            AdWin.RibbonPanel rowsPanel = FindPanel(panelPrefix + StringDecoder.jb(1483204459));
            // The panel was found by this same id, so whenever FindPanel returns a panel the
            // condition holds; a missing panel makes reading its Source throw first.
            if (Operators.CompareString(rowsPanel.Source.Id, panelPrefix + StringDecoder.jb(1483204459), false) == 0)
            {
                // Each row panel is located by a button it contains, so the lookups do not depend
                // on the row's index.
                AdWin.RibbonRowPanel firstRow = RibbonRowFinder.FindRowContainingButton(itemPrefix + StringDecoder.jb(1483204369), rowsPanel);
                var rowButton1 = (AdWin.RibbonButton)FindRibbonItemOnPanel(firstRow, itemPrefix + StringDecoder.jb(1483204369));
                var rowButton2 = (AdWin.RibbonButton)FindRibbonItemOnPanel(firstRow, itemPrefix + StringDecoder.jb(1483204395));
                var rowButton3 = (AdWin.RibbonButton)FindRibbonItemOnPanel(firstRow, itemPrefix + StringDecoder.jb(1483203790));
                SetVideoForButton(ref rowButton1, envDllName, StringDecoder.jb(1483203736));
                SetVideoForButton(ref rowButton2, envDllName, StringDecoder.jb(1483203716));
                SetVideoForButton(ref rowButton3, envDllName, StringDecoder.jb(1483203759));
                var rowButton4 = (AdWin.RibbonButton)FindRibbonItemOnPanel(rowsPanel, itemPrefix + StringDecoder.jb(1483203651));
                SetVideoForButton(ref rowButton4, envDllName, StringDecoder.jb(1483203609));
                // This button is taken by position: the fifth item of the row panel at index 4 of
                // the panel.
                var rowButton5 = (AdWin.RibbonButton)((AdWin.RibbonRowPanel)rowsPanel.Source.Items[4]).Items[4];
                SetVideoForButton(ref rowButton5, envDllName, StringDecoder.jb(1483203642));
                var rowsSplit = (AdWin.RibbonSplitButton)FindRibbonItemOnPanel(rowsPanel, itemPrefix + StringDecoder.jb(1483203618));
                var rowButton6 = (AdWin.RibbonButton)FindRibbonItemOnSplitButton(rowsSplit, subItemPrefix + StringDecoder.jb(1483204082));
                SetVideoForButton(ref rowButton6, envDllName, StringDecoder.jb(1483204020));
                var rowButton7 = (AdWin.RibbonButton)FindRibbonItemOnPanel(rowsPanel, itemPrefix + StringDecoder.jb(1483203934));
                SetVideoForButton(ref rowButton7, envDllName, StringDecoder.jb(1483203953));
                AdWin.RibbonRowPanel secondRow = RibbonRowFinder.FindRowContainingButton(itemPrefix + StringDecoder.jb(1483203868), rowsPanel);
                var rowButton8 = (AdWin.RibbonButton)FindRibbonItemOnPanel(secondRow, itemPrefix + StringDecoder.jb(1483203868));
                var rowButton9 = (AdWin.RibbonButton)FindRibbonItemOnPanel(secondRow, itemPrefix + StringDecoder.jb(1483203889));
                var rowButton10 = (AdWin.RibbonButton)FindRibbonItemOnPanel(secondRow, itemPrefix + StringDecoder.jb(1483203284));
                SetVideoForButton(ref rowButton8, envDllName, StringDecoder.jb(1483203316));
                SetVideoForButton(ref rowButton9, envDllName, StringDecoder.jb(1483203217));
                SetVideoForButton(ref rowButton10, envDllName, StringDecoder.jb(1483203261));
                AdWin.RibbonRowPanel thirdRow = RibbonRowFinder.FindRowContainingButton(itemPrefix + StringDecoder.jb(1483203237), rowsPanel);
                var rowButton11 = (AdWin.RibbonButton)FindRibbonItemOnPanel(thirdRow, itemPrefix + StringDecoder.jb(1483203237));
                SetVideoForButton(ref rowButton11, envDllName, StringDecoder.jb(1483203192));
                var rowButton12 = (AdWin.RibbonButton)FindRibbonItemOnPanel(thirdRow, itemPrefix + StringDecoder.jb(1483203173));
                SetVideoForButton(ref rowButton12, envDllName, StringDecoder.jb(1483203078));
            }

            // verticalPanel2 is found by the same id as verticalPanel above.
            AdWin.RibbonPanel verticalPanel2 = FindPanel(panelPrefix + StringDecoder.jb(1483204864));
            var button16 = (AdWin.RibbonButton)FindRibbonItemOnPanel(verticalPanel2, itemPrefix + StringDecoder.jb(1483203104));
            SetVideoForButton(ref button16, envDllName, StringDecoder.jb(1483203520));
            AdWin.RibbonPanel layoutPanel = FindPanel(panelPrefix + StringDecoder.jb(1483203566));
            var layoutSplit1 = (AdWin.RibbonSplitButton)FindRibbonItemOnPanel(layoutPanel, itemPrefix + StringDecoder.jb(1483203474));
            var button17 = (AdWin.RibbonButton)FindRibbonItemOnSplitButton(layoutSplit1, subItemPrefix + StringDecoder.jb(1483203488));
            SetVideoForButton(ref button17, envDllName, StringDecoder.jb(1483203444));
            var layoutSplit2 = (AdWin.RibbonSplitButton)FindRibbonItemOnPanel(layoutPanel, itemPrefix + StringDecoder.jb(1483203358));
            var button18 = (AdWin.RibbonButton)FindRibbonItemOnSplitButton(layoutSplit2, subItemPrefix + StringDecoder.jb(1483203377));
            SetVideoForButton(ref button18, envDllName, StringDecoder.jb(1483202809));
            if (!Information.IsNothing(layoutPanel))
            {
                var littleButton1 = (AdWin.RibbonButton)FindRibbonItemOnPanel(layoutPanel, itemPrefix + StringDecoder.jb(1483202716));
                SetLittleButton(ref littleButton1);
                // Each break is inserted two slots after the previous one, so the earlier insert
                // shifts the later targets. With items a0 to a12, a break at 10 pushes a10 to 11,
                // the break at 12 pushes a11 to 13, and the break at 14 pushes a12 to 15, leaving
                // a10 and a11 each alone between breaks.
                layoutPanel.Source.Items.Insert(10, new AdWin.RibbonRowBreak());
                var littleButton2 = (AdWin.RibbonButton)FindRibbonItemOnPanel(layoutPanel, itemPrefix + StringDecoder.jb(1483202721));
                SetLittleButton(ref littleButton2);
                layoutPanel.Source.Items.Insert(12, new AdWin.RibbonRowBreak());
                var littleButton3 = (AdWin.RibbonButton)FindRibbonItemOnPanel(layoutPanel, itemPrefix + StringDecoder.jb(1483202681));
                SetLittleButton(ref littleButton3);
                layoutPanel.Source.Items.Insert(14, new AdWin.RibbonRowBreak());
            }

            if (!Information.IsNothing(smallButtonsPanel))
            {
                var littleButton4 = (AdWin.RibbonButton)FindRibbonItemOnPanel(smallButtonsPanel, itemPrefix + StringDecoder.jb(1483202581));
                SetLittleButton(ref littleButton4);
                // Same pattern at indexes 2 and 4, so the item originally at index 2 sits between
                // the two new breaks.
                smallButtonsPanel.Source.Items.Insert(2, new AdWin.RibbonRowBreak());
                var littleButton5 = (AdWin.RibbonButton)FindRibbonItemOnPanel(smallButtonsPanel, itemPrefix + StringDecoder.jb(1483202609));
                SetLittleButton(ref littleButton5);
                smallButtonsPanel.Source.Items.Insert(4, new AdWin.RibbonRowBreak());
            }

            // FindRibbonItem searches only the panel's top-level items, so a split button nested
            // inside a row panel is not found and the regrouping is skipped.
            var verticalSplitButton = (AdWin.RibbonSplitButton)FindRibbonItem(panelPrefix + StringDecoder.jb(1483204864), itemPrefix + StringDecoder.jb(1483203025));
            if (!Information.IsNothing(verticalSplitButton))
            {
                AdWin.RibbonPanel regroupedPanel = FindPanel(panelPrefix + StringDecoder.jb(1483204864));
                var regroupButton1 = (AdWin.RibbonButton)FindRibbonItemOnPanel(regroupedPanel, itemPrefix + StringDecoder.jb(1483203104));
                var regroupButton2 = (AdWin.RibbonButton)FindRibbonItemOnPanel(regroupedPanel, itemPrefix + StringDecoder.jb(1483203049));
                // A split button is also a RibbonButton, so it can be resized by SetLittleButton
                // and placed in a row panel like the other buttons.
                AdWin.RibbonButton regroupButton3 = verticalSplitButton;
                var regroupButton4 = (AdWin.RibbonButton)FindRibbonItemOnPanel(regroupedPanel, itemPrefix + StringDecoder.jb(1483204349));
                var regroupButton5 = (AdWin.RibbonButton)FindRibbonItemOnPanel(regroupedPanel, itemPrefix + StringDecoder.jb(1483204285));
                SetLittleButton(ref regroupButton1);
                SetLittleButton(ref regroupButton2);
                SetLittleButton(ref regroupButton3);
                SetLittleButton(ref regroupButton4);
                SetLittleButton(ref regroupButton5);
                var firstColumn = new AdWin.RibbonRowPanel();
                firstColumn.Items.Add(new AdWin.RibbonRowBreak());
                firstColumn.Items.Add(regroupButton1);
                firstColumn.Items.Add(new AdWin.RibbonRowBreak());
                firstColumn.Items.Add(regroupButton2);
                firstColumn.Items.Add(new AdWin.RibbonRowBreak());
                firstColumn.Items.Add(regroupButton3);
                firstColumn.Items.Add(new AdWin.RibbonRowBreak());
                var secondColumn = new AdWin.RibbonRowPanel();
                secondColumn.Items.Add(regroupButton4);
                secondColumn.Items.Add(new AdWin.RibbonRowBreak());
                secondColumn.Items.Add(regroupButton5);
                secondColumn.IsTopJustified = true;
                var separator = new AdWin.RibbonSeparator();
                var separatorColumn = new AdWin.RibbonRowPanel();
                separatorColumn.Items.Add(separator);
                // The panel's last item is moved into the separator column before the loop below
                // empties the panel, so it survives the rebuild.
                separatorColumn.Items.Add(regroupedPanel.Source.Items[regroupedPanel.Source.Items.Count - 1]);
                // Removal runs from the last index down so that each removal leaves the indexes
                // still to be visited unchanged; a panel of seven items is emptied by removing
                // indexes 6 through 0.
                for (int i = regroupedPanel.Source.Items.Count - 1; i >= 0; i--)
                {
                    regroupedPanel.Source.Items.Remove(regroupedPanel.Source.Items[i]);
                }

                // The rebuilt panel holds exactly three columns: the three small buttons, the two
                // top-justified buttons, and the separator followed by the former last item.
                regroupedPanel.Source.Items.Add(firstColumn);
                regroupedPanel.Source.Items.Add(secondColumn);
                regroupedPanel.Source.Items.Add(separatorColumn);
            }

            // Neither button is null-checked; both are made large with horizontal orientation and
            // placed in one row panel at index 1 of the layout panel.
            var horizontalButton1 = (AdWin.RibbonButton)FindRibbonItemOnPanel(layoutPanel, itemPrefix + StringDecoder.jb(1483202946));
            var horizontalButton2 = (AdWin.RibbonButton)FindRibbonItemOnPanel(layoutPanel, itemPrefix + StringDecoder.jb(1483202982));
            horizontalButton1.Orientation = System.Windows.Controls.Orientation.Horizontal;
            horizontalButton1.Size = AdWin.RibbonItemSize.Large;
            horizontalButton2.Orientation = System.Windows.Controls.Orientation.Horizontal;
            horizontalButton2.Size = AdWin.RibbonItemSize.Large;
            var horizontalRow = new AdWin.RibbonRowPanel();
            horizontalRow.Items.Add(horizontalButton1);
            horizontalRow.Items.Add(new AdWin.RibbonRowBreak());
            horizontalRow.Items.Add(horizontalButton2);
            horizontalRow.Items.Add(new AdWin.RibbonRowBreak());
            // Both buttons are removed from their old positions before the row holding them is
            // inserted, so they do not appear twice.
            layoutPanel.Source.Items.Remove(horizontalButton1);
            layoutPanel.Source.Items.Remove(horizontalButton2);
            layoutPanel.Source.Items.Insert(1, horizontalRow);
            // Runs only when the given item is a top-level item of the layout panel.
            if (!Information.IsNothing(FindRibbonItem(panelPrefix + StringDecoder.jb(1483203566), itemPrefix + StringDecoder.jb(1483202939))))
            {
                AdWin.RibbonPanel stackPanel = FindPanel(panelPrefix + StringDecoder.jb(1483203566));
                var stackButton1 = (AdWin.RibbonButton)FindRibbonItemOnPanel(stackPanel, itemPrefix + StringDecoder.jb(1483202871));
                var stackButton2 = (AdWin.RibbonButton)FindRibbonItemOnPanel(stackPanel, itemPrefix + StringDecoder.jb(1483203358));
                var stackButton3 = (AdWin.RibbonButton)FindRibbonItemOnPanel(stackPanel, itemPrefix + StringDecoder.jb(1483202939));
                var stackButton4 = (AdWin.RibbonButton)FindRibbonItemOnPanel(stackPanel, itemPrefix + StringDecoder.jb(1483185858));
                var stackButton5 = (AdWin.RibbonButton)FindRibbonItemOnPanel(stackPanel, itemPrefix + StringDecoder.jb(1483185894));
                SetLittleButton(ref stackButton1);
                SetLittleButton(ref stackButton2);
                SetLittleButton(ref stackButton3);
                SetLittleButton(ref stackButton4);
                SetLittleButton(ref stackButton5);
                var firstStack = new AdWin.RibbonRowPanel();
                // The first column starts with ten row breaks before its two buttons; the second
                // column holds three buttons separated by breaks.
                for (int i = 0; i < 10; i++)
                {
                    firstStack.Items.Add(new AdWin.RibbonRowBreak());
                }

                firstStack.Items.Add(stackButton1);
                firstStack.Items.Add(new AdWin.RibbonRowBreak());
                firstStack.Items.Add(stackButton2);
                var secondStack = new AdWin.RibbonRowPanel();
                secondStack.Items.Add(stackButton3);
                secondStack.Items.Add(new AdWin.RibbonRowBreak());
                secondStack.Items.Add(stackButton4);
                secondStack.Items.Add(new AdWin.RibbonRowBreak());
                secondStack.Items.Add(stackButton5);
                stackPanel.Source.Items.Remove(stackButton1);
                stackPanel.Source.Items.Remove(stackButton2);
                stackPanel.Source.Items.Remove(stackButton3);
                stackPanel.Source.Items.Remove(stackButton4);
                stackPanel.Source.Items.Remove(stackButton5);
                // The two columns go in at indexes 3 and 4 after the five buttons have been taken
                // out of the panel.
                stackPanel.Source.Items.Insert(3, firstStack);
                stackPanel.Source.Items.Insert(4, secondStack);
            }

            if (!Information.IsNothing(FindRibbonItem(panelPrefix + StringDecoder.jb(1483185795), itemPrefix + StringDecoder.jb(1483185844))))
            {
                AdWin.RibbonPanel rebuiltPanel = FindPanel(panelPrefix + StringDecoder.jb(1483185795));
                var largeButton1 = (AdWin.RibbonButton)FindRibbonItemOnPanel(rebuiltPanel, itemPrefix + StringDecoder.jb(1483185745));
                var largeButton2 = (AdWin.RibbonButton)FindRibbonItemOnPanel(rebuiltPanel, itemPrefix + StringDecoder.jb(1483185791));
                largeButton1.Orientation = System.Windows.Controls.Orientation.Horizontal;
                largeButton1.Size = AdWin.RibbonItemSize.Large;
                largeButton2.Orientation = System.Windows.Controls.Orientation.Horizontal;
                largeButton2.Size = AdWin.RibbonItemSize.Large;
                var largeRow = new AdWin.RibbonRowPanel();
                largeRow.Items.Add(largeButton1);
                largeRow.Items.Add(new AdWin.RibbonRowBreak());
                largeRow.Items.Add(largeButton2);
                largeRow.Items.Add(new AdWin.RibbonRowBreak());
                var smallButton1 = (AdWin.RibbonButton)FindRibbonItemOnPanel(rebuiltPanel, itemPrefix + StringDecoder.jb(1483185844));
                var smallButton2 = (AdWin.RibbonButton)FindRibbonItemOnPanel(rebuiltPanel, itemPrefix + StringDecoder.jb(1483185681));
                var smallButton3 = (AdWin.RibbonButton)FindRibbonItemOnPanel(rebuiltPanel, itemPrefix + StringDecoder.jb(1483185714));
                SetLittleButton(ref smallButton1);
                SetLittleButton(ref smallButton2);
                SetLittleButton(ref smallButton3);
                var smallRow = new AdWin.RibbonRowPanel();
                smallRow.Items.Add(new AdWin.RibbonRowBreak());
                smallRow.Items.Add(smallButton1);
                smallRow.Items.Add(new AdWin.RibbonRowBreak());
                smallRow.Items.Add(smallButton2);
                smallRow.Items.Add(new AdWin.RibbonRowBreak());
                smallRow.Items.Add(smallButton3);
                // Clear removes every item, including any not collected above, so the panel ends
                // up with only the large-button row and the small-button row.
                rebuiltPanel.Source.Items.Clear();
                rebuiltPanel.Source.Items.Add(largeRow);
                rebuiltPanel.Source.Items.Add(smallRow);
            }

            // The three-argument SetTitle hides the item's label and sets its tooltip title; the
            // four-argument one does the same for a button inside a split button.
            SetTitle(panelPrefix + StringDecoder.jb(1483204459), itemPrefix + StringDecoder.jb(1483204369), TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483199594)));
            SetTitle(panelPrefix + StringDecoder.jb(1483204459), itemPrefix + StringDecoder.jb(1483204395), TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483186130)));
            SetTitle(panelPrefix + StringDecoder.jb(1483204459), itemPrefix + StringDecoder.jb(1483203790), TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483200029)));
            SetTitle(panelPrefix + StringDecoder.jb(1483203566), itemPrefix + StringDecoder.jb(1483186171), StringDecoder.jb(1483186068), TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483186106)));
            SetTitle(panelPrefix + StringDecoder.jb(1483203566), itemPrefix + StringDecoder.jb(1483186171), StringDecoder.jb(1483186087), TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483185998)));
            SetTitle(panelPrefix + StringDecoder.jb(1483204864), itemPrefix + StringDecoder.jb(1483204285), StringDecoder.jb(1483186028), TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483185950)));
            SetTitle(panelPrefix + StringDecoder.jb(1483204864), itemPrefix + StringDecoder.jb(1483204285), StringDecoder.jb(1483185976), TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483185962)));
            SetTitle(panelPrefix + StringDecoder.jb(1483204864), itemPrefix + StringDecoder.jb(1483204285), StringDecoder.jb(1483185354), TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483185401)));
            SetTitle(panelPrefix + StringDecoder.jb(1483203566), subItemPrefix + StringDecoder.jb(1483202939), StringDecoder.jb(1483185305), TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483185294)));
            SetTitle(panelPrefix + StringDecoder.jb(1483203566), subItemPrefix + StringDecoder.jb(1483202939), StringDecoder.jb(1483185321), TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483185247)));
            SetTitle(panelPrefix + StringDecoder.jb(1483203566), itemPrefix + StringDecoder.jb(1483185858), TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483185264)));
            SetTitle(panelPrefix + StringDecoder.jb(1483203566), itemPrefix + StringDecoder.jb(1483185894), TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483185180)));
            SetTitle(panelPrefix + StringDecoder.jb(1483203566), itemPrefix + StringDecoder.jb(1483202824), TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483185154)));
            SetTitle(panelPrefix + StringDecoder.jb(1483203566), itemPrefix + StringDecoder.jb(1483202871), TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483185195)));
            SetTitle(panelPrefix + StringDecoder.jb(1483204864), subItemPrefix + StringDecoder.jb(1483185615), TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483185566)));
            SetTitle(panelPrefix + StringDecoder.jb(1483204864), subItemPrefix + StringDecoder.jb(1483185543), TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483195679)));
            SetTitle(panelPrefix + StringDecoder.jb(1483204864), itemPrefix + StringDecoder.jb(1483203104), TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483185485)));
            SetTitle(panelPrefix + StringDecoder.jb(1483204864), itemPrefix + StringDecoder.jb(1483203049), TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483185512)));
            SetTitle(panelPrefix + StringDecoder.jb(1483204459), itemPrefix + StringDecoder.jb(1483203284), TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483185420)));
            SetTitle(panelPrefix + StringDecoder.jb(1483204459), itemPrefix + StringDecoder.jb(1483203889), TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483185458)));
            SetTitle(panelPrefix + StringDecoder.jb(1483204459), itemPrefix + StringDecoder.jb(1483203868), TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483184860)));
            SetTitle(panelPrefix + StringDecoder.jb(1483204459), itemPrefix + StringDecoder.jb(1483203237), TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483195539)));
            SetTitle(panelPrefix + StringDecoder.jb(1483204459), itemPrefix + StringDecoder.jb(1483203173), TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483184888)));
            SetTitle(panelPrefix + StringDecoder.jb(1483204459), itemPrefix + StringDecoder.jb(1483184864), TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483194910)));
            SetTitle(panelPrefix + StringDecoder.jb(1483205945), itemPrefix + StringDecoder.jb(1483184774), TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483184800)));
            SetTitle(panelPrefix + StringDecoder.jb(1483205945), itemPrefix + StringDecoder.jb(1483184727), TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483184763)));
            SetTitle(panelPrefix + StringDecoder.jb(1483205945), itemPrefix + StringDecoder.jb(1483184736), TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483201411)));
            // From 2024 on, the item at index 2 of the main panel is taken as a row panel and its
            // third item as a button; that button gets a tooltip title and video, and it and the
            // row's first item lose their labels.
            if (Convert.ToInt32(RevitVers) >= 2024)
            {
                var thirdRowPanel = (AdWin.RibbonRowPanel)mainPanel.Source.Items[2];
                var rowButton = (AdWin.RibbonButton)thirdRowPanel.Items[2];
                ((AdWin.RibbonToolTip)rowButton.ToolTip).Title = TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483184651));
                SetVideoForButton(ref rowButton, envDllName, StringDecoder.jb(1483184682));
                HideText(rowButton);
                HideText(thirdRowPanel.Items[0]);
            }

            SetTitle(panelPrefix + StringDecoder.jb(1483185795), itemPrefix + StringDecoder.jb(1483185844), TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483185088)));
            SetTitle(panelPrefix + StringDecoder.jb(1483185795), itemPrefix + StringDecoder.jb(1483185714), TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483185129)));
            SetTitle(panelPrefix + StringDecoder.jb(1483185795), subItemPrefix + StringDecoder.jb(1483185681), StringDecoder.jb(1483185044), TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483185031)));
            SetTitle(panelPrefix + StringDecoder.jb(1483185795), subItemPrefix + StringDecoder.jb(1483185681), StringDecoder.jb(1483185056), TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483184978)));
            // Top-justifies every row panel on the main panel that holds exactly three items.
            InsertRibbonRowBreakIntoRibbonRowPanel(mainPanel);
            AdWin.RibbonPanel checkPanel = FindPanel(panelPrefix + StringDecoder.jb(1483169434));
            var checkButton1 = (AdWin.RibbonButton)FindRibbonItemOnPanel(checkPanel, itemPrefix + StringDecoder.jb(1483169360));
            var checkButton2 = (AdWin.RibbonButton)FindRibbonItemOnPanel(checkPanel, itemPrefix + StringDecoder.jb(1483169395));
            SetVideoForButton(ref checkButton1, envDllName, StringDecoder.jb(1483204791));
            SetVideoForButton(ref checkButton2, envDllName, StringDecoder.jb(1483204711));
            if (Convert.ToInt32(RevitVers) >= 2024)
            {
                var checkButton3 = (AdWin.RibbonButton)FindRibbonItemOnPanel(checkPanel, itemPrefix + StringDecoder.jb(1483169294));
                ((AdWin.RibbonToolTip)checkButton3.ToolTip).Title = TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483184651));
                SetVideoForButton(ref checkButton3, envDllName, StringDecoder.jb(1483184682));
            }

            // The check panel is titled with AppName and then moved by the same id that Idling
            // uses to find it.
            checkPanel.Source.Title = AppName;
            RibbonPanelHelper2.MovePanelToTab(AppName, panelPrefix + StringDecoder.jb(1483169434), "EnViCheck");
            // The extra panel is handled only when RibbonPanelBuilder added its buttons, which is
            // decided by the same IsBlockedEnvironment check as in CreateWorkButtons.
            if (!RibbonPanelBuilder.IsBlockedEnvironment())
            {
                string extraPanelId = panelPrefix + StringDecoder.jb(1483185018) + AppName;
                AdWin.RibbonPanel extraPanel = FindPanel(extraPanelId);
                AdWin.RibbonItem extraItem = extraPanel.FindItem(itemPrefix + StringDecoder.jb(1483185018) + AppName + StringDecoder.jb(1483185010));
                var extraButton1 = (AdWin.RibbonButton)FindRibbonItemOnSplitButton((AdWin.RibbonSplitButton)extraItem, subItemPrefix + StringDecoder.jb(1483185018) + AppName + StringDecoder.jb(1483184999));
                SetVideoForButton(ref extraButton1, envDllName, StringDecoder.jb(1483204509));
                var extraButton2 = (AdWin.RibbonButton)FindRibbonItemOnSplitButton((AdWin.RibbonSplitButton)extraItem, subItemPrefix + StringDecoder.jb(1483185018) + AppName + StringDecoder.jb(1483184955));
                SetVideoForButton(ref extraButton2, envDllName, StringDecoder.jb(1483204430));
                var extraButton3 = (AdWin.RibbonButton)FindRibbonItemOnPanel(extraPanel, itemPrefix + StringDecoder.jb(1483185018) + AppName + StringDecoder.jb(1483184347));
                SetVideoForButton(ref extraButton3, envDllName, StringDecoder.jb(1483204711));
                var extraButton4 = (AdWin.RibbonButton)FindRibbonItemOnPanel(extraPanel, itemPrefix + StringDecoder.jb(1483185018) + AppName + StringDecoder.jb(1483184326));
                SetVideoForButton(ref extraButton4, envDllName, StringDecoder.jb(1483204791));
                RibbonPanelHelper2.MovePanelToTab(AppName, extraPanelId, StringDecoder.jb(1483169788));
            }

            // The sender of ApplicationInitialized is the Application object; the view-event
            // registration runs only from 2024 on and only when that cast succeeds.
            var application = sender as Autodesk.Revit.ApplicationServices.Application;
            if (Convert.ToInt32(RevitVers) >= 2024 && application != null)
            {
                EnvFtt.ViewEventRegistrar.Init(new UIApplication(application));
            }
        }

        /// <summary>
        /// Despite the name, no row breaks are inserted: each top-level row panel with exactly
        /// three items becomes top-justified, and rows of any other size are left alone.
        /// </summary>
        public void InsertRibbonRowBreakIntoRibbonRowPanel(AdWin.RibbonPanel Panel)
        {
            int lastIndex = Panel.Source.Items.Count - 1;
            for (int i = 0; i <= lastIndex; i++)
            {
                if (Panel.Source.Items[i].GetType() == typeof(AdWin.RibbonRowPanel))
                {
                    var rowPanel = (AdWin.RibbonRowPanel)Panel.Source.Items[i];
                    if (rowPanel.Items.Count == 3)
                    {
                        rowPanel.IsTopJustified = true;
                    }
                }
            }
        }

        /// <summary>
        /// Sets the tooltip's expanded video to a file path formed by replacing the add-in's file
        /// name in its own location with pathForVideo. The button must not be null and its tooltip
        /// must be a RibbonToolTip, or the cast and property set throw.
        /// </summary>
        public void SetVideoForButton(ref AdWin.RibbonButton rb, string EnvDLLName, string pathForVideo)
        {
            var toolTip = (AdWin.RibbonToolTip)rb.ToolTip;
            // From 2025 on, one more text is removed from the location before the file name is
            // replaced, which changes the folder the video path points into.
            if (Convert.ToInt32(RevitVers) >= 2025)
            {
                toolTip.ExpandedVideo = new Uri(Assembly.GetExecutingAssembly().Location.Replace(StringDecoder.jb(1483184374), string.Empty).Replace(EnvDLLName, pathForVideo));
            }
            else
            {
                toolTip.ExpandedVideo = new Uri(Assembly.GetExecutingAssembly().Location.Replace(EnvDLLName, pathForVideo));
            }

            // The modified tooltip is assigned back to the button.
            rb.ToolTip = toolTip;
        }

        /// <summary>
        /// Standard size with horizontal orientation shows the button as a small row item instead
        /// of a large one.
        /// </summary>
        public void SetLittleButton(ref AdWin.RibbonButton rb)
        {
            rb.Size = AdWin.RibbonItemSize.Standard;
            rb.Orientation = System.Windows.Controls.Orientation.Horizontal;
        }

        /// <summary>
        /// Returns the first panel on the AppName tab whose source id matches exactly, or null when
        /// none does.
        /// </summary>
        public AdWin.RibbonPanel FindPanel(string PanelSourceId)
        {
            var panels = AdWin.ComponentManager.Ribbon.FindTab(AppName).Panels.Where(e => Operators.CompareString(e.Source.Id, PanelSourceId, false) == 0);
            if (panels.Any())
            {
                return panels.First();
            }

            return null;
        }

        /// <summary>
        /// Searches only the top-level items of the panel. A missing panel or any other exception
        /// makes it return null, the same as no match.
        /// </summary>
        public AdWin.RibbonItem FindRibbonItem(string PanelSourceId, string ButtonSourceId)
        {
            try
            {
                AdWin.RibbonPanel panel = FindPanel(PanelSourceId);
                foreach (AdWin.RibbonItem item in panel.Source.Items)
                {
                    if (Operators.CompareString(item.Id, ButtonSourceId, false) == 0)
                    {
                        return item;
                    }
                }
            }
            catch (Exception)
            {
            }

            return null;
        }

        /// <summary>
        /// Same top-level search on a panel already in hand; a null panel throws inside the try and
        /// yields null.
        /// </summary>
        public AdWin.RibbonItem FindRibbonItemOnPanel(AdWin.RibbonPanel Panel, string ButtonSourceId)
        {
            try
            {
                foreach (AdWin.RibbonItem item in Panel.Source.Items)
                {
                    if (Operators.CompareString(item.Id, ButtonSourceId, false) == 0)
                    {
                        return item;
                    }
                }
            }
            catch (Exception)
            {
            }

            return null;
        }

        /// <summary>
        /// Overload for a row panel, searching its items directly; null on a miss or exception.
        /// </summary>
        public AdWin.RibbonItem FindRibbonItemOnPanel(AdWin.RibbonRowPanel Panel, string ButtonSourceId)
        {
            try
            {
                foreach (AdWin.RibbonItem item in Panel.Items)
                {
                    if (Operators.CompareString(item.Id, ButtonSourceId, false) == 0)
                    {
                        return item;
                    }
                }
            }
            catch (Exception)
            {
            }

            return null;
        }

        /// <summary>
        /// Searches the buttons inside a split button; a null split button yields null instead of
        /// throwing.
        /// </summary>
        public AdWin.RibbonItem FindRibbonItemOnSplitButton(AdWin.RibbonSplitButton sb, string ButtonSourceId)
        {
            try
            {
                foreach (AdWin.RibbonItem item in sb.Items)
                {
                    if (Operators.CompareString(item.Id, ButtonSourceId, false) == 0)
                    {
                        return item;
                    }
                }
            }
            catch (Exception)
            {
            }

            return null;
        }

        /// <summary>
        /// Always returns null; the return value carries no information.
        /// </summary>
        public object HideText(AdWin.RibbonItem it)
        {
            it.ShowText = false;
            return null;
        }

        /// <summary>
        /// Hides the label of the matching item and sets its tooltip title. It first asks the panel
        /// source's FindItem for the id; when that finds nothing it scans top-level row panels,
        /// first for any item with the id and then for a split button with it. First throws when no
        /// panel on the tab has the given id.
        /// </summary>
        public void SetTitle(string PanelSourceId, string ButtonSourceId, string Title)
        {
            AdWin.RibbonPanel panel = AdWin.ComponentManager.Ribbon.FindTab(AppName).Panels.Where(e => Operators.CompareString(e.Source.Id, PanelSourceId, false) == 0).First();
            // On this path the label is hidden even when the item has no tooltip; on the row-panel
            // path below, a missing tooltip returns before the label is hidden.
            AdWin.RibbonItem item = panel.Source.FindItem(ButtonSourceId, true);
            if (!Information.IsNothing(item))
            {
                HideText(item);
                var toolTip = (AdWin.RibbonToolTip)item.ToolTip;
                if (!Information.IsNothing(toolTip))
                {
                    toolTip.Title = Title;
                }

                return;
            }

            foreach (AdWin.RibbonItem panelItem in panel.Source.Items)
            {
                if (panelItem.GetType() == typeof(AdWin.RibbonRowPanel))
                {
                    var rowPanel = (AdWin.RibbonRowPanel)panelItem;
                    var matches = new List<AdWin.RibbonItem>();
                    foreach (AdWin.RibbonItem rowItem in rowPanel.Items)
                    {
                        if (Operators.CompareString(rowItem.Id, ButtonSourceId, false) == 0)
                        {
                            matches.Add(rowItem);
                        }
                    }

                    // Only the first matching item of the first row panel that contains one is
                    // updated.
                    if (matches.Count > 0)
                    {
                        item = matches[0];
                        var rowToolTip = (AdWin.RibbonToolTip)item.ToolTip;
                        if (Information.IsNothing(rowToolTip))
                        {
                            return;
                        }

                        rowToolTip.Title = Title;
                        HideText(item);
                        return;
                    }

                    var splitButtons = rowPanel.Items.ToList().Where(e => e.GetType() == typeof(AdWin.RibbonSplitButton)).Cast<AdWin.RibbonSplitButton>().ToList();
                    var matchingSplitButtons = splitButtons.Where(e => Operators.CompareString(e.Id, ButtonSourceId, false) == 0);
                    if (matchingSplitButtons.Any())
                    {
                        item = matchingSplitButtons.First();
                        var splitToolTip = (AdWin.RibbonToolTip)item.ToolTip;
                        if (Information.IsNothing(splitToolTip))
                        {
                            return;
                        }

                        splitToolTip.Title = Title;
                        HideText(item);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Sets the title and hides the label of one button inside a split button. The button's
        /// expected id is built from a prefix, the split button's id, a separator and ButtonName,
        /// so the split button id given here must match the item id exactly.
        /// </summary>
        public void SetTitle(string PanelSourceId, string SplitButtonSourceId, string ButtonName, string Title)
        {
            AdWin.RibbonPanel panel = AdWin.ComponentManager.Ribbon.FindTab(AppName).Panels.Where(e => Operators.CompareString(e.Source.Id, PanelSourceId, false) == 0).First();
            foreach (AdWin.RibbonItem panelItem in panel.Source.Items)
            {
                if (panelItem.GetType() == typeof(AdWin.RibbonRowPanel))
                {
                    foreach (AdWin.RibbonItem rowItem in ((AdWin.RibbonRowPanel)panelItem).Items)
                    {
                        // Every row item visited loses its label, not just the matching one, so
                        // items scanned before the target split button are changed too.
                        HideText(rowItem);
                        if (Operators.CompareString(rowItem.Id, SplitButtonSourceId, false) == 0)
                        {
                            var splitButton = (AdWin.RibbonSplitButton)rowItem;
                            foreach (AdWin.RibbonItem splitItem in splitButton.Items)
                            {
                                // Returns after the first matching button; nothing is changed when
                                // no button matches.
                                if (Operators.CompareString(splitItem.Id, StringDecoder.jb(1483169527) + SplitButtonSourceId + StringDecoder.jb(1483185018) + ButtonName, false) == 0)
                                {
                                    ((AdWin.RibbonToolTip)splitItem.ToolTip).Title = Title;
                                    HideText(splitItem);
                                    return;
                                }
                            }
                        }
                    }
                }
            }
        }

        private void RibbonPanelColoredEvent(object sender, AdWin.UIElementActivatedEventArgs e)
        {
        }

        /// <summary>
        /// Colouring Environment panel 
        /// </summary>
        /// <param name="panel"></param>
        public void ColorPanel(AdWin.RibbonPanel panel)
        {
            try
            {
                // The vertical gradient runs from transparent at the top (offset 0) to red in the
                // middle (0.5) and back to transparent at the bottom (1), and becomes the panel's
                // custom background. Each call also attaches another UIElementActivated handler.
                // Any exception is ignored, leaving the panel unchanged.
                LinearGradientBrush _gradient = new LinearGradientBrush();
                _gradient.StartPoint = new System.Windows.Point(0, 0);
                _gradient.EndPoint = new System.Windows.Point(0, 1);
                _gradient.GradientStops.Add(new GradientStop(System.Windows.Media.Colors.Transparent, 0));
                _gradient.GradientStops.Add(new GradientStop(System.Windows.Media.Colors.Red, 0.5));
                _gradient.GradientStops.Add(new GradientStop(System.Windows.Media.Colors.Transparent, 1));
                panel.CustomPanelBackground = _gradient;
                AdWin.ComponentManager.UIElementActivated += new EventHandler<AdWin.UIElementActivatedEventArgs>(RibbonPanelColoredEvent);
            }
            catch (Exception)
            {
            }
        }
    }
}
