/*
 * Turns a UIDocument and a list of XYZ points, named lines, into IHighlightElement items; that
 * input has the same type the borders manager returns.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using UltimateTopographyEditTool.Entities.CommonToolsNS.HighlightedPointsManagerNS;

namespace UltimateTopographyEditTool.Entities.StartModeNS.SpecifySurfaceRegionNS.SpecifySurfaceRegionPointsGetterNS
{
    internal interface ISpecifySurfaceRegionPointsGetter
    {
        IList<IHighlightElement> Get(UIDocument doc, IList<XYZ> lines);
    }
}
