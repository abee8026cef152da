namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names
/// <summary>
/// Holds a string value with a lock object so reads and writes can be serialized.
/// </summary>
internal sealed class ThreadSafeStringHolder : IInputProcessor
{
    readonly IFlagProvider flagProvider;
    string value;
    /// <summary>
    /// Used as the lock target for value; code touching value from several threads should lock on
    /// it.
    /// </summary>
    object syncRoot = new object();

    public ThreadSafeStringHolder(IFlagProvider provider) : base()
    {
        flagProvider = provider;
    }
}
