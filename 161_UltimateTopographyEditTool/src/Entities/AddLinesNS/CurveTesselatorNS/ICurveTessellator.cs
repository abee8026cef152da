/*
 * Declares turning a Revit Curve into a list of ITopoPoint values under the given
 * AddLinesTesselationSettings.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Common.DTO;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;

namespace UltimateTopographyEditTool.Entities.AddLinesNS.CurveTesselatorNS
{
    internal interface ICurveTessellator
    {
        IList<ITopoPoint> Tessellate(Curve curve, AddLinesTesselationSettings settings);
    }
}
