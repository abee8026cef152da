/*
 * Stores three items immutably and compares them by value. Two triples are equal when each
 * position compares equal under its type's default comparer. The hash combines the three item
 * hashes in order, so swapping items generally changes it.
 */
using System.Collections.Generic;

internal sealed class Triple<T0, T1, T2>
{
	[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	private readonly T0 first;

	[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	private readonly T1 second;

	[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	private readonly T2 third;

	[global::System.Diagnostics.DebuggerHidden]
	public Triple(T0 item, T1 item2, T2 item3)
	{
		first = item;
		second = item2;
		third = item3;
	}

	public T0 GetFirst()
	{
		return first;
	}

	public T1 GetSecond()
	{
		return second;
	}

	public T2 GetThird()
	{
		return third;
	}

	[global::System.Diagnostics.DebuggerHidden]
	public override bool Equals(object obj)
	{
		Triple<T0, T1, T2> other = obj as Triple<T0, T1, T2>;
		return ReferenceEquals(this, other) || (other != null && EqualityComparer<T0>.Default.Equals(first, other.first) && EqualityComparer<T1>.Default.Equals(second, other.second) && EqualityComparer<T2>.Default.Equals(third, other.third));
	}

	[global::System.Diagnostics.DebuggerHidden]
	public override int GetHashCode()
	{
		// The hashes are folded left to right, each step multiplying the running value and adding
		// the next hash. Arithmetic is unchecked by default, so overflow wraps rather than throws.
		return ((2142112229 + EqualityComparer<T0>.Default.GetHashCode(first)) * -1521134295 + EqualityComparer<T1>.Default.GetHashCode(second)) * -1521134295 + EqualityComparer<T2>.Default.GetHashCode(third);
	}

	[global::System.Diagnostics.DebuggerHidden]
	public override string ToString()
	{
		// A null item prints as empty text; for example, items 1, null and "a" give "1, , a".
		return string.Format(null, "{0}, {1}, {2}", (first != null) ? first.ToString() : null, (second != null) ? second.ToString() : null, (third != null) ? third.ToString() : null);
	}
}
