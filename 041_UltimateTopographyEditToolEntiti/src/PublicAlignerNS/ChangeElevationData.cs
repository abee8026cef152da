/*
 * Holds one vertex's current position and its target elevation. SetOffset shifts the target,
 * IsElevationExist reports whether the target differs from the current Z by more than the
 * configured tolerance, and GetFinalPoint keeps X and Y at the target height.
 */
using Autodesk.Revit.DB;
using System;

namespace UltimateTopographyEditTool.Entities.PublicAlignerNS;

internal class ChangeElevationData
{
    public XYZ CurrentPoint { get; }
    public int VertexId { get; }
    public double NewElevation { get; private set; }

    public ChangeElevationData(int vertexId, XYZ currentPoint, double newElevation)
    {
        VertexId = vertexId;
        NewElevation = newElevation;
        CurrentPoint = currentPoint;
    }

    public void SetOffset(double offset) 
        => NewElevation += offset;

    public bool IsElevationExist()
        => Math.Abs(CurrentPoint.Z - NewElevation) > UserConfigFile.GetValue<double>(UserConfigFile.DoubleTolerance);

    public XYZ GetFinalPoint()
        => new XYZ(CurrentPoint.X, CurrentPoint.Y, NewElevation);
}
