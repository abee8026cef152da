/*
 * Draws a preview of curves as a single DirectShape in the Topography category and rebuilds it
 * when the input point moves. Initialize must run first; it sets the document, an invalid shape id
 * and a translation of 0.1 along Z. Update asks the curve splitter for curves, moves them up,
 * styles them as sketch lines and writes them into the shape, and it remembers every input. Finish
 * repeats that build with the stored inputs and the other range bound, and Reset deletes the
 * shape. Creating, reshaping and deleting elements needs an open transaction held by the caller.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.InterfaceManagerNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class TopographyCurveShape : ISurfaceEditor
{
    private readonly ICurveSplitter2    pipeLeverageToolModelComputer;
    private readonly IInterfaceManager  neighbouringFacesInterfaceModelComputer;
    /// <summary>
    /// Position of the last drawn point; null forces the next Update to redraw.
    /// </summary>
    private          XYZ                center;
    private          ElementId          customPropertiesId;
    /// <summary>
    /// Range bound passed to the splitter and published to the UI document; Update resets it to Min
    /// and Finish toggles it.
    /// </summary>
    private          RangeBound         mark;
    private          Document           document;
    private          Transform          transformMove;
    /// <summary>
    /// This field and the next three hold the inputs of the last build, so Finish can rebuild
    /// without arguments.
    /// </summary>
    private          IProfilePoint      commonMesh;
    private          IProfilePoint      commonRingMesh;
    private          IList<IProfilePoint> commonMesh3Ds;
    private          IList<Curve>       contours;

    public TopographyCurveShape(
        ICurveSplitter2   _pipeLeverageToolModelComputer,
        IInterfaceManager _neighbouringFacesInterfaceModelComputer)
    {
        pipeLeverageToolModelComputer           = _pipeLeverageToolModelComputer;
        neighbouringFacesInterfaceModelComputer = _neighbouringFacesInterfaceModelComputer;
    }

    public void Initialize(Document _document)
    {
        center             = null;
        customPropertiesId = ElementId.InvalidElementId;
        mark               = RangeBound.Min;
        document           = _document;
        // Every preview curve is shifted 0.1 internal units up along Z before it is drawn.
        transformMove      = Transform.CreateTranslation(XYZ.BasisZ * 0.1);
    }

    public void Update(IProfilePoint _commonMesh, IProfilePoint _aPoint3D, IList<IProfilePoint> _commonMesh3Ds, IList<Curve> _contours)
    {
        // A point within 0.00001 of the last one leaves the shape unchanged. The first call after
        // Initialize or Reset always draws, because center is null.
        if (center != null && center.DistanceTo(_aPoint3D.XYZ()) < 0.00001)
        {
            return;
        }

        mark = RangeBound.Min;
        CreateDirectShape(_commonMesh, _aPoint3D, _commonMesh3Ds, _contours);
    }

    private void CreateDirectShape(IProfilePoint _commonMesh, IProfilePoint _aPoint3D, IList<IProfilePoint> _commonMesh3Ds, IList<Curve> _contours)
    {
        // Only the curve list from the splitter's result is used; the second tuple item is
        // dropped.
        IList<Curve> curves          = ComputePipe(_commonMesh, _aPoint3D, _commonMesh3Ds, mark, _contours).Item1;
        IList<Curve> transformedList = TransformListByMove(curves);
        DirectShape  curveElement    = GetDirectShape();
        // The id is stored so that later builds reuse this element instead of creating a new one.
        customPropertiesId = curveElement.Id;
        AddShape(curveElement, transformedList);
        commonMesh     = _commonMesh;
        commonRingMesh = _aPoint3D;
        commonMesh3Ds  = _commonMesh3Ds;
        center         = _aPoint3D.XYZ();
        contours       = _contours;
        ServiceContainer.GetActiveUIDocument().ApplyState(mark);
    }

    private IList<Curve> TransformListByMove(IList<Curve> _curves)
    {
        List<Curve> list = _curves.Select(TransformByMove).ToList();
        neighbouringFacesInterfaceModelComputer.SetLineStyle(list, InnerLineStyle.Sketch);

        return list;
    }

    private void AddShape(DirectShape _curveElement, IList<Curve> _curves)
    {
        // SetShape replaces the whole geometry, so each rebuild shows only the latest curves.
        _curveElement.SetShape(_curves.Cast<GeometryObject>().ToList());
    }

    private DirectShape GetDirectShape()
    {
        return IsValidCurveElement() ? GetExistingCurveElement() : CreateNewCurveElement();
    }

    private bool IsValidCurveElement()
    {
        // The id counts only when it is set, still resolves to an element, and that element is
        // still valid. After Initialize this stays false until the first build.
        return !customPropertiesId.Equals(ElementId.InvalidElementId) && document.GetElement(customPropertiesId) != null && document.GetElement(customPropertiesId)
            .IsValidObject;
    }

    private DirectShape GetExistingCurveElement()
    {
        return document.GetElement(customPropertiesId) as DirectShape;
    }

    private DirectShape CreateNewCurveElement()
    {
        return DirectShape.CreateElement(document, new ElementId(BuiltInCategory.OST_Topography));
    }

    private (IList<Curve>, IList<XYZ>) ComputePipe(IProfilePoint _commonMesh, IProfilePoint _aPoint3D, IList<IProfilePoint> _commonMesh3Ds, RangeBound _mark, IList<Curve> _contours)
    {
        return pipeLeverageToolModelComputer.SplitCurves(_commonMesh, _aPoint3D, _commonMesh3Ds, _contours, _mark);
    }

    private RangeBound ChangeMark()
    {
        // Any bound other than Min becomes Min, and Min becomes Max. For example, Update leaves
        // Min, Finish gives Max, and a second Finish gives Min.
        if (!mark.Equals(RangeBound.Min))
        {
            return RangeBound.Min;
        }

        return RangeBound.Max;
    }

    public void Reset()
    {
        // center is cleared even when no shape exists, so the next Update always redraws.
        center = null;

        if (!IsValidCurveElement())
        {
            return;
        }

        document.Delete(customPropertiesId);
    }

    public void Finish()
    {
        // Before the first build the stored inputs are unset, and Finish does nothing.
        if (!IsValidCurveElement())
        {
            return;
        }

        mark = ChangeMark();
        CreateDirectShape(commonMesh, commonRingMesh, commonMesh3Ds, contours);
    }

    private Curve TransformByMove(Curve _curve)
    {
        return _curve.CreateTransformed(transformMove);
    }
}
