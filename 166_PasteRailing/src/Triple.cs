/*
 * Immutable three-value holder with value equality. Equals compares each element with the default
 * EqualityComparer for its type. GetHashCode combines the same three element hashes, so triples
 * that compare equal also hash alike and can serve as grouping or dictionary keys.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

internal sealed class Triple<T0, T1, T2>
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly T0 first;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly T1 second;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly T2 third;

	[DebuggerHidden]
	public Triple(T0 first, T1 second, T2 third)
	{
		this.first = first;
		this.second = second;
		this.third = third;
	}

	public T0 GetFirst()
	{
		return this.first;
	}

	public T1 GetSecond()
	{
		return this.second;
	}

	public T2 GetThird()
	{
		return this.third;
	}

	[DebuggerHidden]
	public override bool Equals(object obj)
	{
		Triple<T0, T1, T2> other = obj as Triple<T0, T1, T2>;
		// The same reference short-circuits to true; a null or differently typed obj fails the as
		// cast and gives false.
		return this == other || other != null && EqualityComparer<T0>.Default.Equals(this.first, other.first) && EqualityComparer<T1>.Default.Equals(this.second, other.second) && EqualityComparer<T2>.Default.Equals(this.third, other.third);
	}

	[DebuggerHidden]
	public override int GetHashCode()
	{
		// Starts from a seed and multiplies by a constant before each element hash is added; in
		// the default unchecked context overflow wraps instead of throwing.
		return ((2142112229 + EqualityComparer<T0>.Default.GetHashCode(this.first)) * -1521134295 + EqualityComparer<T1>.Default.GetHashCode(this.second)) * -1521134295 + EqualityComparer<T2>.Default.GetHashCode(this.third);
	}

	[DebuggerHidden]
	public override string ToString()
	{
		// The three values are passed, in order, as format arguments to a format string taken from
		// StringTable.
		return string.Format(null, StringTable.ik(1298266407), new object[]
		{
			this.first,
			this.second,
			this.third
		});
	}
}
