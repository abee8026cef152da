/*
 * Turns a billboard text label into a 3D object the user can drag with the left mouse button. A
 * press records the viewport and the 3D hit point. Each move while the button is held projects the
 * cursor onto a plane through the last hit point, facing the camera. The step is masked by the
 * DragX/DragY/DragZ flags and appended to Transform. Releasing the button clears the viewport,
 * which ends the drag.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using HelixToolkit.Wpf.SharpDX;
using RevitWPFConnector.IntermediateModel.UI.Windows;
using RevitWPFConnector.Common.UITools;
using SharpDX;
using Point = System.Windows.Point;
using Point3D = System.Windows.Media.Media3D.Point3D;
using Matrix = SharpDX.Matrix;
using Vector3D = System.Windows.Media.Media3D.Vector3D;

namespace RevitWPFConnector.Model.Common.Templates
{
    public class DraggableBillboardTextModel3D : BillboardTextModel3D
    {
        /// <summary>
        /// Set on press and cleared on release; a non-null value is what lets OnMouse3DMove
        /// translate the label.
        /// </summary>
        protected Viewport3DX _viewport;
        /// <summary>
        /// Anchor for the next move step; it also fixes the point the camera-facing unprojection
        /// plane passes through.
        /// </summary>
        protected Point3D _lastHitPosition;
        /// <summary>
        /// The Min/Max bounds are checked against the unprojected cursor position, with disabled
        /// axes read as 0, not against the label's own translation.
        /// </summary>
        public float MinX = float.MinValue;
        public float MinY = float.MinValue;
        public float MinZ = float.MinValue;
        public float MaxX = float.MaxValue;
        public float MaxY = float.MaxValue;
        public float MaxZ = float.MaxValue;

        public DraggableBillboardTextModel3D() : base()
        {
        }

        /// <summary>
        /// Registered with this class as owner; the default for each axis is true.
        /// </summary>
        public static readonly DependencyProperty DragXProperty =
            DependencyProperty.Register("DragX", typeof(bool), typeof(DraggableBillboardTextModel3D), new PropertyMetadata(true));
        public static readonly DependencyProperty DragYProperty =
           DependencyProperty.Register("DragY", typeof(bool), typeof(DraggableBillboardTextModel3D), new PropertyMetadata(true));
        public static readonly DependencyProperty DragZProperty =
           DependencyProperty.Register("DragZ", typeof(bool), typeof(DraggableBillboardTextModel3D), new PropertyMetadata(true));

        public bool DragX
        {
            get
            {
                return (bool)GetValue(DragXProperty);
            }
            set
            {
                SetValue(DragXProperty, value);
            }
        }
        public bool DragY
        {
            get
            {
                return (bool)GetValue(DragYProperty);
            }
            set
            {
                SetValue(DragYProperty, value);
            }
        }
        public bool DragZ
        {
            get
            {
                return (bool)GetValue(DragZProperty);
            }
            set
            {
                SetValue(DragZProperty, value);
            }
        }

        public Point3D LastHitPosition => _lastHitPosition;

        /// <summary>
        /// If the event carries no viewport, the method returns early and leaves _viewport and
        /// _lastHitPosition as they were.
        /// </summary>
        protected override void OnMouse3DDown(object sender, RoutedEventArgs e)
        {
            base.OnMouse3DDown(sender, e);
            if (e is Mouse3DEventArgs eventData)
            {
                if (eventData.Viewport == null)
                {
                    return;
                }
                _viewport = eventData.Viewport;
                _lastHitPosition = eventData.HitTestResult.PointHit.ToPoint3D();
            }
        }

        protected override void OnMouse3DUp(object sender, RoutedEventArgs e)
        {
            base.OnMouse3DUp(sender, e);
            _viewport = null;
        }

        /// <summary>
        /// Example: last hit (1,2,3), cursor unprojects to (4,2,5) with DragY off. The bounds test
        /// sees (4,0,5), the translation is (3,0,2), and the new anchor becomes (4,2,5).
        /// </summary>
        protected override void OnMouse3DMove(object sender, RoutedEventArgs e)
        {
            base.OnMouse3DMove(sender, e);
            // Needs both a held left button and a viewport recorded by OnMouse3DDown, so moves
            // after a release do nothing.
            if (WinAPIUtils.IsLeftMouseButtonPressed() == true && _viewport != null)
            {
                if (e is Mouse3DEventArgs eventData)
                {
                    var pos = _viewport?.UnProjectOnPlane(eventData.Position, _lastHitPosition, _viewport.Camera.LookDirection);
                    if (pos.HasValue)
                    {
                        var diff3D = new Vector3D(DragX ? pos.Value.X : 0, DragY ? pos.Value.Y : 0, DragZ ? pos.Value.Z : 0);
                        if (MinX <= diff3D.X && diff3D.X <= MaxX
                            && MinY <= diff3D.Y && diff3D.Y <= MaxY
                            && MinZ <= diff3D.Z && diff3D.Z <= MaxZ
                            )
                        {
                            var diff = pos.Value - _lastHitPosition;
                            var t = new Vector3D(DragX ? diff.X : 0, DragY ? diff.Y : 0, DragZ ? diff.Z : 0);
                            // The step is appended to the current transform, so the moves build up
                            // over a drag instead of replacing each other.
                            Transform = new MatrixTransform3D(Transform.AppendTransform(new TranslateTransform3D(t)).Value);
                        }
                        // The anchor advances even when the bounds test fails, so movement made
                        // outside the bounds is dropped and is not caught up on later.
                        _lastHitPosition = pos.Value;
                    }
                }
            }
        }
    }
}
