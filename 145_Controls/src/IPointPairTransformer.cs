using System.Collections.Generic;
using Autodesk.Revit.DB;

internal interface IPointPairTransformer
{
    /// <summary>
    /// Takes and returns lists of named point pairs.
    /// </summary>
    IList<(XYZ p1, XYZ p2)> TransformPointPairs(IList<(XYZ p1, XYZ p2)> p0);
}
