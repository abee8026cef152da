/// <summary>
/// Holds Deflate's static tables and the Huffman helpers that work on them. The static constructor
/// fills the length and distance tables and the fixed literal and distance codes, then turns those
/// codes into decoding trees in FixedTables. For dynamic codes, ComputeCodeLengths or
/// ComputeLimitedLengths turn symbol frequencies into length-limited code lengths.
/// CreateCodeEntries then gives those lengths canonical codes, and BuildTables turns the codes into
/// bit-by-bit decoding trees. RunLengthEncode packs a run of code lengths into code-length symbols,
/// and GetLengthSymbol and GetDistanceSymbol map a match length or distance to its table slot.
/// </summary>
internal sealed class DeflateTables {
    internal static CodeEntry[] FixedLiteralCodes;
    internal static CodeEntry[] FixedDistanceCodes;
    internal static HuffmanTables FixedTables;
    /// <summary>
    /// The order in which code-length code lengths are stored, so the first stored length belongs
    /// to symbol 16.
    /// </summary>
    internal static readonly int[] CodeLengthOrder;
    /// <summary>
    /// LengthBase[k] is the smallest match length for length symbol 257 + k.
    /// </summary>
    internal static readonly int[] LengthBase;
    internal static readonly int[] LengthExtraBits;
    internal static readonly int[] DistanceBase;
    internal static readonly int[] DistanceExtraBits;

    static DeflateTables() {
        FixedLiteralCodes = new CodeEntry[288];
        FixedDistanceCodes = new CodeEntry[32];
        CodeLengthOrder = new int[] {
            16, 17, 18, 0, 8, 7, 9, 6, 10, 5, 11, 4, 12, 3, 13, 2, 14, 1, 15
        };
        LengthBase = new int[] {
            3, 4, 5, 6, 7, 8, 9, 10, 11, 13, 15, 17, 19, 23, 27, 31,
            35, 43, 51, 59, 67, 83, 99, 115, 131, 163, 195, 227, 258
        };
        // Entries 0 to 7 stay 0. From index 8 the count rises by one every four entries, giving 1
        // for indexes 8 to 11 up to 5 for 24 to 27, while index 28 (length 258) is left at 0.
        LengthExtraBits = new int[29];
        int extraBits = 0;
        for (int i = 8; i < 28; i++) {
            if (i % 4 == 0) {
                extraBits = extraBits + 1;
            }
            LengthExtraBits[i] = extraBits;
        }
        DistanceBase = new int[] {
            1, 2, 3, 4, 5, 7, 9, 13, 17, 25, 33, 49, 65, 97, 129, 193,
            257, 385, 513, 769, 1025, 1537, 2049, 3073, 4097, 6145, 8193, 12289, 16385, 24577
        };
        // Entries 0 to 3 stay 0. From index 4 the count rises by one every two entries, so indexes
        // 4 and 5 get 1 and indexes 28 and 29 get 13.
        DistanceExtraBits = new int[30];
        extraBits = 0;
        for (int i = 4; i < 30; i++) {
            if (i % 2 == 0) {
                extraBits = extraBits + 1;
            }
            DistanceExtraBits[i] = extraBits;
        }
        // Symbols 0 to 143 get 8-bit codes starting at 48, so symbol 0 is 00110000.
        for (int i = 0; i <= 143; i++) {
            FixedLiteralCodes[i].Code = 48 + i;
            FixedLiteralCodes[i].Length = 8;
        }
        // Symbols 144 to 255 get 9-bit codes from 400 upward, so 144 is 110010000.
        for (int i = 144; i <= 255; i++) {
            FixedLiteralCodes[i].Code = 400 + i - 144;
            FixedLiteralCodes[i].Length = 9;
        }
        // End-of-block 256 and length symbols up to 279 get the shortest codes, 7 bits starting at
        // 0.
        for (int i = 256; i <= 279; i++) {
            FixedLiteralCodes[i].Code = i - 256;
            FixedLiteralCodes[i].Length = 7;
        }
        // Symbols 280 to 287 continue the 8-bit codes at 192.
        for (int i = 280; i <= 287; i++) {
            FixedLiteralCodes[i].Code = 192 + i - 280;
            FixedLiteralCodes[i].Length = 8;
        }
        // Every distance symbol gets a flat 5-bit code equal to its own index.
        for (int i = 0; i <= 31; i++) {
            FixedDistanceCodes[i].Code = i;
            FixedDistanceCodes[i].Length = 5;
        }
        // Built last because BuildTables reads the code arrays filled above.
        FixedTables = BuildTables(FixedLiteralCodes, FixedDistanceCodes);
    }

    /// <summary>
    /// Sums a[i] * b[i] over a's length, so b must be at least as long as a.
    /// </summary>
    internal static int DotProduct(int[] a, int[] b) {
        int sum = 0;
        for (int i = 0; i < a.Length; i++) {
            sum = sum + a[i] * b[i];
        }
        return sum;
    }

