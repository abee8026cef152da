using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Point = System.Drawing.Point;
using ResultingSurfaceIoC.Entities.RevitWindowNS.MVVM.View;
using System.ComponentModel;
using System.Windows.Interop;
using System.Windows;
using System;
using UltimateTopographyEditTool.Entities.CommonToolsNS.PressKeyNS;
using forms = System.Windows.Forms;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

/// <summary>
/// The tool's window: shown beside the host, its settings, selection count, enabled state and position on screen.
/// </summary>
internal interface HighlightSettings
{
    SlopeConnectionSettings GetSettings();
    Model.CreationMode GetCreationMode();
    void ShowWindow(UIApplication uiApplication);
    bool IsWindowOpen();
    void SetElementsCount(int count);
    void SetEnabled(bool isEnabled);
    Point GetWindowCorner();
    bool IsCursorInsideWindow();
    void SetElementToVisible(ElementId elementId);
    bool IsNotSupportedMode();
}
