/*
 * Process-wide static state for the add-in. It holds file paths derived at start-up, plus the
 * current mode, request state, preview bookkeeping, temp views and transaction manager that the
 * handlers read and write. ResetAllSettings fills in every path and returns the mode state to its
 * starting values, so the path properties stay null until it has run once. RequestHandler calls it
 * again after an error and on exit, which also replaces the temp-view record and the transaction
 * manager with fresh objects.
 */
using Autodesk.Revit.DB;
using PlantingFamilyManager.Entities;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using PlantingFamilyManager.Main;
using PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewModels;
using RevitAPI = Autodesk.Revit.DB;

namespace PlantingFamilyManager.Handlers
{
    public static class ApplicationSettings
    {
        #region Fields

        private readonly static string _tempView3DName = "PlantDB_temp_3D_view";
        private readonly static string _tempViewGroups3DName = "PlantDB_temp_3D_view_Groups";
        private static string _currentAssemblyFolder;
        private static string _familyTemplate;
        private static string _filledRegionTemplate;
        private static string _dummyProject;
        private static string _geometryDefaultLibrary;
        private static string _rpcLibrary;
        private static string _langFolder;
        private static string _langJsonFile;
        private readonly static string _tempView2DName = "PlantDB_temp_2D_view";
        private static RequestId _currentState = RequestId.None;
        private static GlobalType _globalType = GlobalType.Run;
        private static ReloadFormMode _reloadFormMode = ReloadFormMode.None;
        private static MaterialBrowserStart _materialBrowserMode = MaterialBrowserStart.None;
        private static MainViewModel _mainViewModel = null;
        /// <summary>
        /// Keyed by ElementId with lists of ElementIds; each of these dictionaries is null after a
        /// reset until something assigns it.
        /// </summary>
        private static Dictionary<ElementId, List<ElementId>> _lastPreviewElements;
        private static Dictionary<ElementId, List<ElementId>> _lastPreviewSymbolIds;
        private static EnvTempViews _tempViews;
        private static ElementId _editTypeTempElementId;
        /// <summary>
        /// MajorRevitVersion and LibraryBaseRevitVersion are not touched by ResetAllSettings, so
        /// they keep their values across resets.
        /// </summary>
        private static string _majorRevitVersion = string.Empty;
        private static string _libraryBaseRevitVersion = "2021";
        private static bool _fromPlantingAreaMode = false;
        private static TransactionManager _transactionManager = null;
        private static bool _userEsc = false;
        private static RevitAPI.View _viewBeforeSchedule = null;

        #endregion

        #region Properties

        public static RequestId CurrentState { get => _currentState; set => _currentState = value; }
        public static GlobalType GlobalType { get => _globalType; set => _globalType = value; }
        public static MaterialBrowserStart MaterialBrowserMode { get => _materialBrowserMode; set => _materialBrowserMode = value; }
        public static ReloadFormMode ReloadFormMode { get => _reloadFormMode; set => _reloadFormMode = value; }
        public static bool FromPlantingAreaMode { get => _fromPlantingAreaMode; set => _fromPlantingAreaMode = value; }
        public static RevitAPI.View ViewBeforeSchedule { get => _viewBeforeSchedule; set => _viewBeforeSchedule = value; }
        public static string CurrentAssemblyFolder => _currentAssemblyFolder;
        public static string FamilyTemplate => _familyTemplate;
        public static string FilledRegionTemplate => _filledRegionTemplate;
        public static string DummyProject => _dummyProject;
        public static string GeometryDefaultLibrary => _geometryDefaultLibrary;
        public static string RPCLibrary => _rpcLibrary;
        public static string LangFolder => _langFolder;
        public static string LangJsonFile => _langJsonFile;
        public static MainViewModel MainViewModel { get => _mainViewModel; set => _mainViewModel = value; }
        public static string TempView3DName => _tempView3DName;
        public static string TempViewGroups3DName => _tempViewGroups3DName;
        public static string TempView2DName => _tempView2DName;
        public static Dictionary<ElementId, List<ElementId>> LastPreviewElements { get => _lastPreviewElements; set => _lastPreviewElements = value; }
        public static Dictionary<ElementId, List<ElementId>> LastPreviewSymbolIds { get => _lastPreviewSymbolIds; set => _lastPreviewSymbolIds = value; }
        public static EnvTempViews TempViews { get => _tempViews; set => _tempViews = value; }
        public static string MajorRevitVersion { get => _majorRevitVersion; set => _majorRevitVersion = value; }
        public static string LibraryBaseRevitVersion { get => _libraryBaseRevitVersion; set => _libraryBaseRevitVersion = value; }
        public static TransactionManager TransactionManager { get => _transactionManager; set => _transactionManager = value; }
        public static bool UserEsc { get => _userEsc; set => _userEsc = value; }
        public static ElementId EditTypeTempElementId { get => _editTypeTempElementId; set => _editTypeTempElementId = value; }

