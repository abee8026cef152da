using Autodesk.Revit.DB;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal interface ICleanup
{
    void Cleanup();

    /// <summary>
    /// One overload works without a document, the other is tied to one.
    /// </summary>
    void Cleanup(Document document);
}
