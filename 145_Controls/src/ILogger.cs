using Autodesk.Revit.UI;
using ResultingSurfaceIoC.Entities.NewLoggerNS.EnvStepNS;

internal interface ILogger
{
    void Log(UIApplication p0, string p1);
    void Flush();
    void Clear();
    /// <summary>
    /// Returns a step for a string and an integer.
    /// </summary>
    EnvStep Log(string p0, int p1);
    void Log(EnvStep p0);
}
