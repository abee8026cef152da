/*
 * Describes one vertex's planned move: its current position, its target Z (which SetOffset can
 * shift), and its id. GetFinalPoint combines them.
 */
using Autodesk.Revit.DB;
using System;

namespace UltimateTopographyEditTool.Entities.PublicAlignerNS
{
    internal class ChangeElevationData
    {
        public XYZ CurrentPoint { get; }
        public double NewElevation { get; private set; }
        public int VertexId { get; }

        public ChangeElevationData(int vertexId, XYZ currentPoint, double newElevation)
        {
            this.VertexId = vertexId;
            this.CurrentPoint = currentPoint;
            this.NewElevation = newElevation;
        }

        public void SetOffset(double offset)
        {
            NewElevation += offset;
        }

        public bool IsElevationExist()
        {
            // A change counts only if it differs from the current Z by more than 1e-6.
            return Math.Abs(CurrentPoint.Z - NewElevation) > .000001;
        }

        public XYZ GetFinalPoint()
        {
            return new XYZ(CurrentPoint.X,CurrentPoint.Y,NewElevation);
        }
    }
}
