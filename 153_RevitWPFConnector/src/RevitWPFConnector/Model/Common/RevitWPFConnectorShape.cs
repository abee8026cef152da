/*
 * A base type for 3D shapes whose subclasses override GetShapeElements and any of the viewport
 * handlers; each handler does nothing here.
 */
using System.Windows;
using System.Windows.Input;
using HelixToolkit.Wpf.SharpDX;
using RevitWPFConnector.Common.Data;

namespace RevitWPFConnector.Model.Common;

public class RevitWPFConnectorShape
{
    public Viewport3DX Viewport;

    public GroupModel3D GroupModel;

    public virtual GroupModel3D GetShapeElements()
    {
        // The base returns null, so a shape that does not override this method supplies no group.
        return null;
    }

    public virtual void ViewportMouseDown3D(object sender, RoutedEventArgs args) { }

    public virtual void ViewportMouseUp3D(object sender, RoutedEventArgs args) { }

    public virtual void ViewportMouseMove3D(object sender, RoutedEventArgs args) { }

    public virtual void ViewportCameraChanged(object sender, RoutedEventArgs args) { }

    public virtual void MouseLeave(object sender, MouseEventArgs e)
    {
    }
}
