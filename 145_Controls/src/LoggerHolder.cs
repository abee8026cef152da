using ResultingSurfaceIoC.Entities.NewLoggerNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// Wraps a logger instance; the logger field is never set by the constructor.
/// </summary>
internal sealed class LoggerHolder : ILogger
{
    private INewLogger logger;

    public LoggerHolder()
    {
    }
}
