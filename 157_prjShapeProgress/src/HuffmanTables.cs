/*
 * Builds the Huffman tables and trees for DEFLATE: static tables map match lengths and distances
 * to symbols and extra bits, and fixed literal/length and distance entries are filled in. Routines
 * turn symbol frequencies into capped code-length arrays (LimitLengths), turn length arrays into
 * SymbolCode entries (FromLengths via AssignCodes), and turn entries into decoding trees
 * (BuildTrees). RunLengthEncode and GetRepeatExtraBits compress a length sequence with symbols 16,
 * 17 and 18. The static constructor fills the extra-bit tables and fixed entries before it builds
 * FixedTrees from them, so that order must be kept.
 */
using System;
using System.Linq;

internal sealed class HuffmanTables
{
    internal static SymbolCode[] FixedLiteralCodes;
    internal static SymbolCode[] FixedDistanceCodes;
    internal static TreePair FixedTrees;
    /// <summary>
    /// Order in which DEFLATE sends the 19 code-length code lengths.
    /// </summary>
    internal static readonly int[] CodeLengthOrder = new int[]
	{
		16,
		17,
		18,
		0,
		8,
		7,
		9,
		6,
		10,
		5,
		11,
		4,
		12,
		3,
		13,
		2,
		14,
		1,
		15
	};
    /// <summary>
    /// Smallest match length for each length symbol 257..285; GetLengthInfo binary-searches it, so
    /// it must stay ascending.
    /// </summary>
    internal static readonly int[] LengthBase = new int[]
	{
		3,
		4,
		5,
		6,
		7,
		8,
		9,
		10,
		11,
		13,
		15,
		17,
		19,
		23,
		27,
		31,
		35,
		43,
		51,
		59,
		67,
		83,
		99,
		115,
		131,
		163,
		195,
		227,
		258
	};
    internal static readonly int[] LengthExtraBits;
    /// <summary>
    /// Smallest distance for each distance symbol 0..29; it must stay ascending for the binary
    /// search in GetDistanceInfo.
    /// </summary>
    internal static readonly int[] DistanceBase = new int[]
	{
		1,
		2,
		3,
		4,
		5,
		7,
		9,
		13,
		17,
		25,
		33,
		49,
		65,
		97,
		129,
		193,
		257,
		385,
		513,
		769,
		1025,
		1537,
		2049,
		3073,
		4097,
		6145,
		8193,
		12289,
		16385,
		24577
	};
    internal static readonly int[] DistanceExtraBits;

	static HuffmanTables()
	{
		HuffmanTables.LengthExtraBits = new int[29];
		int extraBits = 0;
		// Indices 0..7 stay 0, and the loop stops before index 28 (length 258), which also stays
		// 0; from 8 the count rises every four entries, so 8..11 get 1 and 24..27 get 5.
		for (int i = 8; i < 28; i++)
		{
			if (i % 4 == 0)
			{
				extraBits++;
			}
			HuffmanTables.LengthExtraBits[i] = extraBits;
		}

		HuffmanTables.DistanceExtraBits = new int[30];
		extraBits = 0;
		// Indices 0..3 stay 0; from 4 the count rises every two entries, so index 13 gets 5 and
		// indices 28..29 get 13.
		for (int i = 4; i < 30; i++)
		{
			if (i % 2 == 0)
			{
				extraBits++;
			}
			HuffmanTables.DistanceExtraBits[i] = extraBits;
		}

		HuffmanTables.FixedLiteralCodes = new SymbolCode[288];
		HuffmanTables.FixedDistanceCodes = new SymbolCode[32];
		// The four ranges follow DEFLATE's fixed literal/length assignment: pr is 8, 9, 7 and 8,
		// and pq starts at 48, 400, 0 and 192 and rises by one per symbol.
		for (int i = 0; i <= 143; i++)
		{
			HuffmanTables.FixedLiteralCodes[i].pq = 48 + i;
			HuffmanTables.FixedLiteralCodes[i].pr = 8;
		}
		for (int i = 144; i <= 255; i++)
		{
			HuffmanTables.FixedLiteralCodes[i].pq = 400 + i - 144;
			HuffmanTables.FixedLiteralCodes[i].pr = 9;
		}
		for (int i = 256; i <= 279; i++)
		{
			HuffmanTables.FixedLiteralCodes[i].pq = i - 256;
			HuffmanTables.FixedLiteralCodes[i].pr = 7;
		}
		for (int i = 280; i <= 287; i++)
		{
			HuffmanTables.FixedLiteralCodes[i].pq = 192 + i - 280;
			HuffmanTables.FixedLiteralCodes[i].pr = 8;
		}
		for (int i = 0; i <= 31; i++)
		{
			HuffmanTables.FixedDistanceCodes[i].pq = i;
			HuffmanTables.FixedDistanceCodes[i].pr = 5;
		}
		// Needs both fixed tables filled first; a static constructor runs once, before any static
		// member is used.
		HuffmanTables.FixedTrees = HuffmanTables.BuildTrees(HuffmanTables.FixedLiteralCodes, HuffmanTables.FixedDistanceCodes);
	}

