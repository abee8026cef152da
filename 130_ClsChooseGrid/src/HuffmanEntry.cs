/// <summary>
/// Holds two integers for one Huffman symbol; the decoder stores each symbol's code length in Code.
/// </summary>
internal struct HuffmanEntry
{
    public int Bits;
    public int Code;
}
