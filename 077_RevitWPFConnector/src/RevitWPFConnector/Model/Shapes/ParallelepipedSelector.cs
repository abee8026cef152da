#region Using Directives

using Autodesk.Revit.UI;
using HelixToolkit.Wpf.SharpDX;
using RevitWPFConnector.Common.Data;
using RevitWPFConnector.Common.Extensions;
using RevitWPFConnector.Common.UITools;
using RevitWPFConnector.Model.Common;
using RevitWPFConnector.Model.Common.Templates;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using BoundingBoxXYZ = Autodesk.Revit.DB.BoundingBoxXYZ;
using GeometryModel3D = HelixToolkit.Wpf.SharpDX.GeometryModel3D;
using View3D = Autodesk.Revit.DB.View3D;
using XYZ = Autodesk.Revit.DB.XYZ;

#endregion

namespace RevitWPFConnector.Model.Shapes;

/// <summary>
///   This class is used to a create parallelepiped using handles.
/// </summary>
public class ParallelepipedSelector : RevitWPFConnectorShape
{
  #region Fields and Private Properties

  /// <summary>
  ///   Revit UIDocument.
  /// </summary>
  private UIDocument uiDocument;

  /// <summary>
  ///   The bounding box of the shape.
  /// </summary>
  private SharpDX.BoundingBox boundingBox;

  /// <summary>
  ///   The wires of this parallelepiped representation.
  /// </summary>
  private LineGeometryModel3D wires = new()
  {
    Color = Colors.Blue,
    Thickness = 0.35,
    IsHitTestVisible = false
  };

  /// <summary>
  ///   The minimum distance handle from the opposite one.
  /// </summary>
  private float minHandleDistance = 0.01f;

  /// <summary>
  ///   The tolerance for an handle to be considered to be orthogonal to the camera view direction.
  /// </summary>
  private float orthogonalTolerance = 0.005f;

  /// <summary>
  ///   The handles of this parallelepiped representation.
  /// </summary>
  private List<(HandleAlignment Alignment, HandleArrow ShapeHandle)> handles = new();

  #endregion

  #region Constructors

  /// <summary>
  ///   Creates a new representation of a basic parallelepiped using the given bounding box.
  /// </summary>
  /// <param name="uidoc">The Revit UIDocument to be used to get the current view orientation. Could be null.</param>
  /// <param name="bbox">The bounding box to create the parallelepiped from.</param>
  public ParallelepipedSelector(UIDocument uidoc, BoundingBoxXYZ bbox)
  {
    uiDocument = uidoc;

    boundingBox = new SharpDX.BoundingBox(bbox.Min.ToVector3(), bbox.Max.ToVector3());

    var center = (boundingBox.Minimum + boundingBox.Maximum) / 2;

    var point = center.Flat(boundingBox.Minimum.Z);
    handles.Add((HandleAlignment.Bottom, new HandleArrow(point, DragAxis.Z, null)));

    point = center.Flat(boundingBox.Maximum.Z);
    handles.Add((HandleAlignment.Top, new HandleArrow(point, DragAxis.Z, null)));

    point = new SharpDX.Vector3(center.X, boundingBox.Minimum.Y, center.Z);
    handles.Add((HandleAlignment.Left, new HandleArrow(point, DragAxis.Y, null)));

    point = new SharpDX.Vector3(center.X, boundingBox.Maximum.Y, center.Z);
    handles.Add((HandleAlignment.Right, new HandleArrow(point, DragAxis.Y, null)));

    point = new SharpDX.Vector3(boundingBox.Minimum.X, center.Y, center.Z);
    handles.Add((HandleAlignment.Front, new HandleArrow(point, DragAxis.X, null)));

    point = new SharpDX.Vector3(boundingBox.Maximum.X, center.Y, center.Z);
    handles.Add((HandleAlignment.Back, new HandleArrow(point, DragAxis.X, null)));

    SetBoundingBox();
  }

  #endregion

