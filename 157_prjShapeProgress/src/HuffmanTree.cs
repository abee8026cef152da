/// <summary>
/// Binary tree node: a leaf holds a Symbol, and an inner node branches to Left and Right.
/// </summary>
internal sealed class HuffmanTree
{
    internal bool IsLeaf;
    internal ushort Symbol;
    internal HuffmanTree Left;
    internal HuffmanTree Right;
}
