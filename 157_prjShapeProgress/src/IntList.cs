/*
 * Growable int list that holds RunLengthEncode's output: Add appends and doubles the capacity from
 * 16 whenever it is full, and ToArray copies out the first Count values.
 */
using System;

internal class IntList
{
	private int[] items;
	private int count;
	public int Count
	{
		get
		{
			return this.count;
		}
	}

	public int this[int index]
	{
		get
		{
			return this.items[index];
		}
	}

	public IntList()
	{
		this.items = new int[16];
	}

	/// <summary>
	/// Returns the index at which the value was stored.
	/// </summary>
	public int Add(int value)
	{
		if (this.count == this.items.Length)
		{
			int[] array = new int[this.count * 2];
			Array.Copy(this.items, 0, array, 0, this.count);
			this.items = array;
		}
		this.items[this.count] = value;
		int index = this.count;
		this.count = index + 1;
		return index;
	}

	public int[] ToArray()
	{
		int[] array = new int[this.count];
		Array.Copy(this.items, 0, array, 0, this.count);
		return array;
	}
}
