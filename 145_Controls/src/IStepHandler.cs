using Autodesk.Revit.DB;

internal interface IStepHandler
{
    void HandleStep(ITopoElementWrapper p0, BoundaryLoop p1);
    /// <summary>
    /// One overload takes nothing.
    /// </summary>
    void HandleStep();
}
