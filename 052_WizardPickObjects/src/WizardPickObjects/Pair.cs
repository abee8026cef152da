/*
 * Holds two values that cannot change after construction and compares pairs by value. Two pairs
 * are equal when both components match under their default equality comparers. The hash mixes both
 * component hashes, so equal pairs always hash alike.
 */
using System.Collections.Generic;

namespace WizardPickObjects
{
    sealed class Pair<T0, T1>
    {
        public T0 GetFirst() => this.first;

        public T1 GetSecond() => this.second;

        [System.Diagnostics.DebuggerHidden]
        public override bool Equals(object obj) => this == obj ||
                obj is Pair<T0, T1> other && EqualityComparer<T0>.Default.Equals(this.first, other.first) &&
                    EqualityComparer<T1>.Default.Equals(this.second, other.second);

        [System.Diagnostics.DebuggerHidden]
        public override int GetHashCode() =>
                (-681951851 + EqualityComparer<T0>.Default.GetHashCode(this.first)) * -1521134295 +
                EqualityComparer<T1>.Default.GetHashCode(this.second);

        [System.Diagnostics.DebuggerHidden]
        public override string ToString() => $"{this.first} {this.second}";

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly T0 first;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly T1 second;

        [System.Diagnostics.DebuggerHidden]
        public Pair(T0 t0, T1 t1)
        {
            this.first = t0;
            this.second = t1;
        }
    }
}
