namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names
/// <summary>
/// Processes curve loops; Reset clears the processor's state.
/// </summary>
internal interface ICurveLoopProcessor
{
    void Reset();
    void Process(System.Collections.Generic.IList<Autodesk.Revit.DB.CurveLoop> loops);
}