  /// <summary>
  ///   Gets the bounding box of this parallelepiped representation.
  /// </summary>
  /// <returns>The bounding box as a BoundingBoxXYZ Revit structure.</returns>
  public BoundingBoxXYZ GetResult()
  {
    // Min and Max swap X and Y when going back to Revit coordinates, so the shape's X holds the
    // model's Y and the reverse. Any change to the axes used by the handles or by the ToVector3
    // conversion has to keep these two lines in step.
    var min = new XYZ(boundingBox.Minimum.Y, boundingBox.Minimum.X, boundingBox.Minimum.Z);
    var max = new XYZ(boundingBox.Maximum.Y, boundingBox.Maximum.X, boundingBox.Maximum.Z);

    return new BoundingBoxXYZ
    {
      Min = min,
      Max = max
    };
  }

  #region Private Methods

  /// <summary>
  ///   Generates the wires geometry of this representation using the bounding box.
  /// </summary>
  private void SetBoundingBox()
  {
    wires.Geometry = LineBuilder.GenerateBoundingBox(boundingBox);
  }

  /// <summary>
  ///   Creates a new bounding box from the handle that have been moved.
  /// </summary>
  /// <param name="moved">The handle that have been moved.</param>
  private void SetBoundingBox(DraggableBillboardTextModel3D moved)
  {
    // The handle list is a list of value tuples, so a miss returns the default tuple with a null
    // ShapeHandle. That null is the not-found check below.
    var hndl = handles.FirstOrDefault(h => h.ShapeHandle.Handle == moved);

    if (hndl.ShapeHandle == null)
    {
      return;
    }

    switch (hndl.Alignment)
    {
      // A drag is applied only while the moved handle stays at least minHandleDistance (0.01) from
      // the opposite face. With Max.Z = 3, a Bottom handle at Z = 2.995 is ignored and the box
      // keeps its last valid size.
      case HandleAlignment.Bottom when Math.Abs(boundingBox.Maximum.Z - moved.BoundsWithTransform.Center.Z) >= minHandleDistance:
        SetBoundingBox(boundingBox.Minimum.Flat(moved.BoundsWithTransform.Center.Z), boundingBox.Maximum);

        // The handle's drag range is clamped after the box is updated, so it uses the new opposite
        // face. With Max.Z = 3, the Bottom handle can reach at most 2.99, which keeps the box from
        // collapsing or inverting.
        hndl.ShapeHandle.Handle.MaxZ = boundingBox.Maximum.Z - minHandleDistance;
        break;
      case HandleAlignment.Top when Math.Abs(moved.BoundsWithTransform.Center.Z - boundingBox.Minimum.Z) >= minHandleDistance:
        SetBoundingBox(boundingBox.Minimum, boundingBox.Maximum.Flat(moved.BoundsWithTransform.Center.Z));

        hndl.ShapeHandle.Handle.MinZ = boundingBox.Minimum.Z + minHandleDistance;
        break;
      case HandleAlignment.Left when Math.Abs(boundingBox.Maximum.Y - moved.BoundsWithTransform.Center.Y) >= minHandleDistance:
        SetBoundingBox(new SharpDX.Vector3(boundingBox.Minimum.X, moved.BoundsWithTransform.Center.Y, boundingBox.Minimum.Z), boundingBox.Maximum);

        hndl.ShapeHandle.Handle.MaxY = boundingBox.Maximum.Y - minHandleDistance;
        break;
      case HandleAlignment.Right when Math.Abs(moved.BoundsWithTransform.Center.Y - boundingBox.Minimum.Y) >= minHandleDistance:
        SetBoundingBox(boundingBox.Minimum, new SharpDX.Vector3(boundingBox.Maximum.X, moved.BoundsWithTransform.Center.Y, boundingBox.Maximum.Z));

        hndl.ShapeHandle.Handle.MinY = boundingBox.Minimum.Y + minHandleDistance;
        break;
      case HandleAlignment.Front when Math.Abs(boundingBox.Maximum.X - moved.BoundsWithTransform.Center.X) >= minHandleDistance:
        SetBoundingBox(new SharpDX.Vector3(moved.BoundsWithTransform.Center.X, boundingBox.Minimum.Y, boundingBox.Minimum.Z), boundingBox.Maximum);

        hndl.ShapeHandle.Handle.MaxX = boundingBox.Maximum.X - minHandleDistance;
        break;
      case HandleAlignment.Back when Math.Abs(moved.BoundsWithTransform.Center.X - boundingBox.Minimum.X) >= minHandleDistance:
        SetBoundingBox(boundingBox.Minimum, new SharpDX.Vector3(moved.BoundsWithTransform.Center.X, boundingBox.Maximum.Y, boundingBox.Maximum.Z));

        hndl.ShapeHandle.Handle.MinX = boundingBox.Minimum.X + minHandleDistance;
        break;
    }
  }

