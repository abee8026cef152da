/*
 * Declares four protected delegate signatures inside ToposolidElement, each taking a list of
 * points and returning nothing, a list of XYZ points, a PreviewCreationMode or a bool.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Common.Extensions;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CreaseManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ElementShapesNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.XYZNS;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Common.DTO.TopoElementNS.ToposolidElementsNS;

internal partial class ToposolidElement : ITopoElement
{
    #region DELEGATES
    protected delegate void PointsDelegate(IList<XYZ> points);

    protected delegate IList<XYZ> PointsDelegateReturnsListOfPoints(IList<XYZ> points);

    protected delegate PreviewCreationMode PointsDelegateReturnsPreviewCreationMode(IList<XYZ> points);

    /// <summary>
    /// This is the only one of the four that takes ITopoPoint objects rather than raw XYZ
    /// coordinates.
    /// </summary>
    protected delegate bool TopoPointsDelegateReturnsBool(IList<ITopoPoint> points);
    #endregion
}
