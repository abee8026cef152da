/*
 * Moves triangle corners around a corner joint where an incoming line meets an outgoing line.
 * Write stores the session in a field that the three procedures read, then runs them in the fixed
 * order 1, 2, 3. Each procedure takes a source point from a line added to the session and computes
 * a target point near the joint vertex. It then substitutes the target for the source in every
 * valid triangle that hba returns for the outgoing line. Each procedure returns early when its
 * line or source point is null.
 */
using ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal sealed class TrianglePointAdjuster : IElementWriter
{
    private IElementSession _linePointProviderFromRevitLineCreator;

    public void Write(CornerJoint joint, SurfaceSelection selection, IElementSession session)
    {
        // Replaced on every call, so the procedures always use the session passed to this call.
        _linePointProviderFromRevitLineCreator = session;
        MakeProcedure1(joint, selection);
        MakeProcedure2(joint, selection);
        MakeProcedure3(joint, selection);
    }

    private void MakeProcedure3(CornerJoint joint, SurfaceSelection selection)
    {
        var sourceLine = joint.GetIncomingLine();
        if (sourceLine == null)
        {
            return;
        }

        var pointSource = _linePointProviderFromRevitLineCreator.AddLine(sourceLine).emi();
        if (pointSource == null)
        {
            return;
        }
        // Offsets the vertex by 5/30 along the negated plan perpendicular, opposite to the
        // direction procedure 1 steps along. For example, vertex (0, 0, 5) with direction (1, 0,
        // 0) gives about (0, -0.167, 5).
        var innerPoint = joint.GetVertex() + EnvPoint.BasisZ.CrossProduct(joint.GetOutgoingDirection()).Normalize().Negate() * (5.0 /30.0);
        foreach (var triangle in _linePointProviderFromRevitLineCreator.AddLine(joint.GetOutgoingLine()).hba())
        {
            if (!triangle.IsValid())
            {
                continue;
            }
            triangle.SubstitutePoint(innerPoint, pointSource);
        }
    }

    private void MakeProcedure2(CornerJoint joint, SurfaceSelection selection)
    {
        var sourceLine = joint.GetOutgoingLine();
        if (sourceLine == null)
        {
            return;
        }

        // The height gap from the vertex to the selection's upper bound is passed to ComputeSlope.
        var lineDistanceOffset = selection.GetUpperBound() - joint.GetVertex().Z;
        var userOffset = selection.GetSettings().ComputeSlope(lineDistanceOffset);
        var sourcePoint = _linePointProviderFromRevitLineCreator.AddLine(joint.GetIncomingLine()).emh();
        if (sourcePoint == null)
        {
            return;
        }
        var destinationPoint = joint.GetVertex() + EnvPoint.BasisZ.CrossProduct(joint.GetOutgoingDirection()).Normalize() * selection.GetSettings().HorizontalOffset;
        var horizontalOffset = EnvPoint.BasisZ.CrossProduct(joint.GetOutgoingDirection().Normalize()).Normalize();
        // destinationPoint is the point procedure 1 computes; destination then steps a further
        // userOffset along the same unit perpendicular.
        var destination = destinationPoint + horizontalOffset * userOffset;
        // The height is replaced by the upper bound. For example, vertex (0, 0, 5), direction (1,
        // 0, 0), HorizontalOffset 2, a ComputeSlope result of 1 and upper bound 8 give (0, 3, 8).
        var newPoint = new EnvPoint(destination.X, destination.Y, selection.GetUpperBound());
        foreach (var triangle in _linePointProviderFromRevitLineCreator.AddLine(sourceLine).hba())
        {
            if (!triangle.IsValid())
            {
                continue;
            }
            triangle.SubstitutePoint(newPoint, sourcePoint);
        }
    }

    private void MakeProcedure1(CornerJoint joint, SurfaceSelection selection)
    {
        var sourceLine = joint.GetIncomingLine();
        if (sourceLine == null)
        {
            return;
        }

        var sourcePoint = _linePointProviderFromRevitLineCreator.AddLine(sourceLine).haz();
        if (sourcePoint == null)
        {
            return;
        }

        // BasisZ crossed with the outgoing direction is its left-hand perpendicular in plan. For
        // example, direction (1, 0, 0), vertex (0, 0, 5) and HorizontalOffset 2 give (0, 2, 5),
        // keeping the vertex height.
        var destination = joint.GetVertex() + EnvPoint.BasisZ.CrossProduct(joint.GetOutgoingDirection()).Normalize() * selection.GetSettings().HorizontalOffset;
        foreach (var triangle in _linePointProviderFromRevitLineCreator.AddLine(joint.GetOutgoingLine()).hba())
        {
            // Invalid triangles are skipped and keep their points.
            if (!triangle.IsValid())
            {
                continue;
            }

            triangle.SubstitutePoint(destination, sourcePoint);
        }
    }
}
