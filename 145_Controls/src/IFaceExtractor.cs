using System.Collections.Generic;
using Autodesk.Revit.DB;

internal interface IFaceExtractor
{
    /// <summary>
    /// Takes a reference and the document it belongs to.
    /// </summary>
    IList<Face> ExtractFaces(Reference p0, Document p1);
}
