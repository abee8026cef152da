using System.IO;
using System.Reflection;
using CurbRampCreator.CurbRampCreatorView;

namespace CurbRampCreator.Handlers
{
    /// <summary>
    /// Process-wide state shared by the command, the window and the external event handler; it
    /// lives for the whole session, so ResetAllSettings starts each run from the defaults.
    /// </summary>
    public static class ApplicationSettings
    {
        public static MaterialBrowserStart BrowserStart { get; set; }

        public static string CurbRampCancelTransactionName => "Cancel";

        /// <summary>
        /// The name of the host transaction group of one ramp; the undo/redo menus find the tool's
        /// steps in the host's history by it.
        /// </summary>
        public static string CurbRampTransactionName => "Curb Ramp";

        public static CurbRampViewModel CurbRampViewModel { get; set; }

        public static RequestId CurrentState { get; set; }

        /// <summary>
        /// The host version that the description family's file name carries.
        /// </summary>
        public static string FileVersion { get; set; }

        public static GlobalType GlobalType { get; set; }

        /// <summary>
        /// The language file beside the assembly; without it the texts come from the resources.
        /// </summary>
        public static string LangJsonFile { get; set; }

        public static TargetElementPick TargetPick { get; set; }

        public static int UndoRedoCount { get; set; }

        public static UndoRedoMode UndoRedoMode { get; set; }

        public static CurbRampView UserView { get; set; }

        /// <summary>
        /// A new run starts in the first ramp mode with no window, no pending undo or redo and no
        /// target pick.
        /// </summary>
        public static void ResetAllSettings()
        {
            string assemblyLocation = Assembly.GetExecutingAssembly().Location;
            LangJsonFile = Path.Combine(Path.GetDirectoryName(assemblyLocation),
                Path.GetFileNameWithoutExtension(assemblyLocation) + "Lang.json");
            BrowserStart = MaterialBrowserStart.None;
            CurbRampViewModel = null;
            CurrentState = RequestId.None;
            GlobalType = GlobalType.Run;
            TargetPick = TargetElementPick.None;
            UndoRedoCount = 0;
            UndoRedoMode = UndoRedoMode.None;
            UserView = null;
        }
    }
}
