/*
 * Keeps process-wide static state shared by the add-in's window, handlers and selection filters:
 * the current Revit document and application, the open window and its ViewDataModel, and a set of
 * enum flags that drive the pick workflow. Values persist between uses until one of the three
 * reset methods restores a group of defaults. ResetAllSettings clears the document, UI objects and
 * most pick state, then recomputes the localization file path. ResetPickProcessorSettings restores
 * only the pick-loop flags, and ResetDoNotShowAgain restores the two user-choice flags.
 * MultiLangJsonFile stays null until InitializeMultilangFilePath has run, either directly or
 * through ResetAllSettings.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.IO;
using System.Reflection;
using TreeAreaOutline.Handlers;
using TreeAreaOutline.Handlers.WindowsHandlers;
using TreeAreaOutline.PlantingRegionWPF;
using ApplicationHandlers = TreeAreaOutline.Handlers.ApplicationHandlers;

namespace TreeAreaOutline.Settings
{
    public static class GlobalSettings
    {
        /// <summary>
        /// Written only by InitializeMultilangFilePath; the public property is read-only.
        /// </summary>
        private static string? _multiLangJsonFile;
        private static bool _isOneFilledRegionForAllGroups = false;
        /// <summary>
        /// These two user-choice flags are not touched by ResetAllSettings. Only
        /// ResetDoNotShowAgain clears them, so they outlive a full reset.
        /// </summary>
        private static bool _doNotShowAgain = false;
        /// <summary>
        /// No reset method touches this; only the property setter changes it.
        /// </summary>
        private static KeyInterceptionByAutoHotkey? _keyInterceptionByAutoHotkey = null;
        private static ApplicationHandlers.RequestId _currentState = ApplicationHandlers.RequestId.PickElements;

        private static ApplicationHandlers.GlobalType _globalType = ApplicationHandlers.GlobalType.Run;
        private static ApplicationHandlers.RunMode _runMode = ApplicationHandlers.RunMode.Normal;
        private static PlantingRegion? _mainForm = null;
        private static Document? _doc = null;
        private static UIApplication? _uiapp = null;
        private static ViewDataModel? _viewDataModel = null;

        // Planting Regions
        private static ApplicationHandlers.MainSelectionMode _mainSelectionMode = ApplicationHandlers.MainSelectionMode.Various;
        private static ApplicationHandlers.HighlightAction _highlightAction = ApplicationHandlers.HighlightAction.HighlightNew;
        private static ApplicationHandlers.EscSender _escSender = ApplicationHandlers.EscSender.Cancel;
        private static ApplicationHandlers.SelectionMode _selectionMode = ApplicationHandlers.SelectionMode.Intermediate;
        private static ApplicationHandlers.MainMode _mainMode = ApplicationHandlers.MainMode.Start;
        private static ApplicationHandlers.PostAction _postAction = ApplicationHandlers.PostAction.StartPickObjectSelection;
        /// <summary>
        /// Set back to 0 by both ResetAllSettings and ResetPickProcessorSettings; nothing in this
        /// class increments it.
        /// </summary>
        private static int _pickProcessorCycleNumber = 0;
        /// <summary>
        /// TreeSelectionFilter reads and rewrites this during picking. The starting value,
        /// Assemblies, means a filter not built for filled regions first applies its assembly
        /// rules.
        /// </summary>
        private static ApplicationHandlers.SelectOnTabMode _selectOnTabMode = ApplicationHandlers.SelectOnTabMode.Assemblies;
        /// <summary>
        /// InvalidElementId means no element is held; it is both the initial value and the reset
        /// value.
        /// </summary>
        private static ElementId _tempElementForEditType = ElementId.InvalidElementId;

        public static bool IsOneFilledRegionForAllGroups
        {
            get => _isOneFilledRegionForAllGroups;
            set => _isOneFilledRegionForAllGroups = value;
        }

        public static bool DoNotShowAgain
        {
            get => _doNotShowAgain;
            set => _doNotShowAgain = value;
        }

        public static KeyInterceptionByAutoHotkey? KeyInterceptionByAutoHotkey
        {
            get => _keyInterceptionByAutoHotkey;
            set => _keyInterceptionByAutoHotkey = value;
        }

        public static ApplicationHandlers.RequestId CurrentState
        {
            get => _currentState;
            set => _currentState = value;
        }

        public static ApplicationHandlers.GlobalType GlobalType
        {
            get => _globalType;
            set => _globalType = value;
        }

        public static ApplicationHandlers.RunMode RunMode
        {
            get => _runMode;
            set => _runMode = value;
        }

        /// <summary>
        /// GlobalSettings.MainForm - PlantingRegion сurrent window
        /// </summary>
        public static PlantingRegion? MainForm
        {
            get => _mainForm;
            set => _mainForm = value;
        }

        /// <summary>
        /// Document сurrent window
        /// </summary>
        public static Document? Doc
        {
            get => _doc;
            set => _doc = value;
        }

        /// <summary>
        /// Revit UIApplication
        /// </summary>
        public static UIApplication? Uiapp
        {
            get => _uiapp;
            set => _uiapp = value;
        }

        /// <summary>
        /// Absolute path to multilanguage file
        /// </summary>
        public static string? MultiLangJsonFile => _multiLangJsonFile;

        /// <summary>
        /// View data model for Planting Regions
        /// </summary>
        public static ViewDataModel? ViewDataModel
        {
            get => _viewDataModel;
            set => _viewDataModel = value;
        }

        public static ApplicationHandlers.MainSelectionMode MainSelectionMode
        {
            get => _mainSelectionMode;
            set => _mainSelectionMode = value;
        }

        public static ApplicationHandlers.HighlightAction HighlightAction
        {
            get => _highlightAction;
            set => _highlightAction = value;
        }

        public static ApplicationHandlers.EscSender EscSender
        {
            get => _escSender;
            set => _escSender = value;
        }

        public static ApplicationHandlers.SelectionMode SelectionMode
        {
            get => _selectionMode;
            set => _selectionMode = value;
        }

        public static ApplicationHandlers.MainMode MainMode
        {
            get => _mainMode;
            set => _mainMode = value;
        }

        public static ApplicationHandlers.PostAction PostAction
        {
            get => _postAction;
            set => _postAction = value;
        }

        public static int PickProcessorCycleNumber
        {
            get => _pickProcessorCycleNumber;
            set => _pickProcessorCycleNumber = value;
        }

        public static ApplicationHandlers.SelectOnTabMode SelectOnTabMode
        {
            get => _selectOnTabMode;
            set => _selectOnTabMode = value;
        }

        public static ElementId TempElementForEditType
        {
            get => _tempElementForEditType;
            set => _tempElementForEditType = value;
        }
        /// <summary>
        /// Does not reset _selectOnTabMode, the two user-choice flags or the key interception
        /// object, so those survive a full reset. Call ResetPickProcessorSettings as well to
        /// restore the selection mode.
        /// </summary>
        public static void ResetAllSettings()
        {
            _currentState = ApplicationHandlers.RequestId.PickElements;
            
            _globalType = ApplicationHandlers.GlobalType.Run;
            _runMode = ApplicationHandlers.RunMode.Normal;
            _mainForm = null;
            _viewDataModel = null;
            _doc = null;
            // Document, application, window and view model become null, so any reader of these
            // properties must handle null until they are assigned again.
            _uiapp = null;

            _mainSelectionMode = ApplicationHandlers.MainSelectionMode.Various;
            _highlightAction = ApplicationHandlers.HighlightAction.HighlightNew;
            _escSender = ApplicationHandlers.EscSender.Cancel;
            _selectionMode = ApplicationHandlers.SelectionMode.Intermediate;
            _mainMode = ApplicationHandlers.MainMode.Start;
            _postAction = ApplicationHandlers.PostAction.StartPickObjectSelection;
            _pickProcessorCycleNumber = 0;


            _tempElementForEditType = ElementId.InvalidElementId;
            // Recomputing the path here makes MultiLangJsonFile available again after each full
            // reset.
            InitializeMultilangFilePath();
        }
        /// <summary>
        /// Applies the same pick-loop defaults as ResetAllSettings and also sets SelectOnTabMode
        /// back to Assemblies. Document, window and state fields are left as they are.
        /// </summary>
        public static void ResetPickProcessorSettings()
        {
            _mainSelectionMode = ApplicationHandlers.MainSelectionMode.Various;
            _highlightAction = ApplicationHandlers.HighlightAction.HighlightNew;
            _escSender = ApplicationHandlers.EscSender.Cancel;
            _selectionMode = ApplicationHandlers.SelectionMode.Intermediate;
            _mainMode = ApplicationHandlers.MainMode.Start;
            _postAction = ApplicationHandlers.PostAction.StartPickObjectSelection;
            _pickProcessorCycleNumber = 0;
            _selectOnTabMode = ApplicationHandlers.SelectOnTabMode.Assemblies;
        }

        public static void ResetDoNotShowAgain()
        {
            _doNotShowAgain = false;
            _isOneFilledRegionForAllGroups = false;
        }

        public static void InitializeMultilangFilePath()
        {
            var assemblyLocation = Assembly.GetExecutingAssembly().Location;
            var dir = Path.GetDirectoryName(assemblyLocation);
            var desiredLevel = 2; 

            // Climbs two directories above the assembly's folder. If fewer than two parents exist,
            // dir becomes null and Path.Combine below throws.
            for (var i = 0; i < desiredLevel; i++)
            {
                dir = Directory.GetParent(dir!)?.FullName; 
            }

            dir = Path.Combine(dir!, "Settings");

            var fileName = Path.GetFileNameWithoutExtension(assemblyLocation)!;
            // Keeps only the part of the file name before the first underscore. Example: an
            // assembly at C:\a\b\c\TreeAreaOutline_X.dll starts in c, climbs to a, and yields
            // C:\a\Settings\TreeAreaOutline.json. A name with no underscore is used whole.
            _multiLangJsonFile = Path.Combine(dir, fileName.Split('_')[0] + ".json");
        }
    }
}
