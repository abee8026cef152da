// HelixToolkit.Wpf.SharpDX stand-in: the base of every scene element: visibility, hit testing and its transform; its bounds are those of its
// geometry moved by the transform. The mouse handlers are called by the element's viewport.
using System.Windows;
using System.Windows.Media.Media3D;
using global::SharpDX;

namespace HelixToolkit.Wpf.SharpDX
{
    public abstract class Element3D : DependencyObject
    {
        public static readonly DependencyProperty IsHitTestVisibleProperty =
            DependencyProperty.Register("IsHitTestVisible", typeof(bool), typeof(Element3D), new PropertyMetadata(true));

        public static readonly DependencyProperty TransformProperty =
            DependencyProperty.Register("Transform", typeof(Transform3D), typeof(Element3D), new PropertyMetadata(Transform3D.Identity));

        public static readonly DependencyProperty VisibilityProperty =
            DependencyProperty.Register("Visibility", typeof(Visibility), typeof(Element3D), new PropertyMetadata(Visibility.Visible));

        public bool AllowDrop { get; set; }

        public virtual BoundingBox Bounds => new BoundingBox();

        public BoundingBox BoundsWithTransform
        {
            get
            {
                var bounds = Bounds;
                var matrix = Transform?.Value ?? Matrix3D.Identity;
                var min = matrix.Transform(new Point3D(bounds.Minimum.X, bounds.Minimum.Y, bounds.Minimum.Z));
                var max = matrix.Transform(new Point3D(bounds.Maximum.X, bounds.Maximum.Y, bounds.Maximum.Z));
                return BoundingBox.FromPoints(new[]
                {
                    new Vector3((float)min.X, (float)min.Y, (float)min.Z),
                    new Vector3((float)max.X, (float)max.Y, (float)max.Z)
                });
            }
        }

        public bool IsHitTestVisible
        {
            get { return (bool)GetValue(IsHitTestVisibleProperty); }
            set { SetValue(IsHitTestVisibleProperty, value); }
        }

        public Transform3D Transform
        {
            get { return (Transform3D)GetValue(TransformProperty); }
            set { SetValue(TransformProperty, value); }
        }

        public Visibility Visibility
        {
            get { return (Visibility)GetValue(VisibilityProperty); }
            set { SetValue(VisibilityProperty, value); }
        }

        protected virtual void OnMouse3DDown(object sender, RoutedEventArgs e)
        {
        }

        protected virtual void OnMouse3DMove(object sender, RoutedEventArgs e)
        {
        }

        protected virtual void OnMouse3DUp(object sender, RoutedEventArgs e)
        {
        }

        public void RaiseMouse3D(object sender, Mouse3DEventArgs e)
        {
            if (e is MouseDown3DEventArgs) OnMouse3DDown(sender, e);
            else if (e is MouseUp3DEventArgs) OnMouse3DUp(sender, e);
            else OnMouse3DMove(sender, e);
        }
    }
}
