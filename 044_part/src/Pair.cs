/*
 * Immutable pair of two values with value equality: two pairs are equal when both components match
 * under their types' default comparers, and the hash mixes both component hashes so that equal
 * pairs hash alike.
 */
using System.Collections.Generic;
using System.Diagnostics;

internal sealed class Pair<T0, T1>
{
	[DebuggerHidden]

	public Pair(T0 item1, T1 item2)
	{
		this.first = item1;
		this.second = item2;
	}

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]

	private readonly T0 first;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]

	private readonly T1 second;

	public T0 GetFirst()
	{
		return this.first;
	}

	public T1 GetSecond()
	{
		return this.second;
	}

	[DebuggerHidden]

	public override bool Equals(object obj)
	{
		Pair<T0, T1> pair = obj as Pair<T0, T1>;
		// A null or differently typed argument makes the as-cast null and the result false; the
		// same instance is equal without comparing its components.
		return this == pair || (pair != null && EqualityComparer<T0>.Default.Equals(this.first, pair.first) && EqualityComparer<T1>.Default.Equals(this.second, pair.second));
	}

	[DebuggerHidden]

	public override int GetHashCode()
	{
		return (-681951851 + EqualityComparer<T0>.Default.GetHashCode(this.first)) * -1521134295 + EqualityComparer<T1>.Default.GetHashCode(this.second);
	}

	[DebuggerHidden]

	public override string ToString()
	{
		string format = StringDecoder.aza(117546138);
		object[] array = new object[2];
		object[] array2 = array;
		int num = 0;
		T0 t = this.first;
		// A null component is passed as null, which string.Format renders as empty text.
		array2[num] = ((t != null) ? t.ToString() : null);
		object[] array3 = array;
		int num2 = 1;
		T1 t2 = this.second;
		array3[num2] = ((t2 != null) ? t2.ToString() : null);
		return string.Format(null, format, array);
	}
}
