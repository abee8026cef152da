/*
 * Declares Win32 calls for finding a dialog's child control and sending window messages. It pairs
 * them with sets of window titles and texts that it accepts, and keeps the Revit application and a
 * window handle.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class RevitWindowHelper : IDrawingController
{
    private UIApplication uiApp;
    private IntPtr wind;
    [DllImport("user32.dll", EntryPoint = "GetDlgItem")]
    private static extern IntPtr GetDlgItem(IntPtr hDlg, int nIDDlgItem);


    [DllImport("user32.dll", EntryPoint = "SendMessage")]
    public static extern int SendMessage(IntPtr hWnd, int msg, int wParam, int lParam);

    /// <summary>
    /// The default HashSet comparer is case-sensitive, so a title only matches with the exact same
    /// casing.
    /// </summary>
    private HashSet<string> allowedWindTitles = new HashSet<string>() { "Select drawing plane" };
    private HashSet<string> allowedWindTexts = new HashSet<string>() { "Select drawing plane" };
}
