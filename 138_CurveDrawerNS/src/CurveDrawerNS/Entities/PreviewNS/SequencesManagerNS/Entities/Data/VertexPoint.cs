/*
 * A point of a trajectory with an identifier, a position, a station and a normalized parameter;
 * the setters replace the position with a new XYZ that changes only the coordinates asked for, and
 * Clone copies all four values, keeping the identifier.
 */
using Autodesk.Revit.DB;

namespace CurveDrawerNS.Entities.PreviewNS.SequencesManagerNS.Entities.Data
{
    public class VertexPoint
    {
        public VertexPoint(XYZ position) 
        {
            Guid = System.Guid.NewGuid();
            Position = position;
        }


        public System.Guid Guid { get; set; }

        public XYZ Position { get; set; }


        public double Station { get; set; } = 0;

        public double NormalizedParameter { get; set; } = 0;


        public void SetPosition(XYZ position) 
        {
            Position = position;
        }

        public void SetPositionXY(double X, double Y) 
        {
            // XYZ cannot be changed in place, so a new one is built that keeps the old Z; Position
            // must already be set.
            Position = new XYZ(X, Y, Position.Z);
        }

        public void SetElevation(double Z) 
        {
            Position = new XYZ(Position.X, Position.Y, Z);
        }

        public VertexPoint Clone() 
        {
            var clone = new VertexPoint(this.Position)
            {
                Guid = this.Guid,
                Station = this.Station,
                NormalizedParameter = this.NormalizedParameter,
            };
            return clone;
        }
    }
}
