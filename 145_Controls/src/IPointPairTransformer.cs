using System.Collections.Generic;
using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal interface IPointPairTransformer
{
    /// <summary>
    /// Takes and returns lists of named point pairs.
    /// </summary>
    IList<(XYZ p1, XYZ p2)> TransformPointPairs(IList<(XYZ p1, XYZ p2)> p0);
}