    /// <summary>
    /// Assumes weights is at least as long as values; any extra weights are ignored.
    /// </summary>
    internal static int DotProduct(int[] values, int[] weights)
	{
		int sum = 0;
		for (int i = 0; i < values.Length; i++)
		{
			sum += values[i] * weights[i];
		}
		return sum;
	}

    /// <summary>
    /// Weights each count by the pr of the fixed entry at the same index, so literalCounts can have
    /// at most 288 entries and distanceCounts at most 32.
    /// </summary>
    internal static int ComputeBitCost(int[] literalCounts, int[] distanceCounts)
	{
		int cost = 0;
		for (int i = 0; i < literalCounts.Length; i++)
		{
			cost += literalCounts[i] * HuffmanTables.FixedLiteralCodes[i].pr;
		}
		for (int i = 0; i < distanceCounts.Length; i++)
		{
			cost += distanceCounts[i] * HuffmanTables.FixedDistanceCodes[i].pr;
		}
		return cost;
	}

    internal static SymbolCode[] FromLengths(int[] lengths)
	{
		SymbolCode[] array = new SymbolCode[lengths.Length];
		for (int i = 0; i < lengths.Length; i++)
		{
			array[i].pr = lengths[i];
		}
		HuffmanTables.AssignCodes(array);
		return array;
	}

    /// <summary>
    /// Assigns pq canonically from pr: entries with the same pr get consecutive pq values in index
    /// order, and each pr value starts where the previous one ended, doubled. Example: pr [2,1,3,3]
    /// gives starting values 0, 2 and 6 for pr 1..3, so pq is [2,0,6,7].
    /// </summary>
    internal static void AssignCodes(SymbolCode[] codes)
	{
		// Reads codes[0], so the array must not be empty.
		int maxLength = codes[0].pr;
		for (int i = 1; i < codes.Length; i++)
		{
			if (maxLength < codes[i].pr)
			{
				maxLength = codes[i].pr;
			}
		}

		int[] lengthCounts = new int[maxLength + 1];
		for (int i = 0; i < codes.Length; i++)
		{
			lengthCounts[codes[i].pr]++;
		}

		int[] nextCode = new int[maxLength + 1];
		int code = 0;
		// Entries with pr 0 get no pq, so they must not raise the first starting value.
		lengthCounts[0] = 0;
		for (int bits = 1; bits <= maxLength; bits++)
		{
			// Parsed as (code + count) << 1, because + binds tighter than <<.
			code = code + lengthCounts[bits - 1] << 1;
			nextCode[bits] = code;
		}

		for (int i = 0; i < codes.Length; i++)
		{
			int length = codes[i].pr;
			if (length != 0)
			{
				codes[i].pq = nextCode[length];
				nextCode[length]++;
			}
		}
	}

    internal static TreePair BuildTrees(SymbolCode[] literals, SymbolCode[] distances)
	{
		return new TreePair
		{
			Literals = HuffmanTables.BuildTree(literals),
			Distances = HuffmanTables.BuildTree(distances)
		};
	}
	
	/// <summary>
	/// Only entries with pr above 0 enter the tree, and each keeps its array index as its Symbol.
	/// </summary>
	internal static HuffmanTree BuildTree(SymbolCode[] codes)
	{
		HuffmanTables.SymbolEntry[] array = new HuffmanTables.SymbolEntry[codes.Length];
		int count = 0;
		for (int i = 0; i < codes.Length; i++)
		{
			if (codes[i].pr > 0)
			{
				HuffmanTables.SymbolEntry entry = default(HuffmanTables.SymbolEntry);
				entry.Code = codes[i];
				entry.Symbol = (ushort)i;
				array[count++] = entry;
			}
		}
		return HuffmanTables.BuildNode(array, count, 0, 0);
	}