  /// <summary>
  ///   Initializes the position of handles using the current bounding box.
  /// </summary>
  private void MoveHandles()
  {
    var center = (boundingBox.Minimum + boundingBox.Maximum) / 2;

    foreach (var (alignment, shpHndl) in handles)
    {
      var point = new SharpDX.Vector3();

      switch (alignment)
      {
        case HandleAlignment.Bottom: point = center.Flat(boundingBox.Minimum.Z); break;
        case HandleAlignment.Top: point = center.Flat(boundingBox.Maximum.Z); break;
        case HandleAlignment.Left: point = new SharpDX.Vector3(center.X, boundingBox.Minimum.Y, center.Z); break;
        case HandleAlignment.Right: point = new SharpDX.Vector3(center.X, boundingBox.Maximum.Y, center.Z); break;
        case HandleAlignment.Front: point = new SharpDX.Vector3(boundingBox.Minimum.X, center.Y, center.Z); break;
        case HandleAlignment.Back: point = new SharpDX.Vector3(boundingBox.Maximum.X, center.Y, center.Z); break;
        // The default branch skips unknown alignments, so their handles are left where they are
        // and are not moved to the origin.
        default: continue;
      }

      // The offset is measured from the handle's current transformed centre, so the new
      // translation is stacked on top of the existing transform and is not an absolute position.
      // Each call therefore makes the transform chain one group deeper.
      var trsfOffset = point - shpHndl.Handle.BoundsWithTransform.Center;

      var group = new Transform3DGroup();

      if (shpHndl.Handle.Transform != null)
      {
        group.Children.Add(shpHndl.Handle.Transform);
      }

      group.Children.Add(new TranslateTransform3D(trsfOffset.ToVector3D()));

      shpHndl.Handle.Transform = group;
    }
  }

  /// <summary>
  ///   Sets the bounding box using two points.
  /// </summary>
  /// <param name="ptA">The first point.</param>
  /// <param name="ptB">The second point.</param>
  private void SetBoundingBox(SharpDX.Vector3 ptA, SharpDX.Vector3 ptB)
  {
    // The corners are sorted per axis, so the box stays valid even if a handle's centre passes the
    // opposite face between two checks.
    var minX = ptA.X < ptB.X ? ptA.X : ptB.X;
    var minY = ptA.Y < ptB.Y ? ptA.Y : ptB.Y;
    var minZ = ptA.Z < ptB.Z ? ptA.Z : ptB.Z;

    var maxX = ptA.X > ptB.X ? ptA.X : ptB.X;
    var maxY = ptA.Y > ptB.Y ? ptA.Y : ptB.Y;
    var maxZ = ptA.Z > ptB.Z ? ptA.Z : ptB.Z;

    boundingBox = new SharpDX.BoundingBox(new SharpDX.Vector3(minX, minY, minZ), new SharpDX.Vector3(maxX, maxY, maxZ));
  }

  /// <summary>
  ///   Gets the list of handles that hold the given function and that are contained in the list of handles to be kept.
  /// </summary>
  /// <param name="dotProductFunction">The function to be checked.</param>
  /// <param name="handlesToKeep">The list of handles to keep.</param>
  /// <returns>The enumerable of the typed handles.</returns>
  private IEnumerable<HandleArrow> RulesHandles(Func<Vector3D, double> dotProductFunction, IEnumerable<HandleAlignment> handlesToKeep)
  {
    var rules = handles.Where(h => handlesToKeep.Contains(h.Alignment));

    var lookDir = Viewport.Camera.LookDirection;

    lookDir.Normalize();

    var dotResult = dotProductFunction.Invoke(lookDir);

    // A face handle is hidden when the camera looks along its drag axis to within
    // orthogonalTolerance, in either direction (dot close to +1 or -1). The look direction is
    // normalised first, so its length does not affect the result.
    if (Math.Abs(1 - dotResult) <= orthogonalTolerance ||
      Math.Abs(-1 - dotResult) <= orthogonalTolerance)
    {
      foreach (var rule in rules)
      {
        if (!rule.Item2.Handle.Visibility.Equals(Visibility.Hidden))
        {
          rule.Item2.Handle.Visibility = Visibility.Hidden;
        }
      }
    }
    else
    {
      foreach (var rule in rules)
      {
        if (!rule.Item2.Handle.Visibility.Equals(Visibility.Visible))
        {
          rule.Item2.Handle.Visibility = Visibility.Visible;
        }
      }
    }

    // This sequence is lazy and is filtered again each time the caller enumerates it. It depends
    // on the handles list not changing in between.
    var returnedRules = rules.Select((h) => h.Item2);

    return returnedRules;
  }

