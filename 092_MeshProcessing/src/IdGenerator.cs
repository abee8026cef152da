/// <summary>
/// Hands out consecutive uint values, starting at 0 again after each Reset.
/// </summary>
internal sealed class IdGenerator
{
    private uint nPrunedNodeInconsistencies;

    public IdGenerator()
    {
    }

    public void Reset()
    {
        this.nPrunedNodeInconsistencies = 0U;
    }

    public uint Next()
    {
        return this.nPrunedNodeInconsistencies++;
    }
}