    /// <summary>
    /// Splits the entries under prefix by their bit at this depth, reading pq from the top down. An
    /// entry whose pr equals depth and whose pq equals prefix makes this node a leaf, and a leaf
    /// gets no children.
    /// </summary>
    private static HuffmanTree BuildNode(HuffmanTables.SymbolEntry[] entries, int count, int prefix, int depth)
	{
		HuffmanTables.SymbolEntry[] left = new HuffmanTables.SymbolEntry[count];
		HuffmanTables.SymbolEntry[] right = new HuffmanTables.SymbolEntry[count];
		HuffmanTree node = new HuffmanTree();
		node.IsLeaf = false;
		int rightCount = 0;
		int leftCount = 0;
		for (int i = 0; i < count; i++)
		{
			HuffmanTables.SymbolEntry item = entries[i];
			if (item.Code.pr == depth && item.Code.pq == prefix)
			{
				node.IsLeaf = true;
				node.Symbol = item.Symbol;
				continue;
			}
			// Shifts so that bit number depth, counted from the top of a pr-bit pq, lands at the
			// bottom; a 1 goes right and a 0 goes left.
			if ((item.Code.pq >> item.Code.pr - depth - 1 & 1) != 0)
			{
				right[rightCount++] = item;
			}
			else
			{
				left[leftCount++] = item;
			}
		}
		if (!node.IsLeaf)
		{
			if (leftCount > 0)
			{
				node.Left = HuffmanTables.BuildNode(left, leftCount, prefix << 1, depth + 1);
			}
			if (rightCount > 0)
			{
				node.Right = HuffmanTables.BuildNode(right, rightCount, prefix << 1 | 1, depth + 1);
			}
		}
		return node;
	}

    internal static void GetLengthCode(int symbol, out int baseLength, out int extraBits)
	{
		// symbol must be 257..285, because it indexes both tables from 0.
		baseLength = HuffmanTables.LengthBase[symbol - 257];
		extraBits = HuffmanTables.LengthExtraBits[symbol - 257];
	}

    internal static void GetLengthInfo(int length, out int symbol, out int extraValue, out int extraBits)
	{
		// An exact hit returns its index; otherwise ~index is the insertion point, and one less is
		// the largest base not above length. Example: 12 lies between 11 (index 8) and 13, giving
		// symbol 265, extraValue 1 and 1 extra bit. length must be 3..258, since below 3 the index
		// becomes -1.
		int index = Array.BinarySearch<int>(HuffmanTables.LengthBase, length);
		if (index < 0)
		{
			index = ~index - 1;
		}
		symbol = index + 257;
		extraValue = length - HuffmanTables.LengthBase[index];
		extraBits = HuffmanTables.LengthExtraBits[index];
	}

    internal static void GetDistanceInfo(int distance, out int symbol, out int extraValue, out int extraBits)
	{
		// Same search as in GetLengthInfo. Example: 100 lies between 97 (index 13) and 129, giving
		// symbol 13, extraValue 3 and 5 extra bits.
		int index = Array.BinarySearch<int>(HuffmanTables.DistanceBase, distance);
		if (index < 0)
		{
			index = ~index - 1;
		}
		symbol = index;
		extraValue = distance - HuffmanTables.DistanceBase[index];
		extraBits = HuffmanTables.DistanceExtraBits[index];
	}

    internal static int[] LimitLengths(int[] frequencies, int maxLength)
	{
		return HuffmanTables.LengthLimiter.ComputeLengths(frequencies, maxLength);
	}

    internal static int[] LimitLengthsToFifteen(int[] frequencies)
	{
		return HuffmanTables.LengthLimiter.ComputeLengths(frequencies, 15);
	}

    /// <summary>
    /// Number of bits for the value that RunLengthEncode writes after symbols 16, 17 and 18.
    /// </summary>
    internal static int GetRepeatExtraBits(int symbol)
	{
		switch (symbol)
		{
		case 16:
			return 2;
		case 17:
			return 3;
		case 18:
			return 7;
		default:
			return 0;
		}
	}

    /// <summary>
    /// The output holds symbols and their repeat values in one array, and each 16, 17 or 18 is
    /// followed by its value. Example: [5,5,5,5,5] gives [5,16,1].
    /// </summary>
    internal static int[] RunLengthEncode(int[] lengths, int offset, int count)
	{
		IntList result = new IntList();
		int i = 0;
		while (i < count)
		{
			if (lengths[offset + i] == 0)
			{
				int run = 0;
				do
				{
					run++;
				}
				while (i + run < count && run < 138 && lengths[offset + i + run] == 0);

				// One or two zeros are written as plain zeros; runs of 3..10 use 17 with run-3,
				// and runs of 11..138 use 18 with run-11.
				if (run < 3)
				{
					if (run >= 1)
					{
						result.Add(0);
					}
					if (run >= 2)
					{
						result.Add(0);
					}
				}
				else if (run < 11)
				{
					result.Add(17);
					result.Add(run - 3);
				}
				else
				{
					result.Add(18);
					result.Add(run - 11);
				}
				i += run;
			}
			else
			{
				int value = lengths[offset + i++];
				result.Add(value);
				// Counts repeats of the value just written, up to 6; if there are fewer than 3,
				// they are left unconsumed and written on later passes.
				int repeat = 0;
				while (i + repeat < count && repeat < 6 && lengths[offset + i + repeat] == value)
				{
					repeat++;
				}
				if (repeat >= 3)
				{
					result.Add(16);
					result.Add(repeat - 3);
					i += repeat;
				}
			}
		}
		return result.ToArray();
	}

