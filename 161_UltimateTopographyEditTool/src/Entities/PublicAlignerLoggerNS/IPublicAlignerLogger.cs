using Autodesk.Revit.UI;
using ResultingSurfaceIoC.Entities.NewLoggerNS.EnvStepNS;

namespace UltimateTopographyEditTool.Entities.PublicAlignerLoggerNS
{
    /// <summary>
    /// The progress window of the public aligner: its steps and its timer.
    /// </summary>
    internal interface IPublicAlignerLogger
    {
        void Init(UIApplication uiApplication, string title);
        void Close();
        void StopTimer();
        void ContinueTimer();
        EnvStep StartNewStep(string name, int stepsCount);
        EnvStep StartNewStep();
        void FinishStep(EnvStep step);
    }
}
