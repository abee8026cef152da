using ResultingSurfaceIoC.Entities.NewLoggerNS;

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
