/*
 * Hooks the application's DialogBoxShowing event and forces a result for dialogs with an empty id
 * or with an id in one of two fixed sets. Initialize(UIApplication) stores the application and
 * detaches any earlier handler, then the parameterless Initialize attaches it and Shutdown
 * detaches it again.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <inheritdoc />
internal sealed class DialogSuppressor : ILifecycleHandler {
    private UIApplication _uiApp;
    private IntPtr _mainWindowHandle;

    [DllImport("user32.dll", EntryPoint = "SendMessage")]
    public static extern int SendMessage(IntPtr hWnd, int msg, int wParam, int lParam);

    private HashSet<string> _closedDialogIds = new HashSet<string>() { StringResolver.Lookup2(-1193619933) };
    private HashSet<string> _silencedDialogIds = new HashSet<string>() { StringResolver.Lookup2(-1193619941) };

    public void Initialize(UIApplication uiApp) {
        _uiApp = uiApp;
        _mainWindowHandle = uiApp.MainWindowHandle;
        // Removing first means a later Initialize() leaves one subscription rather than two;
        // Shutdown returns early only while no application has been stored.
        Shutdown();
    }

    public void Initialize() {
        _uiApp.DialogBoxShowing += OnDialogBoxShowing;
    }

    public void Shutdown() {
        if (_uiApp == null) {
            return;
        }

        _uiApp.DialogBoxShowing -= OnDialogBoxShowing;
    }

    /// <summary>
    /// The three checks are not exclusive and all run in order, so an id matching a later check
    /// gets OverrideResult called again after an earlier match.
    /// </summary>
    private void OnDialogBoxShowing(object sender, DialogBoxShowingEventArgs e) {
        if (string.IsNullOrWhiteSpace(e.DialogId)) {
            e.OverrideResult(2);
        }
        if (_closedDialogIds.Contains(e.DialogId)) {
            e.OverrideResult(8);
        }
        if (_silencedDialogIds.Contains(e.DialogId)) {
            e.OverrideResult(0);
        }
    }
}
