using HelixToolkit.Wpf.SharpDX;
using RevitWPFConnector.Common.UITools;
using SharpDX;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using Color = SharpDX.Color;
using Point = System.Windows.Point;
using Point3D = System.Windows.Media.Media3D.Point3D;
using Vector3D = System.Windows.Media.Media3D.Vector3D;

namespace RevitWPFConnector.Model.Common.Templates
{
    /// <summary>
    /// A billboard text label that can be dragged in the 3D viewport along the axes enabled by
    /// DragX, DragY and DragZ, kept within the Min/Max bounds.
    /// </summary>
    public class DraggableBillboardTextModel3D : BillboardTextModel3D
    {
        protected Viewport3DX _viewport;
        protected Point3D _lastHitPosition;

        /// <summary>
        /// Bounds are checked against the unprojected point per axis; the defaults leave every axis
        /// unbounded.
        /// </summary>
        public float MinX = float.MinValue, MinY = float.MinValue, MinZ = float.MinValue;
        public float MaxX = float.MaxValue, MaxY = float.MaxValue, MaxZ = float.MaxValue;

        /// <summary>
        /// Initializes a new instance of the <see cref="DraggableBillboardTextModel3D"/> class.
        /// </summary>
        public DraggableBillboardTextModel3D()
        {
        }

        /// <summary>
        /// The drag X property.
        /// </summary>
        public static readonly DependencyProperty DragXProperty =
            DependencyProperty.Register("DragX", typeof(bool), typeof(DraggableBillboardTextModel3D), new PropertyMetadata(true));

        /// <summary>
        /// The drag Y property.
        /// </summary>
        public static readonly DependencyProperty DragYProperty =
            DependencyProperty.Register("DragY", typeof(bool), typeof(DraggableBillboardTextModel3D), new PropertyMetadata(true));

        /// <summary>
        /// The drag Z property.
        /// </summary>
        public static readonly DependencyProperty DragZProperty =
            DependencyProperty.Register("DragZ", typeof(bool), typeof(DraggableBillboardTextModel3D), new PropertyMetadata(true));

        /// <summary>
        /// Gets or sets a value indicating whether [drag x].
        /// </summary>
        /// <value><c>true</c> if [drag x]; otherwise, <c>false</c>.</value>
        public bool DragX
        {
            get { return (bool)GetValue(DragXProperty); }
            set { SetValue(DragXProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [drag Y].
        /// </summary>
        /// <value><c>true</c> if [drag Y]; otherwise, <c>false</c>.</value>
        public bool DragY
        {
            get { return (bool)GetValue(DragYProperty); }
            set { SetValue(DragYProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [drag Z].
        /// </summary>
        /// <value><c>true</c> if [drag Z]; otherwise, <c>false</c>.</value>
        public bool DragZ
        {
            get { return (bool)GetValue(DragZProperty); }
            set { SetValue(DragZProperty, value); }
        }

        /// <summary>
        /// Gets the last hit position.
        /// </summary>
        /// <value>The last position of the hit.</value>
        public Point3D LastHitPosition
        {
            get { return _lastHitPosition; }
        }

        /// <summary>
        /// Event Handle for Mouse Down Event on the 3D Viewport
        /// </summary>
        protected override void OnMouse3DDown(object sender, RoutedEventArgs e)
        {
            base.OnMouse3DDown(sender, e);
            // The viewport is stored only when the event carries one; a later move event does
            // nothing until a down event has set it.
            if (e is Mouse3DEventArgs args && args.Viewport != null)
            {
                _viewport = args.Viewport;
                // The drag starts from the exact surface point that was hit, so the label does not
                // jump to the cursor on the first move.
                var hitPoint = args.HitTestResult.PointHit.ToPoint3D();
                _lastHitPosition = hitPoint;
            }
        }

        /// <summary>
        /// Event Handle for Mouse Up Event on the 3D Viewport
        /// </summary>
        protected override void OnMouse3DUp(object sender, RoutedEventArgs e)
        {
            base.OnMouse3DUp(sender, e);
            // Clearing the viewport ends the drag even if the move handler still sees the button
            // pressed.
            _viewport = null;
        }

        /// <summary>
        /// Event Handle for Mouse Move Event on the 3D Viewport
        /// </summary>
        protected override void OnMouse3DMove(object sender, RoutedEventArgs e)
        {
            base.OnMouse3DMove(sender, e);

            // The button state is read directly because move events also arrive while hovering
            // without a press.
            if (WinAPIUtils.IsLeftMouseButtonPressed() && _viewport != null)
            {
                var vvi = e as Mouse3DEventArgs;
                // The cursor is unprojected onto a plane through the last hit point facing the
                // camera, so dragging keeps the label at its current depth.
                var p1 = _viewport?.UnProjectOnPlane(vvi.Position, _lastHitPosition, _viewport.Camera.LookDirection);
                if (p1.HasValue)
                {
                    var tmpV3d = new Vector3D(
                        DragX ? p1.Value.X : 0,
                        DragY ? p1.Value.Y : 0,
                        DragZ ? p1.Value.Z : 0);

                    // Disabled axes are tested as 0, so a bound that excludes 0 on a disabled axis
                    // blocks every move.
                    if ((MinX <= tmpV3d.X) && (tmpV3d.X <= MaxX) &&
                        (MinY <= tmpV3d.Y) && (tmpV3d.Y <= MaxY) &&
                        (MinZ <= tmpV3d.Z) && (tmpV3d.Z <= MaxZ))
                    {

                        // Only the change since the previous move is applied, for example from
                        // (1,2,3) to (1.5,2,3) moves the label 0.5 along X.
                        var diff = p1.Value - _lastHitPosition;
                        var tmpVector = new Vector3D(DragX ? diff.X : 0, DragY ? diff.Y : 0, DragZ ? diff.Z : 0);
                        this.Transform = new MatrixTransform3D(this.Transform.AppendTransform(
                            new TranslateTransform3D(tmpVector)).Value);
                    }

                    // This is updated even when the move was rejected by the bounds, so the label
                    // does not catch up with the cursor once it is back in range.
                    _lastHitPosition = p1.Value;
                }
            }
        }
    }
}
