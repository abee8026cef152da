/*
 * Groups four small box handles placed at the edge midpoints of a square from (-1,-1) to (1,1) in
 * the XY plane. The handles on the left and right edges drag only along X, and those on the top
 * and bottom edges only along Y. When a viewport is given, a mouse move with the left button down
 * over the shared box geometry recomputes the rectangle around the handle centres and moves all
 * four handles back to its edge midpoints. This keeps the other handles centred on the resized
 * rectangle.
 */
using System.Windows;
using Media3D = System.Windows.Media.Media3D;
using HelixToolkit.Wpf.SharpDX;
using SharpDX;
using RevitWPFConnector.Common.Extensions;
using RevitWPFConnector.Common.UITools;
using System.Linq;

namespace RevitWPFConnector.Model.Common
{
    public sealed partial class InteractionHandle3D : GroupModel3D, IHitable, ISelectable
    {
        /// <summary>
        /// A single box mesh is shared by all four handles; the mouse handler compares the hit
        /// geometry to it by reference to tell that a handle was hit.
        /// </summary>
        public Geometry3D Geometry;
        /// <summary>
        /// The DragX/DragY/DragZ properties default to true; IsSelected defaults to false.
        /// </summary>
        public static readonly DependencyProperty DragXProperty =
            DependencyProperty.Register("DragX", typeof(bool), typeof(InteractionHandle3D), new UIPropertyMetadata(true));

        public static readonly DependencyProperty DragYProperty =
            DependencyProperty.Register("DragY", typeof(bool), typeof(InteractionHandle3D), new UIPropertyMetadata(true));

        public static readonly DependencyProperty DragZProperty =
            DependencyProperty.Register("DragZ", typeof(bool), typeof(InteractionHandle3D), new UIPropertyMetadata(true));

        public static readonly DependencyProperty IsSelectedProperty =
            DependencyProperty.Register("IsSelected", typeof(bool), typeof(InteractionHandle3D), new UIPropertyMetadata(false));

        public static readonly DependencyProperty MaterialProperty =
            DependencyProperty.Register("Material", typeof(Material), typeof(InteractionHandle3D),
                new UIPropertyMetadata(MaterialChanged));

        public InteractionHandle3D(Viewport3DX viewport = null)
        {
            Init(viewport);
        }

        public bool DragX
        {
            get { return (bool)GetValue(DragXProperty); }
            set { SetValue(DragXProperty, value); }
        }

        public bool DragY
        {
            get { return (bool)GetValue(DragYProperty); }
            set { SetValue(DragYProperty, value); }
        }

        public bool DragZ
        {
            get { return (bool)GetValue(DragZProperty); }
            set { SetValue(DragZProperty, value); }
        }

        public bool IsSelected
        {
            get => (bool)GetValue(IsSelectedProperty);
            set => SetValue(IsSelectedProperty, value);
        }

        public Material Material
        {
            get { return (Material)GetValue(MaterialProperty); }
            set { SetValue(MaterialProperty, value); }
        }

        private void Init(Viewport3DX viewport)
        {
            _corners = new[]
                {
                    new Vector3(-1f, -1f, 0f),
                    new Vector3(1f, -1f, 0f),
                    new Vector3(1f, 1f, 0f),
                    new Vector3(-1f, 1f, 0f),
                };
            _handles = new DraggableGeometryModel3D[4];
            var meshBuilder = new MeshBuilder();
            // A cube with side 0.1 at the origin; each handle gets its position only from its own
            // transform.
            meshBuilder.AddBox(1 * new Vector3(0, 0, 0), 0.1f, 0.1f, 0.1f);
            Geometry = meshBuilder.ToMeshGeometry3D();
            if (viewport != null)
            {
                viewport.MouseMove3D += MouseMove3D;
            }

            // Material is set before the loop so that every handle receives the same blue
            // material.
            Material = new DiffuseMaterial
            {
                DiffuseColor = new Color4(0, 0, 1, 1)
            };

            for (var i = 0; i < 4; ++i)
            {
                // Midpoint of edge i: i=0 gives (0,-1), i=1 gives (1,0), i=2 gives (0,1), i=3
                // gives (-1,0).
                var matrix = Matrix3DExtensions.Translate3D(0.5 * (_corners[i] + _corners[(i + 1) % 4]).ToVector3D());
                _handles[i] = new DraggableGeometryModel3D()
                {
                    DragZ = false,
                    DragX = i % 2 == 1,
                    DragY = (i & 1) == 0,
                    Material = Material,
                    Geometry = Geometry,
                    Transform = new Media3D.MatrixTransform3D(matrix)
                };
                Children.Add(_handles[i]);
            }
        }

        private void MouseMove3D(object sender, RoutedEventArgs e)
        {
            if (!WinAPIUtils.IsLeftMouseButtonPressed()) return;
            var args = e as MouseMove3DEventArgs;
            // Reacts only to moves whose hit test landed on the shared handle geometry.
            if (args == null || args.HitTestResult == null || args.HitTestResult.Geometry != Geometry) return;
            MouseMove3D(sender);
        }

        private Vector3[] _corners = null;

        private void MouseMove3D(object sender)
        {
            // Example: after the right handle is dragged to x=3, the centres are (0,-1), (3,0),
            // (0,1) and (-1,0). Their box spans x -1..3 and y -1..1, so the bottom and top handles
            // are moved to (1,-1) and (1,1).
            _corners = _handles.Select(x => x.Center).ToArray();
            var boundingBox = BoundingBox.FromPoints(_corners);
            // The corners are rewritten in the same counter-clockwise order as in Init, so edge i
            // still maps to handle i.
            _corners[0].X = boundingBox.Minimum.X;
            _corners[1].X = boundingBox.Maximum.X;
            _corners[2].X = boundingBox.Maximum.X;
            _corners[3].X = boundingBox.Minimum.X;
            _corners[0].Y = boundingBox.Minimum.Y;
            _corners[1].Y = boundingBox.Minimum.Y;
            _corners[2].Y = boundingBox.Maximum.Y;
            _corners[3].Y = boundingBox.Maximum.Y;
            for (var i = 0; i < 4; ++i)
            {
                ((Media3D.MatrixTransform3D)_handles[i].Transform).Matrix = Matrix3DExtensions.Translate3D(0.5 * (_corners[i] + _corners[(i + 1) % 4]).ToVector3D());
            }
        }
        private DraggableGeometryModel3D[] _handles = null;
    }
}
