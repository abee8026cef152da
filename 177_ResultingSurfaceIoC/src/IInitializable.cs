using Autodesk.Revit.DB;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal interface IInitializable
{
    void Initialize();

    /// <summary>
    /// Returns whether initialisation succeeded for this document, unlike Initialize, which returns
    /// nothing.
    /// </summary>
    bool TryInitialize(Document document);
}
