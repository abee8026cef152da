/*
 * Expands a DEFLATE-style compressed bit stream into an output stream. Decompress pulls chunks
 * from an Inflater until it returns zero. The Inflater reads block headers and Huffman symbols
 * through InputBuffer, which reads bits least-significant first. It copies every produced byte
 * into a circular OutputWindow so that back-references can repeat earlier output. Block type,
 * pending match and final-block state are kept between Inflate calls, so callers may ask for
 * output in any chunk size. The 3-bit block type selects the block kind: 5 for stored bytes, 2 for
 * the fixed tables in DeflateTables, and 6 for tables read from the stream.
 */
using System;
using System.IO;

internal sealed class InflateUtility
{
    public static void Decompress(Stream input, Stream output)
    {
        // Inflate returns zero only once no further block header can be read, so this loop drains
        // the whole compressed stream.
        byte[] buffer = new byte[81920];
        Inflater inflater = new Inflater(input);
        int read;
        while ((read = inflater.Inflate(buffer, 0, buffer.Length)) > 0)
        {
            output.Write(buffer, 0, read);
        }
    }

    public sealed class Inflater
    {
        /// <summary>
        /// Circular history of the last 32769 output bytes, from which match distances copy.
        /// </summary>
        private readonly OutputWindow window = new OutputWindow(32769);

        private InputBuffer input;

        private CodeTables tables;

        /// <summary>
        /// A negative value means no header is loaded for the current block, and Inflate reads a
        /// new header whenever it sees one.
        /// </summary>
        private int blockType = -1;

        /// <summary>
        /// The distance and length of a match in progress are kept in fields so that a copy cut
        /// short by a full caller buffer resumes on the next call.
        /// </summary>
        private int matchDistance = -1;

        private bool isFinalBlock;

        /// <summary>
        /// Bytes still to copy from the current stored block.
        /// </summary>
        private int storedRemaining;

        private long blockStartBit;

        private long lastBitPosition;

        /// <summary>
        /// Set once ReadBlockHeader reports that no block follows the final one; from then on
        /// Inflate returns zero at once.
        /// </summary>
        private bool finished;

        private int matchRemaining;

        /// <summary>
        /// True once end-of-block symbol 256 has been decoded; stored blocks set it at the header
        /// so the Huffman branch is skipped.
        /// </summary>
        private bool blockDone;

        public Inflater(Stream stream)
        {
            input = new InputBuffer(stream);
        }

        /// <summary>
        /// Fills up to count bytes and returns how many were written. It returns fewer than count
        /// only when the stream has ended.
        /// </summary>
        public int Inflate(byte[] buffer, int offset, int count)
        {
            if (count == 0 || finished)
            {
                return 0;
            }

            int total = 0;
            while (total < count)
            {
                while (blockType < 0 && !finished)
                {
                    finished = !ReadBlockHeader();
                }

                if (finished)
                {
                    break;
                }

                int read = InflateBlock(buffer, offset + total, count - total);
                if (read > 0)
                {
                    total += read;
                }
                else
                {
                    // A block that yields nothing is used up (stored length reached or end symbol
                    // seen), so the next pass reads the following header.
                    blockType = -1;
                }
            }

            return total;
        }

        /// <summary>
        /// Returns false, with no bits read, once the final block has been taken. Otherwise it
        /// reads a 1-bit final flag and then the 3-bit block type.
        /// </summary>
        private bool ReadBlockHeader()
        {
            if (isFinalBlock)
            {
                return false;
            }

            blockStartBit = input.TotalBitsRead;
            isFinalBlock = input.ReadBits(1) > 0;
            blockType = input.ReadBits(3);
            if (blockType == 5)
            {
                // Stored data starts on a byte boundary, so buffered leftover bits are dropped;
                // the 16-bit length is XORed with a fixed mask.
                input.AlignToByte();
                storedRemaining = input.ReadBits(16) ^ 0x78DB;
                tables = null;
                blockDone = true;
            }
            else if (blockType == 2)
            {
                storedRemaining = 0;
                tables = DeflateTables.FixedCodeTables;
                blockDone = false;
            }
            else if (blockType == 6)
            {
                // Dynamic tables are described in the stream right after the header and must be
                // read before any symbol of the block.
                ReadDynamicCodes(input, out HuffmanCode[] literalCodes, out HuffmanCode[] distanceCodes);
                storedRemaining = 0;
                tables = DeflateTables.CreateCodeTables(literalCodes, distanceCodes);
                blockDone = false;
            }

            lastBitPosition = input.TotalBitsRead;
            return true;
        }

