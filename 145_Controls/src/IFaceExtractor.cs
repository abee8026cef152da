using System.Collections.Generic;
using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal interface IFaceExtractor
{
    /// <summary>
    /// Takes a reference and the document it belongs to.
    /// </summary>
    IList<Face> ExtractFaces(Reference p0, Document p1);
}
