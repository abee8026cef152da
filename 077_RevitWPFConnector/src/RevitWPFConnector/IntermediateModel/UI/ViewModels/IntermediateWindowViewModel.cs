/*
 * Owns a 3D viewport window whose data context is this view model, and can recreate that window
 * after it has been closed. The constructor creates the window, binds it to this instance, creates
 * a DefaultEffectsManager and then configures the inherited Camera. Show checks the window's
 * IsClosed flag and builds a fresh window when needed, shows it, stores its native handle, and
 * then applies click-through transparency. Dispose detaches and closes the window before disposing
 * the effects manager.
 */
using HelixToolkit.Wpf.SharpDX;
using Autodesk.Revit.UI;
using RevitWPFConnector.IntermediateModel.UI.ViewModels.Common;
using RevitWPFConnector.IntermediateModel.UI.Windows;
using RevitWPFConnector.Common.UITools;
using System.Windows.Interop;

namespace RevitWPFConnector.IntermediateModel.UI.ViewModels
{
    public class IntermediateWindowViewModel : BaseViewModel
    {
        public UIApplication uiapp;
        public IntermediateWindowViewport3DX Window;

        public bool IsEnabledViewport = true;

        public IntermediateWindowViewModel(UIApplication uiapp)
        {
            this.uiapp = uiapp;
            Window = new IntermediateWindowViewport3DX(uiapp);
            Window.DataContext = this;

            EffectsManager = new DefaultEffectsManager();

            CameraSetup();
        }

        private void CameraSetup()
        {
            // Only an orthographic camera is adjusted. A near plane at -10000 and a far plane at
            // 10000 give a depth range of 20000 units around the camera position, so geometry on
            // either side of that position is drawn.
            if (Camera is OrthographicCamera cameraAll)
            {
                cameraAll.Position = new System.Windows.Media.Media3D.Point3D(-100, -100, -100);
                cameraAll.NearPlaneDistance = -10000;
                cameraAll.FarPlaneDistance = 10000;
            }
        }

        public void Show(bool WS_EX_TRANSPARENT = false)
        {
            // A WPF window cannot be shown again once it is closed, so a closed or missing window
            // is replaced by a new one bound to this view model.
            if (Window is null || Window.IsClosed == true)
            {
                Window = new IntermediateWindowViewport3DX(uiapp);
                Window.DataContext = this;
            }

            Window?.Show();
            // The native handle exists only after Show has run, so it is read here and not in the
            // constructor.
            Window.Handle = new WindowInteropHelper(Window).Handle;
            Window?.SetWS_EX_Transparent(WS_EX_TRANSPARENT);
        }

        public void Close()
        {
            if (Window is null || Window.IsClosed == true)
                return;

            Window?.Close();
        }

        public void SetTransparent(bool isTransparent)
        {
            Window?.SetWS_EX_Transparent(isTransparent);
        }

        /// <summary>
        /// Each step is wrapped so that a failure while closing the window still lets the effects
        /// manager be disposed and the base dispose run. The DataContext is cleared first so the
        /// closing window no longer points at this instance.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    if (Window is not null)
                    {
                        Window.DataContext = null;
                        if (!Window.IsClosed)
                            Window.Close();
                        Window = null;
                    }
                }
                catch { }
                try { EffectsManager?.Dispose(); } catch { }
                EffectsManager = null;
            }

            base.Dispose(disposing);
        }
    }
}