        /// <summary>
        /// Returns the number of bytes written. For example, with storedRemaining 100 and count 40
        /// it copies 40 bytes and leaves 60 for the next call.
        /// </summary>
        private int InflateBlock(byte[] buffer, int offset, int count)
        {
            int start = offset;
            if (blockType == 5)
            {
                if (storedRemaining > 0)
                {
                    int length = Math.Min(count, storedRemaining);
                    input.CopyRawBytes(buffer, offset, length);
                    window.WriteBytes(buffer, offset, length);
                    storedRemaining -= length;
                    count -= length;
                    offset += length;
                }
            }
            else if (!blockDone)
            {
                // Finishes a match interrupted by the previous call before any new symbol is
                // decoded.
                if (matchRemaining > 0)
                {
                    CopyMatch(buffer, ref offset, ref count);
                }

                if (count > 0)
                {
                    do
                    {
                        int symbol = DecodeSymbol(input, tables.LiteralTree);
                        // Symbol 256 ends the block without writing, so the next call returns zero
                        // and Inflate moves to the next header.
                        blockDone = symbol == 256;
                        if (blockDone)
                        {
                            break;
                        }

                        if (symbol < 256)
                        {
                            // Literals go to both the caller and the window so that later matches
                            // can reference them.
                            buffer[offset++] = (byte)symbol;
                            window.WriteByte((byte)symbol);
                            count--;
                            continue;
                        }

                        // Codes 257 to 285 give a match length, and each is followed by a distance
                        // code.
                        if (symbol <= 285)
                        {
                            int length = DecodeLength(input, symbol);
                            int distance = DecodeDistance(input, tables.DistanceTree);
                            matchDistance = distance;
                            matchRemaining = length;
                            // If count runs out first, CopyMatch leaves the rest in
                            // matchRemaining.
                            CopyMatch(buffer, ref offset, ref count);
                        }
                    }
                    while (count > 0);
                }
            }

            lastBitPosition = input.TotalBitsRead;
            return offset - start;
        }

        /// <summary>
        /// Copies min(matchRemaining, count) bytes. When the distance is shorter than the length,
        /// the source overlaps the output, so the matchDistance-byte history chunk is repeated.
        /// Example: after 'a', distance 1 and length 5 give a history of one byte, written four
        /// times in the loop and once after it, producing "aaaaa".
        /// </summary>
        private void CopyMatch(byte[] buffer, ref int offset, ref int count)
        {
            int length = Math.Min(matchRemaining, count);
            byte[] history = window.CopyFromHistory(matchDistance, Math.Min(length, matchDistance));
            count -= length;
            matchRemaining -= length;
            while (length > history.Length)
            {
                Array.Copy(history, 0, buffer, offset, history.Length);
                offset += history.Length;
                length -= history.Length;
                window.WriteBytes(history, 0, history.Length);
            }

            Array.Copy(history, 0, buffer, offset, length);
            offset += length;
            window.WriteBytes(history, 0, length);
        }

        /// <summary>
        /// Decodes and discards bytes; returns true if all count bytes were skipped and false if
        /// the stream ended first.
        /// </summary>
        public bool SkipBytes(int count)
        {
            byte[] buffer = new byte[1024];
            while (count > 0)
            {
                int read = Inflate(buffer, 0, Math.Min(1024, count));
                if (read <= 0)
                {
                    break;
                }

                count -= read;
            }

            return count <= 0;
        }

        /// <summary>
        /// Decodes and discards everything left in the stream.
        /// </summary>
        public void Finish()
        {
            byte[] buffer = new byte[1024];
            while (Inflate(buffer, 0, 1024) > 0) { }
        }

        /// <summary>
        /// Walks the tree one bit at a time, taking One for a 1 bit and Zero for a 0 bit, until it
        /// reaches a leaf.
        /// </summary>
        private static int DecodeSymbol(InputBuffer input, HuffmanNode node)
        {
            while (node != null && !node.IsLeaf)
            {
                node = input.ReadBits(1) > 0 ? node.One : node.Zero;
            }

            return node.Value;
        }

