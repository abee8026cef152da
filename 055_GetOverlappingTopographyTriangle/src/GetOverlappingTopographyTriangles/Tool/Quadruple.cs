using System.Collections.Generic;

namespace GetOverlappingTopographyTriangles.Tool
{
    /// <summary>
    /// Immutable four-value holder with value equality, usable as a grouping or dictionary key.
    /// </summary>
    internal sealed class Quadruple<T0, T1, T2, T3>
    {
        private readonly T0 first;
        private readonly T1 second;
        private readonly T2 third;
        private readonly T3 fourth;

        public Quadruple(T0 item, T1 item2, T2 item3, T3 item4)
        {
            first = item;
            second = item2;
            third = item3;
            fourth = item4;
        }

        public override bool Equals(object obj) =>
            obj is Quadruple<T0, T1, T2, T3> other
            && EqualityComparer<T0>.Default.Equals(first, other.first)
            && EqualityComparer<T1>.Default.Equals(second, other.second)
            && EqualityComparer<T2>.Default.Equals(third, other.third)
            && EqualityComparer<T3>.Default.Equals(fourth, other.fourth);

        public override int GetHashCode()
        {
            unchecked
            {
                int hash = EqualityComparer<T0>.Default.GetHashCode(first);
                hash = hash * 31 + EqualityComparer<T1>.Default.GetHashCode(second);
                hash = hash * 31 + EqualityComparer<T2>.Default.GetHashCode(third);
                return hash * 31 + EqualityComparer<T3>.Default.GetHashCode(fourth);
            }
        }
    }
}
