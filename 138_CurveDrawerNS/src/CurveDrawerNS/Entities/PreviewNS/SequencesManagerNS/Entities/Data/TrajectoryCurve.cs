/*
 * Holds one curve of a trajectory with its own identifier, the vertex points bound to it, its
 * start and end stations and its position in a sequence; Clone gives a deep copy that keeps the
 * same identifier.
 */
using CurveDrawerNS.Entities.CurveElementManagerNS;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace CurveDrawerNS.Entities.PreviewNS.SequencesManagerNS.Entities.Data
{
    public class TrajectoryCurve
    {
        public TrajectoryCurve() { }

        public TrajectoryCurve(Curve curve)
        {
            Guid = System.Guid.NewGuid();
            Curve = curve;
        }

        /// <summary>
        /// A null element leaves Curve null, but a new identifier is still made.
        /// </summary>
        public TrajectoryCurve(EnvCurveElement curveElement) 
        {
            Guid = System.Guid.NewGuid();
            Curve = curveElement?.OriginalCurve;
        }


        public System.Guid Guid { get; set; }

        public Curve Curve { get; set; }

        /// <summary>
        /// Starts empty rather than null, so Clone can map the points without a check.
        /// </summary>
        public List<VertexPoint> BoundVertexPoints { get; set; } = new List<VertexPoint>();

        public double StartStation { get; set; } = 0;

        public double EndStation { get; set; } = 0;

        /// <summary>
        /// Starts at -1 until a caller assigns a position.
        /// </summary>
        public int Index { get; set; } = -1;


        public TrajectoryCurve Clone()
        {
            var clone = new TrajectoryCurve()
            {
                Guid = this.Guid,
                Curve = this.Curve?.Clone(),
                BoundVertexPoints = this.BoundVertexPoints.Select(p => p.Clone()).ToList(),
                StartStation = this.StartStation,
                EndStation = this.EndStation,
                Index = this.Index,
            };
            return clone;
        }
    }
}
