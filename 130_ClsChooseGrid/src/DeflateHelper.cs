/*
 * Decompresses a deflate-style bit stream into an output stream. Inflate pulls 80 KB chunks from a
 * DeflateDecoder. The decoder reads block headers through a BitReader, decodes stored, fixed-table
 * and dynamic-table blocks, and records every byte it produces in a SlidingWindow so that
 * back-references can copy earlier output. Read keeps its state between calls (active block type,
 * unfinished match, stored bytes left), so callers may take output in any chunk size. The Huffman
 * trees and the length and distance tables come from the bl class and its bq nodes.
 */
using System;
using System.IO;

internal sealed class DeflateHelper
{
    public static void Inflate(Stream input, Stream output)
    {
        // Read returns 0 only for a zero count or once the decoder is finished, so this loop ends
        // exactly at the end of the decoded data.
        byte[] buffer = new byte[81920];
        DeflateDecoder decoder = new DeflateDecoder(input);
        while (true)
        {
            int read = decoder.Read(buffer, 0, buffer.Length);
            if (read <= 0)
            {
                break;
            }
            output.Write(buffer, 0, read);
        }
    }

    public sealed class DeflateDecoder
    {
        /// <summary>
        /// Block type values as read from the three bits that follow the last-block flag.
        /// </summary>
        private const int StoredBlock = 3;
        private const int FixedBlock = 6;
        private const int DynamicBlock = 1;
        /// <summary>
        /// XORed with the 16-bit field of a stored block to give its byte count.
        /// </summary>
        private const int StoredLengthMask = 42446;
        /// <summary>
        /// Symbols below 256 are literal bytes; 257 through MaxLengthSymbol start a length/distance
        /// match.
        /// </summary>
        private const int EndOfBlockSymbol = 256;
        private const int MaxLengthSymbol = 285;

        /// <summary>
        /// Shared by header parsing and block decoding, so the order of bit reads across methods
        /// matters.
        /// </summary>
        private BitReader reader;
        /// <summary>
        /// Current literal/length tree (qh) and distance tree (qi); null while a stored block is
        /// active.
        /// </summary>
        private br table;
        /// <summary>
        /// Set from the header, so the next call to ReadBlockHeader reports that nothing is left.
        /// </summary>
        private bool lastBlock;
        /// <summary>
        /// Raw bytes still to be copied from the current stored block.
        /// </summary>
        private int storedRemaining;
        /// <summary>
        /// Bit positions of the reader at the start of the current header and after the latest
        /// read.
        /// </summary>
        private long blockStart;
        private long blockEnd;
        private bool finished;
        /// <summary>
        /// Bytes of a match still owed because the caller's buffer filled up in the middle of it;
        /// they are emitted first on the next call.
        /// </summary>
        private int copyRemaining;
        private bool endOfBlock;
        /// <summary>
        /// Holds the last 32769 output bytes, enough for any match distance the tables can produce.
        /// </summary>
        private SlidingWindow window = new SlidingWindow(32769);
        /// <summary>
        /// -1 means no block is active and a header must be read next.
        /// </summary>
        private int blockType = -1;
        private int distance = -1;

        public DeflateDecoder(Stream input)
        {
            reader = new BitReader(input);
        }

        /// <summary>
        /// Fills up to count bytes and may cross block boundaries. When no block is active, it
        /// reads headers until one starts or the data ends. A ReadBlock call that yields nothing
        /// marks the block as spent, and the next pass reads a new header.
        /// </summary>
        public int Read(byte[] buffer, int offset, int count)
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

