using System.Collections.Generic;

using Autodesk.Revit.DB;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal interface IVisibilityController
{
    /// <summary>
    /// The same call both shows and hides faces, depending on visible.
    /// </summary>
    void SetVisibility(Document document, IList<SurfaceLoop> faces, bool visible);
}