        /// <summary>
        /// The symbol's base length plus any extra bits, which are read as an unsigned number.
        /// </summary>
        private static int DecodeLength(InputBuffer input, int symbol)
        {
            DeflateTables.GetLengthBase(symbol, out var length, out var extraBits);
            if (extraBits > 0)
            {
                return length + input.ReadBits(extraBits);
            }

            return length;
        }

        private static int DecodeDistance(InputBuffer input, HuffmanNode tree)
        {
            int symbol = DecodeSymbol(input, tree);
            int distance = DeflateTables.DistanceBase[symbol];
            int extraBits = DeflateTables.DistanceExtraBits[symbol];
            if (extraBits > 0)
            {
                return distance + input.ReadBits(extraBits);
            }

            return distance;
        }

        /// <summary>
        /// Reads the literal count (5 bits plus 257), the distance count (5 bits plus 1) and the
        /// number of code-length codes (4 bits plus 4). It then reads 3-bit lengths in the fixed
        /// CodeLengthOrder permutation; unread entries stay zero.
        /// </summary>
        private void ReadDynamicCodes(InputBuffer input, out HuffmanCode[] literalCodes, out HuffmanCode[] distanceCodes)
        {
            int literalCount = input.ReadBits(5) + 257;
            int distanceCount = input.ReadBits(5) + 1;
            int codeLengthCount = input.ReadBits(4) + 4;
            int[] order = DeflateTables.CodeLengthOrder;
            int[] codeLengthLengths = new int[19];
            for (int i = 0; i < codeLengthCount; i++)
            {
                codeLengthLengths[order[i]] = input.ReadBits(3);
            }

            HuffmanNode codeLengthTree = DeflateTables.BuildTree(DeflateTables.CreateCodes(codeLengthLengths));
            // Literal and distance lengths are decoded as one sequence, so a repeat run may cross
            // from one set into the other before the split below.
            int[] lengths = ReadCodeLengths(input, codeLengthTree, literalCount + distanceCount);
            literalCodes = new HuffmanCode[literalCount];
            for (int j = 0; j < literalCount; j++)
            {
                // Code holds the code length here, and the array is then passed to
                // DeflateTables.AssignCodes.
                literalCodes[j].Code = lengths[j];
            }

            DeflateTables.AssignCodes(literalCodes);
            distanceCodes = new HuffmanCode[distanceCount];
            for (int k = 0; k < distanceCount; k++)
            {
                distanceCodes[k].Code = lengths[k + literalCount];
            }

            DeflateTables.AssignCodes(distanceCodes);
        }

        /// <summary>
        /// Symbols 0 to 15 are lengths. 16 repeats the previous length 3 to 6 times. 17 and 18
        /// leave 3 to 10 or 11 to 138 entries at the zero the new array already holds. Example: 18
        /// with extra bits 5 skips 16 entries.
        /// </summary>
        private static int[] ReadCodeLengths(InputBuffer input, HuffmanNode tree, int count)
        {
            int[] lengths = new int[count];
            for (int i = 0; i < count; i++)
            {
                int symbol = DecodeSymbol(input, tree);
                if (symbol < 16)
                {
                    lengths[i] = symbol;
                    continue;
                }

                switch (symbol)
                {
                    case 16:
                        {
                            int repeat = input.ReadBits(2) + 3;
                            for (int j = 0; j < repeat; j++)
                            {
                                lengths[i + j] = lengths[i - 1];
                            }

                            // Subtracts one because the loop's i++ accounts for the last repeated
                            // entry.
                            i += repeat - 1;
                            break;
                        }
                    case 17:
                        {
                            int repeat = input.ReadBits(3) + 3;
                            i += repeat - 1;
                            break;
                        }
                    case 18:
                        {
                            int repeat = input.ReadBits(7) + 11;
                            i += repeat - 1;
                            break;
                        }
                }
            }

            return lengths;
        }
    }

    /// <summary>
    /// Reads bits least-significant first. Loaded bits sit in bitBuffer; bitCount says how many are
    /// loaded and bitPosition marks the next unread one.
    /// </summary>
    private sealed class InputBuffer
    {
        private uint bitBuffer;

        private int bitPosition;

        private int bitCount;

        private readonly Stream stream;

        internal long TotalBitsRead;

        internal InputBuffer(Stream stream)
        {
            this.stream = stream;
        }