  /// <summary>
  ///   Sets the top and bottom handles visibility.
  /// </summary>
  private void SetTopBottomHandles()
  {
    RulesHandles((v) => v.Z, new[] { HandleAlignment.Bottom, HandleAlignment.Top });
  }

  /// <summary>
  ///   Sets the left and right handles angle if it is necessary.
  /// </summary>
  private void SetRightLeftHandles()
  {
    var rotationAngle = 0.0f;

    var camDir = Viewport.Camera.LookDirection;

    camDir.Normalize();

    rotationAngle = 0.0f;

    // Rounding to 6 digits before comparing to 1.0 treats an almost-vertical camera as straight
    // top or bottom. In that case the angle cannot come from X/Y, because Atan2(0, 0) gives no
    // useful direction.
    var zVal = Math.Abs(Math.Round(camDir.Z, 6));

    if (zVal.Equals(1.0))
    {
      // A null UIDocument, which the constructor accepts, falls through to the default angle.
      if (uiDocument?.ActiveGraphicalView is View3D view)
      {
        var xUpDirVal = Math.Abs(Math.Round(view.GetOrientation().UpDirection.X, 6));

        // For a plan view, the billboard angle comes from the orientation of the Revit view. If
        // the view's up direction lies along X, the Left/Right handles need no rotation, otherwise
        // they are turned by 90°. The Front/Back handles use the opposite rule.
        rotationAngle = xUpDirVal.Equals(1.0) ? 0.0f : (float)(Math.PI / 2);
      }
      else
      {
        rotationAngle = (float)(Math.PI / 2);
      }
    }
    else
    {
      // The angle is the camera heading in the XY plane, negated and measured from Y. For example,
      // a camera direction of (1, 1, -1) gives -π/4.
      rotationAngle = -(float)Math.Atan2(camDir.X, camDir.Y);
    }

    foreach (var rule in RulesHandles((v) => v.Y, new[] { HandleAlignment.Left, HandleAlignment.Right }))
    {
      ((BillboardSingleImage3D)((GeometryModel3D)rule.Handle).Geometry).Angle = rotationAngle;
    }
  }

  /// <summary>
  ///   Sets the front and back handles angle if it is necessary.
  /// </summary>
  private void SetBackFrontHandles()
  {
    var rotationAngle = 0.0f;

    var camDir = Viewport.Camera.LookDirection;

    camDir.Normalize();

    rotationAngle = 0.0f;

    var zVal = Math.Abs(Math.Round(camDir.Z, 6));

    if (zVal.Equals(1.0))
    {
      if (uiDocument?.ActiveGraphicalView is View3D view)
      {
        var xUpDirVal = Math.Abs(Math.Round(view.GetOrientation().UpDirection.X, 6));

        rotationAngle = xUpDirVal.Equals(1.0) ? (float)(Math.PI / 2) : 0.0f;
      }
      else
      {
        rotationAngle = 0.0f;
      }
    }
    else
    {
      // The angle is measured from X without negation, so the Front/Back arrows stay at a right
      // angle to the Left/Right ones for the same camera.
      rotationAngle = (float)Math.Atan2(camDir.Y, camDir.X);
    }

    foreach (var rule in RulesHandles((v) => v.X, new[] { HandleAlignment.Front, HandleAlignment.Back }))
    {
      ((BillboardSingleImage3D)((GeometryModel3D)rule.Handle).Geometry).Angle = rotationAngle;
    }
  }
  #endregion

  #region Viewport Methods

