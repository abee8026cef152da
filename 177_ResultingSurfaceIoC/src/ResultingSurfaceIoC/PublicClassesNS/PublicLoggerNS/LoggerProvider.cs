using JetBrains.Annotations;
using ResultingSurfaceIoC.Entities.NewLoggerNS;

namespace ResultingSurfaceIoC.PublicClassesNS.PublicLoggerNS
{
    /// <summary>
    /// Hands other tools a progress logger: a new window controller on each call.
    /// </summary>
    public class LoggerProvider
    {
        public static INewLogger GetLogger() => new LoggerWindowController(new DirtyState());
    }
}
