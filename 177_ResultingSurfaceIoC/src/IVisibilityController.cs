using System.Collections.Generic;

using Autodesk.Revit.DB;

internal interface IVisibilityController
{
    /// <summary>
    /// The same call both shows and hides faces, depending on visible.
    /// </summary>
    void SetVisibility(Document document, IList<PlanarFace> faces, bool visible);
}