        #endregion

        #region Methods

        public static void ResetAllSettings(Document activeDoc)
        {
            var assemblyLocation = Assembly.GetExecutingAssembly().Location;
            _currentAssemblyFolder = Path.GetDirectoryName(assemblyLocation);
            var dynamoFolder = _currentAssemblyFolder;
            string pFolderPath = _currentAssemblyFolder;
            // VersionNumber must parse as an integer, or int.Parse throws before the templates and
            // mode state below are set.
            var major = int.Parse(activeDoc.Application.VersionNumber);

            // Above 2025 the templates come from a sibling folder: with the assembly in X\bin and
            // version 2026, the folder is X\plantDB_2026; up to 2025 they sit beside the assembly.
            if (major > 2025)
            {
                pFolderPath = Directory.GetParent(pFolderPath)?.FullName;
                pFolderPath = Path.Combine(pFolderPath, $"plantDB_{major}");
            }

            _familyTemplate = Path.Combine(pFolderPath, "TD_ShadeTree_Planting_Gold_Plastic label Metric.rft");
            _filledRegionTemplate = Path.Combine(pFolderPath, "TD_Filled_region_Metric.rfa");
            _dummyProject = Path.Combine(pFolderPath, "2521_DC_M_LightWoodPlatform.rvt");

            // The languages and RPC library folders sit three levels above the assembly folder:
            // for A\B\C\D the result is A, so the assembly must be at least three folders deep.
            var folderLevel = 3;

            var langPath = dynamoFolder;
            for (int i = 0; i < folderLevel; i++)
            {
                langPath = Directory.GetParent(langPath)?.FullName;
            }

            _rpcLibrary = Path.Combine(langPath, "20_RPC_Library");
            _langFolder = Path.Combine(langPath, "Languages");
            var assemblyName = System.IO.Path.GetFileNameWithoutExtension(assemblyLocation);
            // Uses the assembly name up to its first underscore: an assembly named Foo_Bar reads
            // Foo_Lang.json, and a name without underscores is used whole.
            _langJsonFile = Path.Combine(_langFolder, $"{assemblyName.Split('_')[0]}_Lang.json");
            // The default geometry library lives under the machine-wide common documents folder
            // rather than beside the add-in.
            _geometryDefaultLibrary = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments), "RPC_L");

            // Mode and session state go back to their start values, and a new EnvTempViews and
            // TransactionManager replace the old ones; on exit, RequestHandler rolls back the old
            // manager before calling this.
            _fromPlantingAreaMode = false;
            _currentState = RequestId.None;
            _reloadFormMode = ReloadFormMode.None;
            _materialBrowserMode = MaterialBrowserStart.None;
            _globalType = GlobalType.Run;
            _mainViewModel = null;
            _lastPreviewElements = null;
            _lastPreviewSymbolIds = null;
            _editTypeTempElementId = null;
            _tempViews = new EnvTempViews();
            _viewBeforeSchedule = null;
            _transactionManager = new TransactionManager();
            _userEsc = false;
        }
        #endregion
    }
}
