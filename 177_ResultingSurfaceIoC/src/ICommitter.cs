using Autodesk.Revit.DB;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal interface ICommitter
{
    /// <summary>
    /// Commits work to the given document.
    /// </summary>
    void Commit(Document document);
}
