using JetBrains.Annotations;

namespace ResultingSurfaceIoC.PublicClassesNS.PublicLoggerNS
{
    /// <summary>
    /// Holds no members.
    /// </summary>
    public class LoggerProvider
    {

    }
}
