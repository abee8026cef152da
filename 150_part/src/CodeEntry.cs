/// <summary>
/// One symbol's prefix code in DeflateTables: the code bits and their count (0 for a symbol that is
/// never sent).
/// </summary>
internal struct CodeEntry
{
    internal int Code;

    internal int Length;
}
