/*
 * Declares delegate signatures, nested in the partial ToposolidElement class, for callbacks over a
 * list of points. They share one input shape and differ in what they return.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Common.Extensions;
using UltimateTopographyEditTool.Entities.CommonToolsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CreaseManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Common.DTO.TopoElementNS.ToposolidElementsNS;
internal partial class ToposolidElement : ITopoElement
{
    protected delegate void PointsDelegate(IList<XYZ> points);

    protected delegate IList<XYZ> PointsDelegateReturnsListOfPoints(IList<XYZ> points);

    protected delegate PreviewCreationMode PointsDelegateReturnsPreviewCreationMode(
            IList<XYZ> points
            );

    /// <summary>
    /// The only one of these that takes ITopoPoint items rather than raw XYZ points.
    /// </summary>
    protected delegate bool TopoPointsDelegateReturnsBool(
            IList<ITopoPoint> points
            );
}
