using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ModifyTopography.UI.Windows.Primary;
using ModifyTopography.Visual;

namespace ModifyTopography.Common.Settings
{
    /// <summary>
    /// The tool's session state shared by its window, modes and handlers: the window, the mode
    /// flags, the families and views it made, the unit converter and the last external event asked.
    /// </summary>
    internal static class PluginSettings
    {
        public const string DialogTitle = "Modify Topography";
        public const string TransactionNameAfterCompletion = "Modify Topography";

        public static PrimaryWindow PrimaryWindow;
        public static bool ModifyTopographyCommandIsValid;
        public static bool SuccessfulCompletionCommand;
        public static bool IsPinned;
        public static bool IsShowPreviewClicked;
        public static bool IsSelectionRegionModeActive;
        public static bool IsMeshControlModeActive;
        public static bool IsSculpturingModeActive;

        public static int RevitVersion;
        public static Units Units;
        public static clOldConnector clOldConnector;

        public static ExternalEventRequest ExternalEventRequest;
        public static View3D TempView3D;
        public static ViewNavigator ViewNavigator;

        public static FamilySymbol AdaptivePointFS;
        public static FamilySymbol NonAdaptivePointFS;
        public static FamilySymbol ConceptualMassFS;
    }
}
