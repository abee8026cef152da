/// <summary>
/// Pairs a symbol with an integer code; Inflater first fills Code with each symbol's code length.
/// </summary>
internal struct HuffmanCode
{
    public int Symbol;

    public int Code;
}