  /// <summary>
  ///   Updates the coordinates of the wires and the handles while the mouse is moving.
  /// </summary>
  /// <param name="sender">The sender object.</param>
  /// <param name="args">The two dimensional mouse event.</param>
  public override void ViewportMouseMove3D(object sender, RoutedEventArgs args)
  {
    var viewport = (Viewport3DX)sender;

    var currentEvArg = args as MouseMove3DEventArgs;

    DraggableBillboardTextModel3D moved = null;

    if (currentEvArg == null || currentEvArg.HitTestResult == null || currentEvArg.HitTestResult.ModelHit == null)
    {
      // This fallback hit test runs when the event carries no hit. It reads currentEvArg.Position,
      // so it assumes the event is a MouseMove3DEventArgs.
      var evResults = viewport.FindHits(currentEvArg.Position);

      if (!evResults.Any(r => r.ModelHit != null))
      {
        return;
      }

      // If the first model hit is not a DraggableBillboardTextModel3D, for example when the
      // pointer is over another model in the viewport, moved is null and the event is ignored.
      moved = evResults.FirstOrDefault(r => r.ModelHit != null).ModelHit as DraggableBillboardTextModel3D;

      if (moved == null)
      {
        return;
      }
    }
    else
    {
      moved = currentEvArg.HitTestResult.ModelHit as DraggableBillboardTextModel3D;
    }

    if (moved == null)
    {
      return;
    }

    if (WinAPIUtils.IsLeftMouseButtonPressed())
    {
      Cursor.Current = Cursors.SizeNS;

      // Handles that belong to other shapes in the same viewport are ignored, so only this
      // selector's box is resized.
      if (!handles.Any(w => w.ShapeHandle.Handle == moved))
      {
        return;
      }

      SetBoundingBox(moved);
      SetBoundingBox();
    }
  }

  /// <summary>
  ///   Updates the coordinates of the wires and the handles when the mouse button is released.
  /// </summary>
  /// <param name="sender">The sender object.</param>
  /// <param name="args">The two dimensional routed event.</param>
  public override void ViewportMouseUp3D(object sender, RoutedEventArgs args)
  {
    var viewport = (Viewport3DX)sender;

    // Mouse-up events that do not land on a draggable handle are dropped before anything else, so
    // the fallback hit test below never runs.
    if (args is not MouseUp3DEventArgs eventArgs || eventArgs.HitTestResult == null ||
      eventArgs.HitTestResult.ModelHit is not DraggableBillboardTextModel3D)
    {
      return;
    }

    DraggableBillboardTextModel3D moved = null;

    if (eventArgs.HitTestResult == null || eventArgs.HitTestResult.ModelHit == null)
    {
      var evResults = viewport.FindHits(eventArgs.Position);

      if (!evResults.Any(r => r.ModelHit != null))
      {
        return;
      }

      moved = (DraggableBillboardTextModel3D)evResults.FirstOrDefault(r => r.ModelHit != null).ModelHit;

      if (moved == null)
      {
        return;
      }
    }
    else
    {
      moved = (DraggableBillboardTextModel3D)eventArgs.HitTestResult.ModelHit;
    }

    if (moved == null)
    {
      return;
    }

    SetBoundingBox(moved);
    SetBoundingBox();

    // The handles are re-centred only on release, not during the drag. This keeps the handle being
    // dragged from jumping under the cursor while it moves.
    MoveHandles();
  }

  /// <summary>
  ///   Updates the coordinates of the wires, the handles and the elements visibility when the camera has changed.
  /// </summary>
  /// <param name="sender">The sender object.</param>
  /// <param name="args">The two dimensional routed event.</param>
  public override void ViewportCameraChanged(object sender, RoutedEventArgs args)
  {
    var viewport = (Viewport3DX)sender;

    if (viewport == null)
    {
      return;
    }

    // All three handle pairs are refreshed on every camera change, so their visibility and
    // billboard angles keep up with orbiting.
    SetBackFrontHandles();
    SetRightLeftHandles();
    SetTopBottomHandles();
  }

  #endregion

  /// <summary>
  ///   Gets the elements that create this representation.
  /// </summary>
  /// <returns>The group model</returns>
  public override GroupModel3D GetShapeElements()
  {
    var returnedGroup = new GroupModel3D();

    returnedGroup.Children.Add(wires);
    handles.ForEach((h) => returnedGroup.Children.Add(h.ShapeHandle.Handle));

    // GroupModel is replaced each time this method is called, so only the latest returned group is
    // tracked.
    GroupModel = returnedGroup;

    return returnedGroup;
  }
}
