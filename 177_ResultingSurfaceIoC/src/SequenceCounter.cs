namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names
internal sealed class SequenceCounter
{
    private uint current;

    public SequenceCounter()
    {
    }

    public uint Next()
    {
        // The value is returned before incrementing, so the first call gives 0. Past uint.MaxValue
        // it wraps to 0.
        var value = current;
        current++;
        return value;
    }

    public void Reset()
    {
        current = 0;
    }
}