    /// <summary>
    /// Gives the bits the symbol codes alone would take under the fixed code: each count times that
    /// symbol's fixed length, with extra bits left out. The arrays may hold at most 288 and 32
    /// entries.
    /// </summary>
    internal static int CalculateCost(int[] literalCounts, int[] distanceCounts) {
        int cost = 0;
        for (int i = 0; i < literalCounts.Length; i++) {
            cost = cost + literalCounts[i] * FixedLiteralCodes[i].Length;
        }
        for (int i = 0; i < distanceCounts.Length; i++) {
            cost = cost + distanceCounts[i] * FixedDistanceCodes[i].Length;
        }
        return cost;
    }

    /// <summary>
    /// Copies the lengths into fresh entries and lets AssignCodes number them. A length of 0 leaves
    /// that symbol without a code.
    /// </summary>
    internal static CodeEntry[] CreateCodeEntries(int[] lengths) {
        CodeEntry[] result = new CodeEntry[lengths.Length];
        for (int i = 0; i < lengths.Length; i++) {
            result[i].Length = lengths[i];
        }
        AssignCodes(result);
        return result;
    }

    /// <summary>
    /// Assigns canonical codes: shorter codes come first numerically, and within one length the
    /// codes rise with symbol index. It reads codes[0], so the array must not be empty.
    /// </summary>
    internal static void AssignCodes(CodeEntry[] codes) {
        int maxLength = codes[0].Length;
        for (int i = 1; i < codes.Length; i++) {
            if (maxLength < codes[i].Length) {
                maxLength = codes[i].Length;
            }
        }
        int[] lengthCounts = new int[maxLength + 1];
        for (int i = 0; i < codes.Length; i++) {
            lengthCounts[codes[i].Length]++;
        }
        int[] nextCode = new int[maxLength + 1];
        int code = 0;
        // Zero-length symbols are tallied in slot 0 but must take no code space, so that tally is
        // cleared before the first codes are derived.
        lengthCounts[0] = 0;
        // Each length's first code is the previous length's first code plus that length's count,
        // shifted left one bit. For lengths {2,1,3,3} nextCode becomes 0, 2 and 6 for lengths 1 to
        // 3, so the symbols get 10, 0, 110 and 111.
        for (int bits = 1; bits <= maxLength; bits++) {
            code = (code + lengthCounts[bits - 1]) << 1;
            nextCode[bits] = code;
        }
        for (int i = 0; i < codes.Length; i++) {
            int length = codes[i].Length;
            if (length != 0) {
                codes[i].Code = nextCode[length];
                nextCode[length]++;
            }
        }
    }

    internal static HuffmanTables BuildTables(CodeEntry[] literals, CodeEntry[] distances) {
        HuffmanTables result = new HuffmanTables();
        result.Literals = BuildTree(literals);
        result.Distances = BuildTree(distances);
        return result;
    }

    /// <summary>
    /// Keeps only symbols with a nonzero length, storing each index as its leaf symbol, and starts
    /// the build at depth 0 with an empty prefix.
    /// </summary>
    internal static TreeNode BuildTree(CodeEntry[] codes) {
        NodeEntry[] entries = new NodeEntry[codes.Length];
        int count = 0;
        for (int i = 0; i < codes.Length; i++) {
            if (codes[i].Length > 0) {
                NodeEntry entry = default(NodeEntry);
                entry.Node = codes[i];
                entry.Index = (ushort)i;
                entries[count++] = entry;
            }
        }
        return BuildNode(entries, count, 0, 0);
    }

    /// <summary>
    /// Recursively splits the entries on the bit at the current depth, counted from each code's
    /// most significant end: 0 bits go Left and 1 bits go Right. A node becomes a leaf when an
    /// entry's whole code equals the prefix, and then its remaining entries are not descended into.
    /// </summary>
    private static TreeNode BuildNode(NodeEntry[] entries, int count, int prefix, int depth) {
        NodeEntry[] zeros = new NodeEntry[count];
        NodeEntry[] ones = new NodeEntry[count];
        TreeNode result = new TreeNode();
        result.IsLeaf = false;
        int onesCount = 0, zerosCount = 0;
        for (int i = 0; i < count; i++) {
            NodeEntry entry = entries[i];
            if (entry.Node.Length == depth && entry.Node.Code == prefix) {
                result.IsLeaf = true;
                result.Symbol = entry.Index;
                continue;
            }
            // Shifting by Length - depth - 1 selects bit number depth from the top. For code 110
            // of length 3 at depth 1 this is (6 >> 1) & 1 = 1.
            if (((entry.Node.Code >> (entry.Node.Length - depth - 1)) & 1) != 0) {
                ones[onesCount++] = entry;
            }
            else {
                zeros[zerosCount++] = entry;
            }
        }
        if (!result.IsLeaf) {
            if (zerosCount > 0) {
                result.Left = BuildNode(zeros, zerosCount, prefix << 1, depth + 1);
            }
            if (onesCount > 0) {
                result.Right = BuildNode(ones, onesCount, prefix << 1 | 1, depth + 1);
            }
        }
        return result;
    }

