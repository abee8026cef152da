/*
 * Keeps the scatter session's state in static fields shared across the whole add-in: the active
 * manager, state, document and view, plus running, previewing and selection-lock flags. Each
 * getter returns the last value set, or null or false before any set. The setters do no checks or
 * locking, so a value stays until it is replaced, and nothing here resets it.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
namespace LineScatterIoC; // the line scatter tool's own classes: other parts hold global classes of the same names

internal static class SessionState
{
    /// <summary>
    /// Stays set until SetActiveController is called again, including with null.
    /// </summary>
    private static ScatterManager activeController;
    private static bool isRunning;
    private static ScatterState activeState;
    private static Autodesk.Revit.DB.Document doc;
    private static Autodesk.Revit.DB.View view;
    private static bool isPreviewing;
    private static bool isSelectionLocked;
    public static ScatterManager GetActiveController() { return activeController; }
    public static void SetActiveController(ScatterManager value) { activeController = value; }
    public static bool GetIsRunning() { return isRunning; }
    public static void SetIsRunning(bool value) { isRunning = value; }
    public static ScatterState GetActiveState() { return activeState; }
    public static void SetActiveState(ScatterState value) { activeState = value; }
    public static Autodesk.Revit.DB.Document GetActiveDocument() { return doc; }
    public static void SetActiveDocument(Autodesk.Revit.DB.Document value) { doc = value; }
    public static Autodesk.Revit.DB.View GetActiveView() { return view; }
    public static void SetActiveView(Autodesk.Revit.DB.View value) { view = value; }
    public static bool GetIsPreviewing() { return isPreviewing; }
    public static void SetIsPreviewing(bool value) { isPreviewing = value; }
    public static bool GetIsSelectionLocked() { return isSelectionLocked; }
    public static void SetIsSelectionLocked(bool value) { isSelectionLocked = value; }
}
