// Stand-in for the host (Revit API): a 2D point or vector on a surface, computed for real.
using System;

namespace Autodesk.Revit.DB
{
    public class UV
    {
        public UV() { }

        public UV(double u, double v)
        {
            U = u;
            V = v;
        }

        public UV Add(UV source) => this + source;

        public double DistanceTo(UV source) => Math.Sqrt((U - source.U) * (U - source.U) + (V - source.V) * (V - source.V));

        public double GetLength() => Math.Sqrt(U * U + V * V);

        public bool IsAlmostEqualTo(UV source) => DistanceTo(source) <= 1e-9;

        public UV Multiply(double value) => this * value;

        /// <summary>The 2D cross product (U1·V2 − V1·U2): positive when the other turns left of this.</summary>
        public double CrossProduct(UV source) => U * source.V - V * source.U;

        public double DotProduct(UV source) => U * source.U + V * source.V;

        public double U { get; }

        public double V { get; }

        public static UV Zero => new UV(0, 0);

        public static UV operator +(UV left, UV right) => new UV(left.U + right.U, left.V + right.V);

        public static UV operator -(UV left, UV right) => new UV(left.U - right.U, left.V - right.V);

        public static UV operator *(UV left, double value) => new UV(left.U * value, left.V * value);

        public static UV operator *(double value, UV right) => right * value;

        public static UV operator /(UV left, double value) => new UV(left.U / value, left.V / value);
    }
}
