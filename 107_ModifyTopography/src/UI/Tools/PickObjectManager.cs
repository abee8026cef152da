/*
 * Keeps Revit in a repeated pick prompt that selects nothing while enabled, and cancels it when
 * disabled by posting an Escape keydown to Revit's main window. Enabling runs Start synchronously,
 * so the setter does not return until the loop ends. Each PickObject call blocks until it ends;
 * any exception it throws is swallowed, and the loop checks IsEnabled again. The loop also ends
 * itself once PluginSettings.PrimaryWindow is null.
 */
using System;
using System.Runtime.InteropServices;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using ModifyTopography.Common.Settings;
using ModifyTopography.Extensions;
using ModifyTopography.Handlers.ExternalEvents.EditModeHandlers;

namespace ModifyTopography.UI.Tools
{
    class PickObjectManager
    {
        static bool _isEnabled;
        [DllImport("user32.dll")]
        internal static extern bool PostMessage(IntPtr hWnd, uint Msg, int wParam, int lParam);

        /// <summary>
        /// Setting this starts or stops the loop at once, even when the value is unchanged.
        /// </summary>
        public static bool IsEnabled
        {
            get => _isEnabled;
            set
            {
                _isEnabled = value;
                if (value)
                    Start();
                else
                    Close();
            }
        }

        public static void Start()
        {
            while (true)
            {
                if (IsEnabled)
                {
                    if (PluginSettings.PrimaryWindow is null)
                    {
                        IsEnabled = false;
                        Close();
                        return;
                    }

                    try
                    {
                        GlobalSettings.UIdocument?.SetGraphicalView();
                        GlobalSettings.UIdocument.Selection.PickObject(ObjectType.Nothing);
                    }
                    catch { }
                }
                else
                {
                    Close();
                    return;
                }
            }
        }

        public static void Close()
        {
            uint WM_KEYDOWN = 0x0100;
            int KEY_ESC = 0x1B;
            int repeat = 1;
            for (int i = 0; i < repeat; i++)
            {
                try
                {
                    PostMessage(Autodesk.Windows.ComponentManager.ApplicationWindow, WM_KEYDOWN, KEY_ESC, 0);
                }
                catch { }
            }
        }
    }
}