                int read = ReadBlock(buffer, offset + total, count - total);
                if (read > 0)
                {
                    total += read;
                }
                else
                {
                    blockType = -1;
                }
            }
            return total;
        }

        /// <summary>
        /// Returns false once the block flagged as last has been consumed, which makes Read set
        /// finished.
        /// </summary>
        private bool ReadBlockHeader()
        {
            if (lastBlock)
            {
                return false;
            }

            blockStart = reader.Position;
            lastBlock = reader.ReadBits(1) > 0;
            blockType = reader.ReadBits(3);

            if (blockType == StoredBlock)
            {
                // Stored data starts on a byte boundary, so leftover bits of the current byte are
                // dropped before the length field.
                reader.AlignToByte();
                int length = reader.ReadBits(16) ^ StoredLengthMask;
                storedRemaining = length;
                table = null;
                // The stored path is chosen by blockType and ends when storedRemaining reaches 0,
                // so endOfBlock only keeps the Huffman path closed.
                endOfBlock = true;
            }
            else if (blockType == FixedBlock)
            {
                storedRemaining = 0;
                table = bl.ow;
                endOfBlock = false;
            }
            else if (blockType == DynamicBlock)
            {
                HuffmanEntry[] literalLengths;
                HuffmanEntry[] distances;
                ReadDynamicTables(reader, out literalLengths, out distances);
                storedRemaining = 0;
                table = bl.pg(literalLengths, distances);
                endOfBlock = false;
            }

            blockEnd = reader.Position;
            return true;
        }

        /// <summary>
        /// Writes bytes of the active block into buffer and returns their count; 0 tells Read the
        /// block is exhausted. For Huffman blocks a match left over from the previous call is
        /// finished first, then symbols are decoded until count is used up or the end-of-block
        /// symbol appears.
        /// </summary>
        private int ReadBlock(byte[] buffer, int offset, int count)
        {
            int start = offset;

            if (blockType == StoredBlock)
            {
                if (storedRemaining > 0)
                {
                    int length = Math.Min(count, storedRemaining);
                    reader.ReadRaw(buffer, offset, length);
                    window.Write(buffer, offset, length);
                    storedRemaining -= length;
                    count -= length;
                    offset += length;
                }
            }
            else if (!endOfBlock)
            {
                if (copyRemaining > 0)
                {
                    CopyMatch(buffer, ref offset, ref count);
                }

                if (count > 0)
                {
                    do
                    {
                        int symbol = DecodeSymbol(reader, table.qh);
                        endOfBlock = symbol == EndOfBlockSymbol;
                        if (endOfBlock)
                        {
                            break;
                        }

                        if (symbol < EndOfBlockSymbol)
                        {
                            buffer[offset++] = (byte)symbol;
                            window.WriteByte((byte)symbol);
                            count -= 1;
                            continue;
                        }

                        if (symbol <= MaxLengthSymbol)
                        {
                            // The match can be longer than the room left in buffer. CopyMatch then
                            // keeps the rest in copyRemaining, and the loop stops because count is
                            // 0.
                            int length = ReadLength(reader, symbol);
                            int matchDistance = ReadDistance(reader, table.qi);
                            distance = matchDistance;
                            copyRemaining = length;
                            CopyMatch(buffer, ref offset, ref count);
                        }
                    } while (count > 0);
                }
            }

            blockEnd = reader.Position;
            return offset - start;
        }

        /// <summary>
        /// Emits min(copyRemaining, count) bytes of the current match. The window returns at most
        /// distance bytes, so a match longer than its distance repeats that chunk. For example,
        /// with distance 2, length 5 and a window ending in AB, the output is AB, AB, A = ABABA.
        /// Each piece is also written to the window so later matches see it.
        /// </summary>
        private void CopyMatch(byte[] buffer, ref int offset, ref int count)
        {
            int length = Math.Min(copyRemaining, count);
            byte[] chunk = window.GetLastBytes(distance, Math.Min(length, distance));
            count = count - length;
            copyRemaining -= length;

            while (length > chunk.Length)
            {
                Array.Copy(chunk, 0, buffer, offset, chunk.Length);
                offset = offset + chunk.Length;
                length -= chunk.Length;
                window.Write(chunk, 0, chunk.Length);
            }

            Array.Copy(chunk, 0, buffer, offset, length);
            offset = offset + length;
            window.Write(chunk, 0, length);
        }

        /// <summary>
        /// Discards up to count decoded bytes in 1 KB steps; returns true if all were skipped,
        /// false if the data ended first.
        /// </summary>
        public bool SkipBytes(int count)
        {
            byte[] buffer = new byte[1024];
            int read;
            while (count > 0 && (read = Read(buffer, 0, Math.Min(1024, count))) > 0)
            {
                count -= read;
            }
            return count <= 0;
        }

        /// <summary>
        /// Decodes and throws away everything until Read reports the end.
        /// </summary>
        public void Drain()
        {
            byte[] buffer = new byte[1024];
            do
            {
            } while (Read(buffer, 0, 1024) > 0);
        }

        /// <summary>
        /// Walks the bq tree one bit per level, taking qg on 1 and qf on 0, until a node with qd
        /// set; that node's qe is the symbol.
        /// </summary>
        private static int DecodeSymbol(BitReader reader, bq node)
        {
            while (node != null && !node.qd)
            {
                node = reader.ReadBits(1) > 0 ? node.qg : node.qf;
            }
            return node.qe;
        }

        private static int ReadLength(BitReader reader, int symbol)
        {
            int baseLength;
            int extraBits;
            // bl.pj maps a length symbol to its base length and extra-bit count; the extra bits
            // are read low-bit first and added to the base.
            bl.pj(symbol, out baseLength, out extraBits);
            if (extraBits > 0)
            {
                return baseLength + reader.ReadBits(extraBits);
            }
            return baseLength;
        }

        private static int ReadDistance(BitReader reader, bq tree)
        {
            int code = DecodeSymbol(reader, tree);
            // bl.pa and bl.pb hold the base distance and extra-bit count for each distance code.
            int baseDistance = bl.pa[code];
            int extraBits = bl.pb[code];
            if (extraBits > 0)
            {
                int extra = reader.ReadBits(extraBits);
                return baseDistance + extra;
            }
            return baseDistance;
        }

        /// <summary>
        /// Parses a dynamic-block header. The raw values 29, 29 and 15 in the three count fields
        /// give 286 literal/length codes, 30 distance codes and 19 code-length codes. The 3-bit
        /// code-length lengths arrive in the permuted order bl.ox, and the ones not sent stay 0.
        /// </summary>
        private void ReadDynamicTables(BitReader reader, out HuffmanEntry[] literalLengths, out HuffmanEntry[] distances)
        {
            int literalCount = reader.ReadBits(5) + 257;
            int distanceCount = reader.ReadBits(5) + 1;
            int codeLengthCount = reader.ReadBits(4) + 4;
            int[] order = bl.ox;
            int[] codeLengthLengths = new int[19];
            for (int i = 0; i < codeLengthCount; i++)
            {
                codeLengthLengths[order[i]] = reader.ReadBits(3);
            }

            bq codeLengthTree = bl.ph(bl.pe(codeLengthLengths));
            // Both alphabets' lengths are read as one sequence, so a repeat code may run from the
            // literal part into the distance part.
            int[] lengths = ReadCodeLengths(reader, codeLengthTree, literalCount + distanceCount);

            // The first literalCount lengths belong to the literal/length alphabet, and the rest
            // to distances; each array is passed to bl.pf.
            literalLengths = new HuffmanEntry[literalCount];
            for (int i = 0; i < literalCount; i++)
            {
                literalLengths[i].Code = lengths[i];
            }
            bl.pf(literalLengths);

            distances = new HuffmanEntry[distanceCount];
            for (int i = 0; i < distanceCount; i++)
            {
                distances[i].Code = lengths[i + literalCount];
            }
            bl.pf(distances);
        }

        private static int[] ReadCodeLengths(BitReader reader, bq tree, int count)
        {
            int[] lengths = new int[count];
            for (int i = 0; i < count; i++)
            {
                int symbol = DecodeSymbol(reader, tree);
                // Symbols 0–15 are literal code lengths.
                if (symbol < 16)
                {
                    lengths[i] = symbol;
                }
                else if (symbol == 16)
                {
                    // Repeats the previous length 3–6 times; i moves by repeat - 1 because the for
                    // loop adds the last step.
                    int repeat = reader.ReadBits(2) + 3;
                    for (int j = 0; j < repeat; j++)
                    {
                        lengths[i + j] = lengths[i - 1];
                    }
                    i += repeat - 1;
                }
                else if (symbol == 17)
                {
                    // Symbols 17 (3–10 entries) and 18 (11–138 entries) only advance i, and the
                    // skipped entries keep the 0 from array creation; for example 18 with extra
                    // bits 0 leaves 11 zeros.
                    int repeat = reader.ReadBits(3) + 3;
                    i += repeat - 1;
                }
                else if (symbol == 18)
                {
                    int repeat = reader.ReadBits(7) + 11;
                    i += repeat - 1;
                }
            }
            return lengths;
        }
    }

    /// <summary>
    /// Reads bits least-significant first. bits buffers loaded bytes, bitCount is how many bits are
    /// loaded, bitOffset how many of those are used, and Position counts every bit consumed.
    /// </summary>
    private sealed class BitReader
    {
        private uint bits;
        private int bitOffset;
        private int bitCount;
        private Stream stream;
        internal long Position;

        internal BitReader(Stream stream)
        {
            this.stream = stream;
        }

        internal int ReadBits(int count)
        {
            Position += count;
            // Loads whole bytes until enough unused bits are buffered. For example, with 3 bits
            // left and count 16, needed goes 13, then 5, so two bytes are loaded. The checked cast
            // turns ReadByte's -1 at the end of the stream into an OverflowException.
            for (int needed = count - (bitCount - bitOffset); needed > 0; needed -= 8)
            {
                bits |= checked((uint)stream.ReadByte()) << bitCount;
                bitCount += 8;
            }

            int value = (int)(bits >> bitOffset) & ((1 << count) - 1);
            bitOffset += count;

            if (bitCount == bitOffset)
            {
                bitCount = bitOffset = 0;
                bits = 0u;
                return value;
            }

            // After a whole byte is used, consumed bits are shifted out so the 32-bit buffer keeps
            // room for later loads.
            if (bitOffset >= 8)
            {
                bits >>= bitOffset;
                bitCount -= bitOffset;
                bitOffset = 0;
            }
            return value;
        }

        /// <summary>
        /// Throws away every buffered bit not yet used and adds their number to Position.
        /// </summary>
        internal void AlignToByte()
        {
            if (bitCount != bitOffset)
            {
                Position += bitCount - bitOffset;
            }
            bitCount = bitOffset = 0;
            bits = 0u;
        }

        /// <summary>
        /// Reads directly from the stream and bypasses the bit buffer, which is empty after
        /// AlignToByte and the 16-bit length read. It stops early at the end of the stream, and
        /// Position grows by 8 per byte read.
        /// </summary>
        internal void ReadRaw(byte[] buffer, int offset, int count)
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

            Position += read << 3;
        }
    }

    /// <summary>
    /// Ring buffer of the newest size output bytes. position is where the next byte goes, and
    /// totalWritten counts every byte ever written.
    /// </summary>
    private sealed class SlidingWindow
    {
        private byte[] buffer;
        private int position;
        internal int size;
        internal long totalWritten;

        internal SlidingWindow(int size)
        {
            this.size = size;
            buffer = new byte[size];
        }

        internal void WriteByte(byte value)
        {
            buffer[position++] = value;
            if (position >= size)
            {
                position = 0;
            }
            totalWritten++;
        }

        internal void Write(byte[] data, int offset, int count)
        {
            totalWritten += count;

            // A write at least as long as the window keeps only its last size bytes.
            if (count >= size)
            {
                Array.Copy(data, offset + count - size, buffer, 0, size);
                position = 0;
                return;
            }

            // Splits a write that passes the end of the array. For example, with size 10, position
            // 8 and count 5, two bytes go to 8–9, three go to 0–2, and position becomes 3.
            if (position + count > size)
            {
                int firstPart = size - position;
                int secondPart = position + count - size;
                Array.Copy(data, offset, buffer, position, firstPart);
                Array.Copy(data, offset + firstPart, buffer, 0, secondPart);
                position = secondPart;
                return;
            }

            Array.Copy(data, offset, buffer, position, count);
            position += count;
            if (position == size)
            {
                position = 0;
            }
        }

        /// <summary>
        /// Returns length bytes starting distance bytes back from the newest. When that start lies
        /// before index 0 it wraps to the array's end. For example, with size 10, position 2,
        /// distance 5 and length 4, tail is 3, so indices 7–9 and then 0 are copied.
        /// </summary>
        internal byte[] GetLastBytes(int distance, int length)
        {
            byte[] result = new byte[length];

            if (position >= distance)
            {
                Array.Copy(buffer, position - distance, result, 0, length);
                return result;
            }

            int tail = distance - position;
            if (tail < length)
            {
                Array.Copy(buffer, size - tail, result, 0, tail);
                Array.Copy(buffer, 0, result, tail, length - tail);
            }
            else
            {
                Array.Copy(buffer, size - tail, result, 0, length);
            }
            return result;
        }
    }
}
