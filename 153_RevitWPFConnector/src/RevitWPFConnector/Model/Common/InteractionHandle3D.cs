/*
 * Places four small draggable boxes at the edge midpoints of a rectangle and keeps them on those
 * edges while they are dragged. Each box moves along one axis only, and all four share one cube
 * mesh. When a viewport is supplied, a left-button mouse move over that mesh rebuilds the
 * rectangle from the boxes' centers. Every box is then moved back to the middle of its edge.
 */
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;

using SharpDX;

using HelixToolkit.Wpf.SharpDX;
using RevitWPFConnector.Common.UITools;

using DiffuseMaterial = HelixToolkit.Wpf.SharpDX.DiffuseMaterial;
using Geometry3D = HelixToolkit.Wpf.SharpDX.Geometry3D;

namespace RevitWPFConnector.Model.Common;

public sealed partial class InteractionHandle3D : GroupModel3D, IHitable, ISelectable
{
    public static readonly DependencyProperty DragXProperty = DependencyProperty.Register("DragX", typeof(bool), typeof(InteractionHandle3D),
        new UIPropertyMetadata(true));

    public static readonly DependencyProperty DragYProperty = DependencyProperty.Register("DragY", typeof(bool), typeof(InteractionHandle3D),
        new UIPropertyMetadata(true));

    public static readonly DependencyProperty DragZProperty = DependencyProperty.Register("DragZ", typeof(bool), typeof(InteractionHandle3D),
        new UIPropertyMetadata(true));

    public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register("IsSelected", typeof(bool), typeof(InteractionHandle3D),
        new UIPropertyMetadata(false));

    public static readonly DependencyProperty MaterialProperty = DependencyProperty.Register("Material", typeof(HelixToolkit.Wpf.SharpDX.Material), typeof(InteractionHandle3D),
        new UIPropertyMetadata(OnMaterialChanged));

    /// <summary>
    /// A single 0.1-unit cube mesh is shared by all four nodes, so the move handler treats a hit on
    /// any node as a hit on this instance.
    /// </summary>
    public Geometry3D Geometry;

    /// <summary>
    /// The corners run counter-clockwise from the bottom-left, and node i sits between corner i and
    /// corner i + 1.
    /// </summary>
    private Vector3[] boundPoints = new Vector3[4]
    {
            new Vector3(-1, -1, 0),
            new Vector3(1, -1, 0),
            new Vector3(1, 1, 0),
            new Vector3(-1, 1, 0)
    };

    private DraggableGeometryModel3D[] nodeRepList = new DraggableGeometryModel3D[4];

    public InteractionHandle3D(Viewport3DX viewport = null)
    {
        MeshBuilder meshBuilder = new MeshBuilder();
        meshBuilder.AddBox(new Vector3(0, 0, 0), 0.1f, 0.1f, 0.1f);
        Geometry = meshBuilder.ToMeshGeometry3D();

        if (viewport != null)
        {
            viewport.MouseMove3D += ViewportMouseMove3D;
        }

        Material = new DiffuseMaterial() { DiffuseColor = new Color4(0, 0, 1, 1) };

        for (int i = 0; i < 4; i++)
        {
            // This places node 0 at (0,-1), node 1 at (1,0), node 2 at (0,1) and node 3 at (-1,0),
            // all at z 0.
            var translate3D = 0.5 * (boundPoints[i] + boundPoints[(i + 1) % 4]).ToVector3D();

            // Odd nodes (the left and right edges) drag only in X, and even nodes (the bottom and
            // top) drag only in Y. Each node gets its own MatrixTransform3D, which the move
            // handler casts back to.
            nodeRepList[i] = new DraggableGeometryModel3D()
            {
                Material = Material,
                Geometry = Geometry,
                Transform = new MatrixTransform3D(translate3D.Translate3D()),
                DragZ = false,
                DragX = i % 2 == 1,
                DragY = (i & 1) == 0
            };

            Children.Add(nodeRepList[i]);
        }
    }

    private void ViewportMouseMove3D(object sender, RoutedEventArgs args)
    {
        bool isLeftMouseButtonPressed = WinAPIUtils.IsLeftMouseButtonPressed();

        // Runs only while the left button is down and the hit is on the shared mesh, which matches
        // any of the four nodes.
        if (isLeftMouseButtonPressed
            && args is MouseMove3DEventArgs mouse3DEventArgs
            && mouse3DEventArgs.HitTestResult != null
            && mouse3DEventArgs.HitTestResult.Geometry == Geometry)
        {
            ViewportMouseMove3D(sender);
        }
    }

    private void ViewportMouseMove3D(object sender)
    {
        // For example, dragging node 1 to x = 3 gives centers (0,-1), (3,0), (0,1) and (-1,0), so
        // the box spans X -1..3 and Y -1..1.
        boundPoints = nodeRepList.Select(n => n.Center()).ToArray();
        var bbox = BoundingBox.FromPoints(boundPoints);
        // The corners are rewritten in their original order (min-min, max-min, max-max, min-max),
        // and Z keeps the value taken from each center.
        boundPoints[0].X = bbox.Minimum.X;
        boundPoints[1].X = bbox.Maximum.X;
        boundPoints[2].X = bbox.Maximum.X;
        boundPoints[3].X = bbox.Minimum.X;
        boundPoints[0].Y = bbox.Minimum.Y;
        boundPoints[1].Y = bbox.Minimum.Y;
        boundPoints[2].Y = bbox.Maximum.Y;
        boundPoints[3].Y = bbox.Maximum.Y;

        // Continuing the example, nodes 0 and 2 move to x = 1 and stay centred on the widened
        // bottom and top edges, while node 1 stays at (3,0).
        for (int i = 0; i < 4; ++i)
        {
            ((MatrixTransform3D)nodeRepList[i].Transform).Matrix = (0.5 * (boundPoints[i] + boundPoints[(i + 1) % 4]).ToVector3D()).Translate3D();
        }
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
        get { return (bool)GetValue(IsSelectedProperty); }
        set { SetValue(IsSelectedProperty, value); }
    }

    public HelixToolkit.Wpf.SharpDX.Material Material
    {
        get { return (HelixToolkit.Wpf.SharpDX.Material)GetValue(MaterialProperty); }
        set { SetValue(MaterialProperty, value); }
    }
}
