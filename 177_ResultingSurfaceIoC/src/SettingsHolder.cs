/*
 * Stores the last applied line source, highlight mode, scan options and level. The Apply overload
 * is chosen by the argument's type, and each value is read back through its own getter; a value
 * never applied stays at its field default.
 */
namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names
internal sealed class SettingsHolder : IResultApplier
{
    private LineSource lineSource;
    private HighlightMode highlightMode;
    private ScanOptions scanOptions;
    private int level;

    public SettingsHolder()
    {
    }

    public LineSource GetLineSource() => lineSource;
    public void Apply(LineSource value) => lineSource = value;
    public HighlightMode GetHighlightMode() => highlightMode;
    public void Apply(HighlightMode value) => highlightMode = value;
    public ScanOptions GetScanOptions() => scanOptions;
    public void Apply(ScanOptions value) => scanOptions = value;
    public int Level() => level;
    public void Apply(int value) => level = value;
}