	public HuffmanTables()
	{
	}

	private sealed class LengthLimiter
	{
		/// <summary>
		/// Sorts frequencies ascending while carrying the original indices along, drops the zero
		/// entries, computes lengths for the rest and scatters them back, so zero frequencies get
		/// length 0. A single used symbol gets length 1, because package-merge needs at least two.
		/// </summary>
		internal static int[] ComputeLengths(int[] frequencies, int maxLength)
		{
			int[] indices = new int[frequencies.Length];
			int[] sorted = new int[frequencies.Length];
			for (int i = 0; i < indices.Length; i++)
			{
				indices[i] = i;
			}
			Array.Copy(frequencies, sorted, frequencies.Length);
			Array.Sort<int, int>(sorted, indices);

			int zeros = 0;
			while (zeros < sorted.Length && sorted[zeros] == 0)
			{
				zeros++;
			}

			int[] nonZero = new int[sorted.Length - zeros];
			Array.Copy(sorted, zeros, nonZero, 0, nonZero.Length);
			int[] lengths;
			if (nonZero.Length == 0)
			{
				lengths = new int[0];
			}
			else if (nonZero.Length == 1)
			{
				lengths = new int[]
				{
					1
				};
			}
			else
			{
				lengths = HuffmanTables.LengthLimiter.PackageMerge(nonZero, maxLength);
			}

			int[] result = new int[frequencies.Length];
			for (int i = 0; i < lengths.Length; i++)
			{
				// lengths is in sorted order, so entry i belongs to sorted position i + zeros.
				result[indices[i + zeros]] = lengths[i];
			}
			return result;
		}

		/// <summary>
		/// Expects ascending weights. Level 0 is the weights, and each higher level merges the
		/// weights with pair sums (packages) from the level below. Backtracking takes 2(n-1) items
		/// from the top level; each item equal to the next weight adds one to that symbol's length,
		/// and the packages taken set how many items to take one level down. Example: weights
		/// [1,2,3] with maxLength 2 give levels [1,2,3] and [1,2,3,3], so lengths are [2,2,1].
		/// </summary>
		private static int[] PackageMerge(int[] weights, int maxLength)
		{
			int symbolCount = weights.Length;
			int[][] levels = new int[maxLength][];
			levels[0] = weights;
			int[] packages = new int[weights.Length / 2];
			for (int i = 0; i < packages.Length; i++)
			{
				packages[i] = weights[i * 2] + weights[i * 2 + 1];
			}

			for (int level = 1; level < maxLength; level++)
			{
				int[] merged = HuffmanTables.LengthLimiter.Merge(packages, weights);
				levels[level] = merged;
				packages = new int[merged.Length / 2];
				for (int i = 0; i < packages.Length; i++)
				{
					packages[i] = merged[i * 2] + merged[i * 2 + 1];
				}
			}

			int[] lengths = new int[symbolCount];
			int take = symbolCount - 1;
			for (int level = maxLength - 1; level >= 0; level--)
			{
				int[] current = levels[level];
				int packageCount = 0;
				int symbol = 0;
				for (int k = 0; k < take * 2; k++)
				{
					// Matches items to symbols by value in weight order; this depends on Merge
					// placing an original weight before a package of equal value.
					if (symbol < weights.Length && weights[symbol] == current[k])
					{
						lengths[symbol]++;
						symbol++;
					}
					else
					{
						packageCount++;
					}
				}
				take = packageCount;
			}
			return lengths;
		}

		/// <summary>
		/// On ties it takes from second, which is where PackageMerge passes the original weights.
		/// </summary>
		private static int[] Merge(int[] first, int[] second)
		{
			int i = 0;
			int j = 0;
			int k = 0;
			int[] result = new int[first.Length + second.Length];
			while (i < first.Length && j < second.Length)
			{
				if (first[i] < second[j])
				{
					result[k++] = first[i++];
				}
				else
				{
					result[k++] = second[j++];
				}
			}
			while (i < first.Length)
			{
				result[k++] = first[i++];
			}
			while (j < second.Length)
			{
				result[k++] = second[j++];
			}
			return result;
		}
	}
	
	/// <summary>
	/// Pairs an entry with its index in the source array, which becomes the leaf's Symbol.
	/// </summary>
	private struct SymbolEntry
	{
		internal SymbolCode Code;
		internal ushort Symbol;
	}
}
