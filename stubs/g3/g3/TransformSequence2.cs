// Stand-in for geometry3Sharp (g3): moves, turns and scalings of the plane, applied in the order added.
using System;
using System.Collections.Generic;

namespace g3
{
    public class TransformSequence2 : ITransform2
    {
        private readonly List<Func<Vector2d, bool, Vector2d>> _steps = new List<Func<Vector2d, bool, Vector2d>>();

        /// <summary>Turns counterclockwise by the angle about the origin given.</summary>
        public TransformSequence2 RotationRad(double angle, Vector2d aroundPt)
        {
            double cos = Math.Cos(angle), sin = Math.Sin(angle);
            _steps.Add((v, isPoint) =>
            {
                var d = isPoint ? v - aroundPt : v;
                var r = new Vector2d(d.x * cos - d.y * sin, d.x * sin + d.y * cos);
                return isPoint ? r + aroundPt : r;
            });
            return this;
        }

        public TransformSequence2 RotationRad(double angle) => RotationRad(angle, Vector2d.Zero);

        /// <summary>Scales each axis about the origin.</summary>
        public TransformSequence2 Scale(Vector2d s)
        {
            _steps.Add((v, isPoint) => new Vector2d(v.x * s.x, v.y * s.y));
            return this;
        }

        public Vector2d TransformP(Vector2d p)
        {
            foreach (var step in _steps)
                p = step(p, true);
            return p;
        }

        public Vector2d TransformV(Vector2d v)
        {
            foreach (var step in _steps)
                v = step(v, false);
            return v;
        }

        public TransformSequence2 Translation(Vector2d dv)
        {
            _steps.Add((v, isPoint) => isPoint ? v + dv : v);
            return this;
        }
    }
}