        /// <summary>
        /// Loads whole bytes until count bits are available, then extracts them. Example: bitBuffer
        /// 0xB4 with bitPosition 2 and ReadBits(3) gives (0xB4 &gt;&gt; 2) &amp; 7 = 5, and
        /// bitPosition becomes 5.
        /// </summary>
        internal int ReadBits(int count)
        {
            TotalBitsRead += count;
            int missing = count - (bitCount - bitPosition);
            while (missing > 0)
            {
                // At end of stream ReadByte returns -1, and the checked cast then throws
                // OverflowException.
                bitBuffer |= checked((uint)stream.ReadByte()) << bitCount;
                bitCount += 8;
                missing -= 8;
            }

            int result = (int)((ulong)bitBuffer >> bitPosition) & ((1 << count) - 1);
            bitPosition += count;
            // Resets when every loaded bit is used. Otherwise, once a whole byte is consumed, it
            // shifts that byte out so the unread bits stay at the bottom of the 32-bit buffer.
            if (bitCount == bitPosition)
            {
                bitCount = (bitPosition = 0);
                bitBuffer = 0u;
            }
            else if (bitPosition >= 8)
            {
                bitBuffer >>= bitPosition;
                bitCount -= bitPosition;
                bitPosition = 0;
            }

            return result;
        }

        /// <summary>
        /// Drops every buffered unread bit and counts it as read, so the next read starts at the
        /// next byte of the stream.
        /// </summary>
        internal void AlignToByte()
        {
            if (bitCount != bitPosition)
            {
                TotalBitsRead += bitCount - bitPosition;
            }

            bitCount = (bitPosition = 0);
            bitBuffer = 0u;
        }

        /// <summary>
        /// Reads straight from the stream and bypasses the bit buffer, so it follows AlignToByte.
        /// It stops early at end of stream and counts only the bytes it actually read.
        /// </summary>
        internal void CopyRawBytes(byte[] buffer, int offset, int count)
        {
            int read = 0;
            while (read < count)
            {
                int chunk = stream.Read(buffer, offset + read, count - read);
                if (chunk <= 0)
                {
                    break;
                }

                read += chunk;
            }

            TotalBitsRead += read << 3;
        }
    }

    /// <summary>
    /// Circular buffer of recent output: position is the next write index and BytesWritten the
    /// running total.
    /// </summary>
    private sealed class OutputWindow
    {
        internal int WindowSize;

        internal long BytesWritten;

        private readonly byte[] buffer;

        private int position;

        internal OutputWindow(int size)
        {
            WindowSize = size;
            buffer = new byte[size];
        }

        internal void WriteByte(byte value)
        {
            buffer[position++] = value;
            if (position >= WindowSize)
            {
                position = 0;
            }

            BytesWritten++;
        }

        /// <summary>
        /// When count covers the whole window, only the last WindowSize bytes are kept. A write
        /// that crosses the end is split. Example: size 10, position 8 and count 5 put 2 bytes at 8
        /// to 9 and 3 at 0 to 2, leaving position at 3.
        /// </summary>
        internal void WriteBytes(byte[] bytes, int offset, int count)
        {
            BytesWritten += count;
            if (count >= WindowSize)
            {
                Array.Copy(bytes, offset + count - WindowSize, buffer, 0, WindowSize);
                position = 0;
                return;
            }

            if (position + count > WindowSize)
            {
                int firstPart = WindowSize - position;
                int secondPart = position + count - WindowSize;
                Array.Copy(bytes, offset, buffer, position, firstPart);
                Array.Copy(bytes, offset + firstPart, buffer, 0, secondPart);
                position = secondPart;
                return;
            }

            Array.Copy(bytes, offset, buffer, position, count);
            position += count;
            if (position == WindowSize)
            {
                position = 0;
            }
        }

        /// <summary>
        /// Returns length bytes starting distance bytes before position, wrapping if needed.
        /// Example: size 10, position 3, distance 5 and length 4 give tail 2, so it copies indexes
        /// 8 to 9 and then 0 to 1.
        /// </summary>
        internal byte[] CopyFromHistory(int distance, int length)
        {
            byte[] result = new byte[length];
            if (distance <= position)
            {
                Array.Copy(buffer, position - distance, result, 0, length);
            }
            else
            {
                int tail = distance - position;
                if (tail < length)
                {
                    Array.Copy(buffer, WindowSize - tail, result, 0, tail);
                    Array.Copy(buffer, 0, result, tail, length - tail);
                }
                else
                {
                    Array.Copy(buffer, WindowSize - tail, result, 0, length);
                }
            }

            return result;
        }
    }
}
