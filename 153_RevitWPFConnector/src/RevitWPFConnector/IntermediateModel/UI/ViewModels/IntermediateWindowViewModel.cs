/*
 * Hosts a Helix 3D viewport window for a Revit session and serves as its data context. The
 * constructor builds the window and an effects manager, then adjusts the camera. Show replaces a
 * closed window, shows it, stores its native handle and applies the transparency flag. The
 * window's own IsClosed flag, which its Closing handler sets, is what tells Show and Close that
 * the current instance is finished.
 */
using Autodesk.Revit.UI;

using HelixToolkit.Wpf.SharpDX;
using RevitWPFConnector.Common.Extensions;
using RevitWPFConnector.Common.UITools;
using RevitWPFConnector.IntermediateModel.UI.ViewModels.Common;
using RevitWPFConnector.IntermediateModel.UI.Windows;
using RevitWPFConnector.Model.Common;
using SharpDX;

using System;

using System.Windows.Interop;
using System.Windows.Media.Media3D;
using System.Windows.Threading;
using System.Windows;

using OrthographicCamera = HelixToolkit.Wpf.SharpDX.OrthographicCamera;
using Point3D = System.Windows.Media.Media3D.Point3D;
using Vector3 = System.Windows.Media.Media3D.Vector3D;

namespace RevitWPFConnector.IntermediateModel.UI.ViewModels;

public class IntermediateWindowViewModel : BaseViewModel
{
    public UIApplication uiapp;
    public IntermediateWindowViewport3DX Window;

    public bool IsEnabledViewport = true;

    public IntermediateWindowViewModel(UIApplication uiapp)
    {
        this.uiapp = uiapp;

        Window = new IntermediateWindowViewport3DX(uiapp);
        // Makes this view model the binding source for the window's XAML.
        Window.DataContext = this;



        EffectsManager = new DefaultEffectsManager();

        InitializeCamera();
    }

    private void InitializeCamera()
    {
        // Only an orthographic camera is adjusted, and its depth range then runs from 10000 units
        // behind the camera to 10000 units in front of it.
        if (Camera is OrthographicCamera orthographicCamera)
        {
            orthographicCamera.Position = new Point3D(-100, -100, -100);
            orthographicCamera.NearPlaneDistance = -10000;
            orthographicCamera.FarPlaneDistance = 10000;
        }
    }

    public void Show(bool WS_EX_TRANSPARENT = false)
    {
        // A closed WPF window cannot be shown again, so a new instance is built and bound instead.
        if (Window == null || Window.IsClosed)
        {
            Window = new IntermediateWindowViewport3DX(uiapp);
            Window.DataContext = this;
        }

        // Show перед инитом
        Window?.Show();

        // WindowInteropHelper returns a zero handle until the window has a native source, and Show
        // creates that source; the window's child-window hook relies on this Handle being set.
        Window.Handle = 
        new WindowInteropHelper(Window).Handle;

        Window?.SetWS_EX_Transparent(WS_EX_TRANSPARENT);
    }

    public void Close()
    {
        if (Window == null || Window.IsClosed)
        {
            return;
        }

        Window?.Close();      
    }

    public void SetTransparent(bool isTransparent)
    {
        Window?.SetWS_EX_Transparent(isTransparent);
    }
    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            try
            {
                if (Window != null)
                {
                    // DataContext is cleared before the close, and any failure is swallowed so the
                    // effects manager and base.Dispose are still reached.
                    Window.DataContext = null;
                    if (!Window.IsClosed)
                    {
                        Window.Close();
                    }
                    Window = null;
                }
            }
            catch { }

            try { ((IDisposable)EffectsManager)?.Dispose(); } catch { }
            EffectsManager = null;
        }

        base.Dispose(disposing);
    }
}
