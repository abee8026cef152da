/*
 * Forwards window, timer and step calls to a logger taken from LoggerProvider during Init. Until
 * Init runs, every other method does nothing, and the step methods return null.
 */
using Autodesk.Revit.UI;
using ResultingSurfaceIoC.Entities.NewLoggerNS.EnvStepNS;
using ResultingSurfaceIoC.Entities.NewLoggerNS;
using ResultingSurfaceIoC.PublicClassesNS.PublicLoggerNS;

namespace UltimateTopographyEditTool.Entities.PublicAlignerLoggerNS
{
    internal class PublicAlignerLogger : IPublicAlignerLogger
    {
        INewLogger _logger;
        public void Init(UIApplication uiApplication, string title)
        {
            // Calling Init again replaces the held logger without closing the previous one.
            _logger = LoggerProvider.GetLogger();
            _logger.InitAndShow(uiApplication, title);
        }

        public void Close()
        {
            _logger?.Close();
        }

        public void StopTimer()
        {
            _logger?.StopTimer();
        }

        public void ContinueTimer()
        {
            _logger?.ContinueTimer();
        }

        public EnvStep StartNewStep(string name, int stepsCount)
        {
            return _logger?.StartNewStep(name, stepsCount, null);
        }

        public EnvStep StartNewStep()
        {
            // Starts an unnamed step through the overload that takes only a name.
            return _logger?.StartNewStep("");
        }

        public void FinishStep(EnvStep step)
        {
            _logger?.FinishStep(step);
        }
    }
}
