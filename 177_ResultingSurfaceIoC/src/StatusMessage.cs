/*
 * Pairs a message text with its ClauseResult, and derives a brush and display text from that
 * result once in the constructor. Those two values then stay fixed, while Name remains freely
 * settable.
 */
namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names
internal sealed class StatusMessage
{
    private readonly string _message;
    private readonly ClauseResult _resultState;
    private string _name;

    public StatusMessage(string x, ClauseResult y)
    {
        _message = x;
        _resultState = y;
        TextForeground = ResultColorExtensions.ToBrush(GetLevel());
        Status = ResultColorExtensions.ToDisplayText(GetLevel());
    }

    public string Message => _message;

    public ClauseResult GetLevel() => _resultState;

    public string Name
    {
        get => _name;
        set => _name = value;
    }

    public System.Windows.Media.SolidColorBrush TextForeground { get; }

    public string Status { get; }

    /// <summary>
    /// Ready-made success entry: a resource text paired with ClauseResult.Succeed.
    /// </summary>
    public static StatusMessage CreateSucceeded()
    {
        return new StatusMessage(ResourceStrings.bct(81270763), ClauseResult.Succeed);
    }
}
