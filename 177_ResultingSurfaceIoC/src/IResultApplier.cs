namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names
internal interface IResultApplier
{
    /// <summary>
    /// The overloads are chosen by argument type. A bare int goes to the int overload, not the enum
    /// ones.
    /// </summary>
    void Apply(LineSource source);

    void Apply(HighlightMode mode);

    void Apply(ScanOptions options);

    void Apply(int value);
    LineSource GetLineSource();
    HighlightMode GetHighlightMode();
    ScanOptions GetScanOptions();
    int Level();
}
