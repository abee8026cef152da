/*
 * Describes one vertex of a polyline together with its two neighbours, stores the direction
 * vectors into and out of the vertex, and classifies the turn made there. The directions are fixed
 * at construction, while the incoming and outgoing lines start null and are attached later through
 * the setters.
 */
using System;
using ResultingSurfaceIoC.Entities.LineNS;
using ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names
#pragma warning disable 1591

internal sealed class CornerJoint
{
  private readonly EnvPoint myPreviousPoint;
  private readonly EnvPoint myNextPoint;
  private readonly EnvPoint myVertex;
  private readonly EnvPoint myIncomingDirection;
  private readonly EnvPoint myOutgoingDirection;
  private IRevitLine myIncomingLine;
  private IRevitLine myOutgoingLine;

  public CornerJoint(EnvPoint fVertex, EnvPoint fPreviousPoint, EnvPoint fNextPoint)
  {
    myVertex = fVertex;
    myIncomingDirection = new GeometryHelpers().EnvPointWithElevation(fVertex - fPreviousPoint, 0d);
    myOutgoingDirection = new GeometryHelpers().EnvPointWithElevation(fNextPoint - fVertex, 0d);
    myPreviousPoint = fPreviousPoint;
    myNextPoint = fNextPoint;
  }

  public EnvPoint GetVertex()
  {
    return myVertex;
  }

  public EnvPoint GetIncomingDirection()
  {
    return myIncomingDirection;
  }

  public EnvPoint GetOutgoingDirection()
  {
    return myOutgoingDirection;
  }

  public IRevitLine GetIncomingLine()
  {
    return myIncomingLine;
  }

  public void SetIncomingLine(IRevitLine fLine)
  {
    myIncomingLine = fLine;
  }

  public IRevitLine GetOutgoingLine()
  {
    return myOutgoingLine;
  }

  public void SetOutgoingLine(IRevitLine fLine)
  {
    myOutgoingLine = fLine;
  }

  /// <summary>
  /// The cross product of the two directions decides the turn side, and a zero-length cross product
  /// means the directions are collinear.
  /// </summary>
  public CornerType ClassifyCorner()
  {
    EnvPoint normal = GetIncomingDirection().CrossProduct(GetOutgoingDirection());
    if (normal.IsZeroLength())
    {
      return CornerType.Straight;
    }
    // Any non-zero normal other than -Z counts as Left; for example, incoming (1,0,0) and outgoing
    // (0,1,0) give +Z.
    if (!normal.Normalize().IsAlmostEqualTo(EnvPoint.BasisZ.Negate()))
    {
      return CornerType.Left;
    }
    // Only turns whose normal is -Z reach this check. A cosine within 0.05 of 1 counts as Straight
    // and anything else as Right; for example, (1,0,0) then (0,-1,0) gives cosine 0, so the result
    // is Right.
    if (Math.Abs(GetIncomingDirection().DotProduct(GetOutgoingDirection()) / (GetIncomingDirection().GetLength() * GetOutgoingDirection().GetLength()) - 1d) < 0.05)
    {
      return CornerType.Straight;
    }
    return CornerType.Right;
  }

  /// <summary>
  /// Swapping the neighbours reverses both directions, and the attached lines are not carried over
  /// to the new joint.
  /// </summary>
  public CornerJoint Reverse()
  {
    return new CornerJoint(GetVertex(), myNextPoint, myPreviousPoint);
  }
}
