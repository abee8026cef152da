/*
 * A point with a Guid identity, a position, a station and a normalized parameter. The Set methods
 * replace Position with a new XYZ that keeps the untouched coordinates. For example,
 * SetElevation(5) on (1, 2, 3) gives (1, 2, 5).
 */
using Autodesk.Revit.DB;
using System;

namespace CurveDrawerNS.Entities.PreviewNS.SequencesManagerNS.Entities.Data
{
    public class VertexPoint
    {

        /// <summary>
        /// Each new point gets a fresh Guid. Clone overwrites it to keep the original's identity.
        /// </summary>
        public VertexPoint(XYZ position)
        {
            Guid = Guid.NewGuid();
            Position = position;
        }

        private Guid _guid;
        private XYZ _position;
        private double _station;
        private double _normalizedParameter;

        public Guid Guid { get => _guid; set => _guid = value; }

        public XYZ Position
        {
            get => _position;
            set => _position = value;
        }

        public double Station
        {
            get => _station;
            set => _station = value;
        }

        public double NormalizedParameter
        {
            get => _normalizedParameter;
            set => _normalizedParameter = value;
        }
        public void SetPosition(XYZ position) => Position = position;
        /// <summary>
        /// This reads Position.Z, so Position must already be set; the same holds for SetElevation.
        /// </summary>
        public void SetPositionXY(double X, double Y) => Position = new XYZ(X, Y, Position.Z);
        public void SetElevation(double Z) => Position = new XYZ(Position.X, Position.Y, Z);

        public VertexPoint Clone()
        {
            return new VertexPoint(this.Position)
            {
                Guid = this.Guid,
                Station = this.Station,
                NormalizedParameter = this.NormalizedParameter
            };
        }
    }
}