    /// <summary>
    /// Length symbols start at 257, so the code is shifted to a zero-based index. Code 265 gives
    /// base 11 and 1 extra bit.
    /// </summary>
    internal static void GetLengthBase(int code, out int baseLength, out int extraBits) {
        baseLength = LengthBase[code - 257];
        extraBits = LengthExtraBits[code - 257];
    }

    /// <summary>
    /// Binary search finds the last LengthBase entry not above n. When n is not itself a base, ~b -
    /// 1 is the slot before the insertion point. For n = 12 the slot is 8, so code is 265, extra is
    /// 1 and start is 1.
    /// </summary>
    internal static void GetLengthSymbol(int n, out int code, out int extra, out int start) {
        int b = System.Array.BinarySearch(LengthBase, n);
        if (b < 0) {
            b = ~b - 1;
        }
        code = b + 257;
        extra = n - LengthBase[b];
        start = LengthExtraBits[b];
    }

    /// <summary>
    /// Runs the same search over DistanceBase. extra receives the slot, start the offset above that
    /// slot's base, and origCode the slot's extra-bit count. For distance 10 the slot is 6 (base
    /// 9), giving extra 6, start 1 and origCode 2.
    /// </summary>
    internal static void GetDistanceSymbol(int code, out int extra, out int start, out int origCode) {
        int c = System.Array.BinarySearch(DistanceBase, code);
        if (c < 0) {
            c = ~c - 1;
        }
        extra = c;
        start = code - DistanceBase[c];
        origCode = DistanceExtraBits[c];
    }

    /// <summary>
    /// bits is the maximum code length passed to the package-merge limiter.
    /// </summary>
    internal static int[] ComputeLimitedLengths(int[] data, int bits) {
        return LengthLimiter.ComputeLengths(data, bits);
    }

    internal static int[] ComputeCodeLengths(int[] data) {
        return LengthLimiter.ComputeLengths(data, 15);
    }

    /// <summary>
    /// Gives the extra bits after code-length symbols 16, 17 and 18, which are 2, 3 and 7. Any
    /// other value gives 0.
    /// </summary>
    internal static int GetRepeatExtraBits(int valueBits) {
        switch (valueBits - 16) {
            case 0: return 2;
            case 1: return 3;
            case 2: return 7;
            default: return 0;
        }
    }

    /// <summary>
    /// Encodes the end lengths that start at clData[start]; end is a count, not an index. Each
    /// repeat symbol is followed directly by its repeat value in the same list.
    /// </summary>
    internal static int[] RunLengthEncode(int[] clData, int start, int end) {
        IntList result = new IntList();
        int a = 0;
        while (a < end) {
            if (clData[start + a] == 0) {
                int b = 0;
                do {
                    b = b + 1;
                }
                while (a + b < end && b < 138 && clData[start + a + b] == 0);
                // Zero runs are capped at 138. Runs of 1 or 2 are written as literal zeros, 3 to
                // 10 as 17 with b - 3, and 11 to 138 as 18 with b - 11, so 20 zeros give 18, 9.
                if (b < 3) {
                    if (b >= 1) {
                        result.Add(0);
                    }
                    if (b >= 2) {
                        result.Add(0);
                    }
                }
                else if (b < 11) {
                    result.Add(17);
                    result.Add(b - 3);
                }
                else {
                    result.Add(18);
                    result.Add(b - 11);
                }
                a = a + b;
            }
            else {
                // A nonzero length is written once, and then up to 6 following copies are counted.
                // Three to six copies become 16 with i - 3, so five 5s give 5, 16, 1. Fewer copies
                // are not consumed here and are written on later passes.
                int d = clData[start + a];
                a = a + 1;
                result.Add(d);
                int i = 0;
                while (a + i < end && i < 6 && clData[start + a + i] == d) {
                    i = i + 1;
                }
                if (i >= 3) {
                    result.Add(16);
                    result.Add(i - 3);
                    a = a + i;
                }
            }
        }
        return result.ToArray();
    }

