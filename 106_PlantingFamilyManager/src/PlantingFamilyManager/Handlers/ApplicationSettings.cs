/*
 * Holds the add-in's shared static state. This covers file paths worked out from the assembly's
 * location, the current request and mode flags of the dialog loop, maps of preview element ids,
 * the temp views and the single TransactionManager. Other classes read and write these values
 * directly, so all of them see the same copy. ResetAllSettings must run before the paths are read,
 * because until then they are null. It also returns each mutable setting it touches to its start
 * value and creates new EnvTempViews and TransactionManager instances. RequestHandler calls it
 * both after an error and on exit.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Autodesk.Revit.DB;
using PlantingFamilyManager.Entities;

namespace PlantingFamilyManager.Handlers
{
    public static class ApplicationSettings 
    {
        #region Fields
        
        private static string _currentAssemblyFolder;
        private static string _familyTemplate;
        private static string _filledRegionTemplate;
        private static string _dummyProject;
        private static string _defaultLibraryFolder;
        private static string _rpcLibraryFolder;
        private static string _langFolder;
        private static string _langJsonFile;
        private static bool _fromPlantingAreaMode = false;
        private readonly static string _defaultTempView3DName = "Temp_View3d";
        private readonly static string _defaultTempViewGroups3DName  = "Temp_ViewGroups3d_";
        private readonly static string _defaultTempView2DName  = "Temp_View2d";
        /// <summary>
        /// RequestHandler passes this value back in after each run, so the dialog loop keeps
        /// running in this state until something changes it.
        /// </summary>
        private static RequestId _currentState = RequestId.None;
        private static GlobalType _globalType = GlobalType.Run;
        private static ReloadFormMode _reloadFormMode = ReloadFormMode.None;
        private static MaterialBrowserStart _materialBrowserMode = MaterialBrowserStart.None;
        private static View _viewBeforeSchedule = null;
        /// <summary>
        /// Neither this nor the library base version below is touched by ResetAllSettings, so each
        /// keeps whatever value was last assigned. The base version starts as the text 2023.
        /// </summary>
        private static string _majorRevitVersion = string.Empty;


        private static string _libraryBaseRevitVersion = "2023";
        
        /// <summary>
        /// Maps an element id to a list of element ids. RequestHandler's error path hands this map
        /// to DeletePreviewElements. It is null after a reset until a caller assigns a new map.
        /// </summary>
        private static Dictionary<ElementId, List<ElementId>> _lastPreviewElements;
        private static Dictionary<ElementId, List<ElementId>> _lastPreviewSymbolIds;
        private static Views.PlantingFamilyManagerView.ViewModels.MainViewModel _mainViewModel = null;
        private static EnvTempViews _tempViews;
        /// <summary>
        /// Replaced by a new instance on every reset, so a group still held by the old instance can
        /// no longer be reached through this property. RequestHandler calls Rollback before its
        /// reset on exit.
        /// </summary>
        private static TransactionManager _transactionManager = null;
        private static bool _userEsc = false;
        
        private static ElementId _editTypeTempElementId;
        
        #endregion

        #region Constants

        public const string RFA_EXTENSION = ".rfa";
        public const string ZIP_EXTENSION = ".zip";
        /// <summary>The geometry images are written as JPEG.</summary>
        public const string IMAGE_EXTENSION = ".jpg";
        /// <summary>The search pattern of the library's 3D family files.</summary>
        public const string ENVIRONMENT_FAMILY_EXTENSION = "*.rfa";
        /// <summary>The search pattern of the library's 2D (plan) family files.</summary>
        public const string FILTERING_FAMILY_EXTENSION = "*.rfae";

        /// <summary>The names of the parameters the manager reads and writes on a planting family.</summary>
        public static class FamilyParameters
        {
            public const string TypeName = "Type Name";
            public const string SizePlanParameterName = "mh_PlanSize";
            public const string SizePlanParameterScaleName = "mh_PlanSizeScale";
            public const string AssociatedImageParameterName = "mh_Image";
        }

        #endregion

        #region Properties

        public static RequestId CurrentState
        {
            get { return _currentState; }
            set { _currentState = value; }
        }

        public static GlobalType GlobalType
        {
            get { return _globalType; }
            set { _globalType = value; }
        }

        public static MaterialBrowserStart MaterialBrowserMode
        {
            get { return _materialBrowserMode; }
            set { _materialBrowserMode = value; }
        }
        
        public static ReloadFormMode ReloadFormMode
        {
            get { return _reloadFormMode; }
            set { _reloadFormMode = value; }
        }
        
        public static bool FromPlantingAreaMode
        {
            get { return _fromPlantingAreaMode; }
            set { _fromPlantingAreaMode = value; }
        }
        
        public static View ViewBeforeSchedule
        {
            get { return _viewBeforeSchedule; }
            set { _viewBeforeSchedule = value; }
        }

        /// <summary>
        /// The path properties have no setters; only ResetAllSettings assigns them.
        /// </summary>
        public static string CurrentAssemblyFolder
        {
            get { return _currentAssemblyFolder; }
        }

        public static string FamilyTemplate
        {
            get { return _familyTemplate; }
        }

        public static string FilledRegionTemplate
        {
            get { return _filledRegionTemplate; }
        }

        public static string DummyProject
        {
            get { return _dummyProject; }
        }

        public static string GeometryDefaultLibrary
        {
            get { return _defaultLibraryFolder; }
        }
        
        public static string RPCLibrary
        {
            get { return _rpcLibraryFolder; }
        }

        public static string LangFolder
        {
            get { return _langFolder; }
        }

        public static string LangJsonFile
        {
            get { return _langJsonFile; }
        }

        public static Views.PlantingFamilyManagerView.ViewModels.MainViewModel MainViewModel
        {
            get { return _mainViewModel; }
            set { _mainViewModel = value; }
        }

        public static string TempView3DName
        {
            get { return _defaultTempView3DName; }
        }

        public static string TempViewGroups3DName
        {
            get { return _defaultTempViewGroups3DName; }
        }

        public static string TempView2DName
        {
            get { return _defaultTempView2DName; }
        }

        public static Dictionary<ElementId, List<ElementId>> LastPreviewElements
        {
            get { return _lastPreviewElements; }
            set { _lastPreviewElements = value; }
        }

        public static Dictionary<ElementId, List<ElementId>> LastPreviewSymbolIds
        {
            get { return _lastPreviewSymbolIds; }
            set { _lastPreviewSymbolIds = value; }
        }

        public static EnvTempViews TempViews
        {
            get { return _tempViews; }
            set { _tempViews = value; }
        }

        public static string MajorRevitVersion
        {
            get { return _majorRevitVersion; }
            set { _majorRevitVersion = value; }
        }
        
        public static string LibraryBaseRevitVersion
        {
            get { return _libraryBaseRevitVersion; }
            set { _libraryBaseRevitVersion = value; }
        }

        public static TransactionManager TransactionManager
        {
            get { return _transactionManager; }
            set { _transactionManager = value; }
        }

        public static bool UserEsc
        {
            get { return _userEsc; }
            set { _userEsc = value; }
        }

        public static ElementId EditTypeTempElementId
        {
            get { return _editTypeTempElementId; }
            set { _editTypeTempElementId = value; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Recomputes every path from the running assembly's location and puts the mode state back
        /// to its start values.
        /// </summary>
        public static void ResetAllSettings(Document activeDoc)
        {
            // Regular paths
            string assemblyPath = Assembly.GetExecutingAssembly().Location;
            string assemblyDirectory = Path.GetDirectoryName(assemblyPath);
            
            _currentAssemblyFolder = assemblyDirectory;
            
            // Path.Combine with one argument returns that argument, so the two templates and the
            // dummy project are expected right next to the DLL.
            string regularRootDir = Path.Combine(assemblyDirectory);
            _familyTemplate = Path.Combine(regularRootDir,"Family_Template_Metric.rft");
            _filledRegionTemplate = Path.Combine(regularRootDir,"Filled_Region_Template.rft");
            _dummyProject = Path.Combine(regularRootDir,"Dummy_Project.rvt");
            
            // Go up two dirs with a cycle
            string root = _currentAssemblyFolder;
            int dirCount = 2;
            // Climbs two parent folders. With the assembly in C:\A\B\C the root becomes C:\A, and
            // the library resolves to C:\A\Module_PlantingFamilyManager\PlantingLibrary_RUS. With
            // fewer than two parents, GetParent returns null, root becomes null through ?., and
            // the next Path.Combine throws ArgumentNullException.
            for (int i = 0; i < dirCount; i++)
            {
                root = Directory.GetParent(root)?.FullName;
            }
            _rpcLibraryFolder = Path.Combine(root,"Module_PlantingFamilyManager","PlantingLibrary_RUS");
            _langFolder = Path.Combine(root,"Module_PlantingFamilyManager","Language");
            
            string assemblyFilename = Path.GetFileNameWithoutExtension(assemblyPath);
            // The JSON file is named after the assembly file name up to its first underscore. An
            // assembly X_Y.dll gives X.json in the language folder, and a name with no underscore
            // is used whole.
            _langJsonFile = Path.Combine(_langFolder,assemblyFilename.Split('_')[0] + ".json");

            // The default geometry library sits under the common documents folder shared by all
            // users, not beside the assembly.
            _defaultLibraryFolder = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonDocuments),"PlantingLibrary_RUS");
            
            _fromPlantingAreaMode = false;
            _currentState = RequestId.None;
            _reloadFormMode = ReloadFormMode.None;
            _materialBrowserMode = MaterialBrowserStart.None;
            _globalType = GlobalType.Run;
            _mainViewModel = null;
            _lastPreviewElements = null;
            _lastPreviewSymbolIds = null;
            _editTypeTempElementId = null;
            // New instances replace the previous temp-view set and transaction manager rather than
            // clearing them.
            _tempViews = new EnvTempViews();
            _viewBeforeSchedule = null;
            _transactionManager = new TransactionManager();
            _userEsc = false;
        }
        
        #endregion
    }
}
