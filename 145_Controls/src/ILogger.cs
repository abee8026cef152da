using Autodesk.Revit.UI;
using ResultingSurfaceIoC.Entities.NewLoggerNS.EnvStepNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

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