    private sealed class LengthLimiter {
        /// <summary>
        /// Sorts the frequencies ascending while carrying the original indexes, drops the zeros and
        /// computes lengths for the rest. Zero-frequency symbols end with length 0, and a lone used
        /// symbol gets length 1.
        /// </summary>
        internal static int[] ComputeLengths(int[] a, int i) {
            int[] length = new int[a.Length];
            int[] result = new int[a.Length];
            for (int j = 0; j < length.Length; j++) {
                length[j] = j;
            }
            System.Array.Copy(a, result, a.Length);
            System.Array.Sort(result, length);
            int first = 0;
            while (first < result.Length && result[first] == 0) {
                first = first + 1;
            }
            int[] codeVals = new int[result.Length - first];
            System.Array.Copy(result, first, codeVals, 0, codeVals.Length);
            int[] lengths;
            if (codeVals.Length == 0) {
                lengths = new int[0];
            }
            else if (codeVals.Length == 1) {
                lengths = new int[] {
                              1
                          };
            }
            else {
                lengths = PackageMerge(codeVals, i);
            }
            int[] mscl = new int[a.Length];
            for (int j = 0; j < lengths.Length; j++) {
                // length[j + first] is the original symbol of the j-th nonzero sorted weight.
                mscl[length[j + first]] = lengths[j];
            }
            return mscl;
        }

        /// <summary>
        /// Over ascending weights, weights[0] is a. Each higher level merges a with packages made
        /// by summing adjacent pairs of the level below, and an odd last item is dropped.
        /// </summary>
        private static int[] PackageMerge(int[] a, int i) {
            int length = a.Length;
            int[][] weights = new int[i][];
            weights[0] = a;
            int[] arr = new int[a.Length / 2];
            for (int l = 0; l < arr.Length; l++) {
                arr[l] = a[l * 2] + a[l * 2 + 1];
            }
            for (int o = 1; o < i; o++) {
                int[] a2 = Merge(arr, a);
                weights[o] = a2;
                arr = new int[a2.Length / 2];
                for (int n = 0; n < arr.Length; n++) {
                    arr[n] = a2[n * 2] + a2[n * 2 + 1];
                }
            }
            int[] result = new int[length];
            int k = length - 1;
            // Walks down from the top level, taking the first 2k items. It adds one to the length
            // of each original symbol it meets and passes the package count on as the next k. For
            // a = {1,1,2} and i = 2, this gives lengths {2,2,1}.
            for (int m = i - 1; m >= 0; m = m - 1) {
                int[] cache = weights[m];
                int h = 0, q = 0;
                for (int r = 0; r < k * 2; r++) {
                    // An item counts as an original symbol when it equals the next unmatched
                    // weight in a; anything else is a package.
                    if (q < a.Length && a[q] == cache[r]) {
                        result[q]++;
                        q = q + 1;
                    }
                    else {
                        h = h + 1;
                    }
                }
                k = h;
            }
            return result;
        }

        /// <summary>
        /// Merges two sorted arrays, taking from b on equal values, so in PackageMerge the original
        /// weights come before equal packages.
        /// </summary>
        private static int[] Merge(int[] a, int[] b) {
            int i = 0, j = 0, k = 0;
            int[] r = new int[a.Length + b.Length];
            while (i < a.Length && j < b.Length) {
                if (a[i] < b[j]) {
                    r[k++] = a[i++];
                }
                else {
                    r[k++] = b[j++];
                }
            }
            while (i < a.Length) {
                r[k++] = a[i++];
            }
            while (j < b.Length) {
                r[k++] = b[j++];
            }
            return r;
        }
    }

    /// <summary>
    /// Pairs a code entry with its symbol index for BuildNode.
    /// </summary>
    private struct NodeEntry {
        internal CodeEntry Node;
        internal ushort Index;
    }
}

/// <summary>
/// A growable int list that starts with room for 16 and doubles its array when full.
/// </summary>
internal class IntList {
    private int[] items;
    private int count;
    public int Count {
        get { return count; }
    }

    public int this[int index] {
        get { return items[index]; }
    }

    public IntList() {
        items = new int[16];
    }

    /// <summary>
    /// Returns the index at which v was stored.
    /// </summary>
    public int Add(int v) {
        if (count == items.Length) {
            int[] arr = new int[count * 2];
            System.Array.Copy(items, 0, arr, 0, count);
            items = arr;
        }
        items[count] = v;
        int result = count;
        count = result + 1;
        return result;
    }

    public int[] ToArray() {
        int[] result = new int[count];
        System.Array.Copy(items, 0, result, 0, count);
        return result;
    }
}

/// <summary>
/// A decoding-tree node where Left follows a 0 bit and Right a 1 bit. Symbol is set only on a leaf.
/// </summary>
internal sealed class TreeNode {
    internal bool IsLeaf;
    internal ushort Symbol;
    internal TreeNode Left;
    internal TreeNode Right;
}

/// <summary>
/// The literal/length and distance decoding trees produced by BuildTables.
/// </summary>
internal sealed class HuffmanTables {
    internal TreeNode Literals;
    internal TreeNode Distances;
}
