/*
 * Each of the two calls takes XYZ points and boundary curves and returns an XYZ list. The second
 * adds elevation change to its name.
 */
using System.Collections.Generic;

using Autodesk.Revit.DB;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.IsPointInsideDefinerNS
{
    internal interface IIsPointInsideDefiner
    {
        IList<XYZ> GetPointsInsideOrOnBorder ( IList<XYZ> points , IList<Curve> curves );
        IList<XYZ> GetPointsInsideOrOnBorderWithPointChangeElevation(IList<XYZ> points, IList<Curve> curves );
    }
}
