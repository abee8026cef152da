/*
 * A pair of values held in readonly fields, with value equality. Two pairs are equal when both
 * components match under their types' default comparers, and the hash code combines the same two
 * component hashes, so equal pairs hash alike.
 */
using System.Collections.Generic;
using System.Diagnostics;

internal sealed class Pair<T0, T1>
{
[DebuggerBrowsable(DebuggerBrowsableState.Never)]
private readonly T0 firstValue;

[DebuggerBrowsable(DebuggerBrowsableState.Never)]
private readonly T1 secondValue;

[DebuggerHidden]
public Pair(T0 first, T1 second)
{
	firstValue = first;
	secondValue = second;
}

public T0 GetFirst()
{
	return firstValue;
}

public T1 GetSecond()
{
	return secondValue;
}

[DebuggerHidden]
public override bool Equals(object obj)
{
	if (this == obj)
	{
		return true;
	}
	if (obj is Pair<T0, T1> other)
	{
		return EqualityComparer<T0>.Default.Equals(firstValue, other.firstValue) && EqualityComparer<T1>.Default.Equals(secondValue, other.secondValue);
	}
	return false;
}

[DebuggerHidden]
public override int GetHashCode()
{
	return (-192790464 + EqualityComparer<T0>.Default.GetHashCode(firstValue)) * -1521134295 + EqualityComparer<T1>.Default.GetHashCode(secondValue);
}

[DebuggerHidden]
public override string ToString()
{
	string format = StringLookup.Get(726361659);
	object[] args = new object[2]
	{
		firstValue?.ToString(),
		secondValue?.ToString()
	};
	return string.Format(null, format, args);
}
}
