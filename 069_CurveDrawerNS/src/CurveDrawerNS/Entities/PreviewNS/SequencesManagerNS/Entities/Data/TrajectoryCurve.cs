/*
 * A Revit curve with a Guid identity, start and end stations, an index, and the vertex points
 * bound to it. Index starts at -1 until assigned. Clone produces a copy that keeps the identity
 * but has its own curve and vertex points.
 */
using Autodesk.Revit.DB;
using CurveDrawerNS.Entities.CurveElementManagerNS;
using System;
using System.Linq;

namespace CurveDrawerNS.Entities.PreviewNS.SequencesManagerNS.Entities.Data
{
    public class TrajectoryCurve
    {
        private Guid _guid;
        private Curve _curve;
        private System.Collections.Generic.List<VertexPoint> _boundVertexPoints = new System.Collections.Generic.List<VertexPoint>();

        private double _startStation;
        private double _endStation;
        private int _index = -1;

        /// <summary>
        /// This constructor assigns no Guid or curve; Clone relies on it and fills every property
        /// itself.
        /// </summary>
        public TrajectoryCurve()
        {
        }
        public TrajectoryCurve(Curve curve)
        {
            Guid = Guid.NewGuid();
            Curve = curve;
        }
        /// <summary>
        /// A null curveElement leaves Curve null instead of throwing.
        /// </summary>
        public TrajectoryCurve(EnvCurveElement curveElement)
        {
            Guid = Guid.NewGuid();
            Curve = curveElement?.OriginalCurve;
        }

        public Guid Guid { get => _guid; set => _guid = value; }
        public Curve Curve { get => _curve; set => _curve = value; }
        public System.Collections.Generic.List<VertexPoint> BoundVertexPoints
        {
            get => _boundVertexPoints;
            set => _boundVertexPoints = value;
        }
        public double StartStation
        {
            get => _startStation;
            set => _startStation = value;
        }
        public double EndStation
        {
            get => _endStation;
            set => _endStation = value;
        }

        public int Index
        {
            get => _index;
            set => _index = value;
        }

        /// <summary>
        /// The clone keeps the same Guid, so it counts as the same trajectory curve. The curve and
        /// each vertex point are cloned, and those points keep their Guids too, so editing the
        /// clone's points leaves the original unchanged. BoundVertexPoints must not be null here,
        /// because it is enumerated.
        /// </summary>
        public TrajectoryCurve Clone()
        {
            var innerCurve = new TrajectoryCurve
            {
                Guid = this.Guid,
                Curve = this.Curve?.Clone(),
                BoundVertexPoints = this.BoundVertexPoints
                    .Select(vp => vp.Clone())
                    .ToList(),
                StartStation = this.StartStation,
                EndStation = this.EndStation,
                Index = this.Index
            };

            return innerCurve;
        }
    }
}
