/*
 * Base type for scene shapes. It holds viewport and group fields, a GetShapeElements method that
 * subclasses override to supply their models, and empty virtual handlers for viewport mouse,
 * mouse-leave and camera events.
 */
using HelixToolkit.Wpf.SharpDX;
using System.Windows;
using Media3D = System.Windows.Media.Media3D;

namespace RevitWPFConnector.Model.Common
{
    public class RevitWPFConnectorShape
    {
        #region Props

        public Viewport3DX Viewport;

        public GroupModel3D GroupModel;

        #endregion

        #region Constructors

        public RevitWPFConnectorShape()
        {
        }

        #endregion

        #region Methods

        public virtual GroupModel3D GetShapeElements()
        {
            // Callers get null from any shape that does not override this method.
            return null;
        }

        public virtual void ViewportMouseDown3D(object sender, RoutedEventArgs args)
        {
        }

        public virtual void ViewportMouseUp3D(object sender, RoutedEventArgs args)
        {
        }

        public virtual void ViewportMouseMove3D(object sender, RoutedEventArgs args)
        {
        }

        public virtual void ViewportCameraChanged(object sender, RoutedEventArgs args)
        {
        }

        public virtual void MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
        }

        #endregion
    }
}
