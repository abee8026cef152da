using System;
using System.Runtime.InteropServices;
namespace LineScatterIoC { // the line scatter tool's own classes: other parts hold global classes of the same names

#region Interfaces
internal interface IElementOffsetter
{
  void OffsetElements(Autodesk.Revit.DB.Document doc, System.Collections.Generic.IList<Autodesk.Revit.DB.ElementId> elementIds, double offset);
}
internal interface ISelectionFilterProvider
{
  bool IsValidElement(Autodesk.Revit.DB.Element element);
  Autodesk.Revit.UI.Selection.ISelectionFilter GetSelectionFilter();
  bool AllowElement(Autodesk.Revit.DB.Element element);
  bool IsValidDocument(Autodesk.Revit.DB.Document doc);
}
internal interface IViewReferenceSource
{
  System.Collections.Generic.IList<Autodesk.Revit.DB.Reference> GetViewReferences(Autodesk.Revit.DB.View view);
}
internal interface IDocumentProcessor
{
  #region Methods
  void ProcessDocument(Autodesk.Revit.DB.Document doc);
  void ProcessCurrentDocument();
  #endregion
}
internal interface IElementVisitor
{
  void VisitApplication(Autodesk.Revit.UI.UIApplication uiApp);
  void VisitCurves(System.Collections.Generic.IList<Autodesk.Revit.DB.Curve> curves);
  void VisitElement(Autodesk.Revit.DB.Element element);
  void VisitModelCurve(Autodesk.Revit.DB.ModelCurve modelCurve);
  void VisitDocument(Autodesk.Revit.DB.Document doc);
  void VisitView(Autodesk.Revit.DB.View view);
}
internal interface IProgressTracker
{
  #region Methods
  bool IsReady();
  object GetState();
  void Reset();
  #endregion
}
internal interface IUserControlHost
{
  void CloseHost();
  void ShowControl(System.Windows.Controls.UserControl control);
}
internal interface IElementBuilder
{
  void BuildFromCurves(Autodesk.Revit.DB.Document doc, System.Collections.Generic.IList<Autodesk.Revit.DB.Curve> curves);
  void BuildFromElement(Autodesk.Revit.DB.Element element);
  void Build();
  void Reset();
  void ResetTo(Autodesk.Revit.DB.Element element);
  void Commit();
  void Cancel();
  Autodesk.Revit.DB.Element CreateFromGeometryInCategory(System.Collections.Generic.List<Autodesk.Revit.DB.GeometryObject> geometry, Autodesk.Revit.DB.Document doc, Autodesk.Revit.DB.Category category);
  Autodesk.Revit.DB.Element CreateFromGeometry(System.Collections.Generic.List<Autodesk.Revit.DB.GeometryObject> geometry, Autodesk.Revit.DB.Document doc);
}
internal interface IRefreshable
{
  #region Methods
  void Refresh();
  #endregion
}
#endregion
#region Native Types
internal static class NativeWindowMethods
{
  /// <summary>
  /// Win32 interop: nint carries a native window handle (HWND), so the declarations fit both 32-bit
  /// and 64-bit processes.
  /// </summary>
  [DllImport("user32.dll", EntryPoint = "GetForegroundWindow")]
  public static extern nint GetForegroundWindow();
  [DllImport("user32.dll", EntryPoint = "SetForegroundWindow")]
  public static extern bool SetForegroundWindow(nint hWnd);
  /// <summary>
  /// GetWindowLong and SetWindowLong move 32-bit values only; in a 64-bit process a pointer-sized
  /// window value would be truncated through these entry points.
  /// </summary>
  [DllImport("user32.dll", EntryPoint = "GetWindowLong")]
  public static extern int GetWindowLong(nint hWnd, int index);
  /// <summary>
  /// Returns the previous value at the given index; a zero return can also mean failure, so callers
  /// must check the last Win32 error to tell the two apart.
  /// </summary>
  [DllImport("user32.dll", EntryPoint = "SetWindowLong")]
  public static extern int SetWindowLong(nint hWnd, int index, int newLong);
}

#endregion
#region State
#if LINESCATTER_SESSION_STATE // another copy of 117's SessionState, which stays out (nothing reads it; ScatterManager and ScatterState, named cy and ca here, are in no part)
/// <summary>
/// Static state shared across the whole add-in session, so every command sees the same document,
/// view and flags until they are changed.
/// </summary>
internal static class ActiveViewState
{
  #region Fields
  [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
  private static cy primaryService;
  [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
  private static bool isInitialized;
  [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
  private static ca secondaryService;
  /// <summary>
  /// Keeping Revit Document and View objects across commands means they can become invalid once the
  /// document closes or the view is deleted.
  /// </summary>
  [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
  private static Autodesk.Revit.DB.Document document;
  [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
  private static Autodesk.Revit.DB.View view;
  [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
  private static bool isActive;
  [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
  private static bool isUpdating;
  #endregion
}
#endif
#endregion

}

namespace ScatterOptions
{
  /// <summary>
  /// Decides how each scattered element is turned relative to the drawn line.
  /// </summary>
  internal enum RotationMode
  {
    RandomRotation,
    SaveStartAngle,
    RotateWithLine,
  }
  /// <summary>
  /// Unknown is the default value of this enum, so an unset option reads as Unknown rather than
  /// Regular.
  /// </summary>
  internal enum ScatterMode
  {
    Unknown,
    Regular,
    Random,
  }
}

namespace LineScatterIoC.Entities.FindMyHostManagerNS.HostElementsCollectorNS.ExportHostElementCollectorNS.ExporterFactoryNS
{
  public interface IExporterFactory
  {
    ExporterInstance Get(Autodesk.Revit.DB.View view);
  }
}

namespace LineScatterIoC.Entities.FindMyHostManagerNS.SurfaceAlignerNS
{
  public interface ISurfaceAligner
  {
    #region Methods
    /// <summary>
    /// The offset is a Revit internal length, which is measured in feet.
    /// </summary>
    void Align(Autodesk.Revit.DB.Document doc, System.Collections.Generic.IEnumerable<Autodesk.Revit.DB.Element> elemList, System.Collections.Generic.IEnumerable<Autodesk.Revit.DB.Reference> hostList, double ofssetFromSurfaceDouble);
    /// <summary>
    /// Lets the caller ask whether Align produced something the user should be told about.
    /// </summary>
    bool IsMessagePostingNeeded();
    #endregion
  }
}
