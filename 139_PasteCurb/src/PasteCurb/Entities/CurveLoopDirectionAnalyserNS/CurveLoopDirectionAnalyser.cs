/*
 * Decides for each curve chain whether to reverse it, using a ray cast against one element.
 * OrientByElement creates a temporary isometric 3D view and sets a floor height one unit below the
 * element's lowest bounding-box point. It then tests every chain and deletes the view afterward,
 * so the call needs an open transaction. For each chain, the midpoint of its first curve is
 * dropped to that height and nudged a tiny step along the curve's left-hand horizontal normal. A
 * ray is then cast straight up: a hit on the element reverses the chain, and a miss keeps it.
 */
using System.Collections.Generic;
using System.Linq;
using PasteCurb.Utils.GeomUtilsNS;
using Autodesk.Revit.DB;

namespace PasteCurb.Entities.CurveLoopDirectionAnalyserNS;

public class CurveLoopDirectionAnalyser : ICurveLoopDirectionAnalyser
{
    private Document doc;
    private double   arcFloorZ;

    public IList<List<Curve>> OrientByElement(IList<List<Curve>> curveLoops, Element elem)
    {
        doc = elem.Document;
        var view = GetView();
        arcFloorZ = GetWallMinZ(elem, view) - 1;
        // If the document has no 3D view family type, no view is created and the chains come back
        // unchanged.
        if(view == null)
        {
            return curveLoops;
        }

        var requiredLoops = ProvideCurveLoops(elem, curveLoops, view);
        RemoveView(view);

        return requiredLoops;
    }

    private double GetWallMinZ(Element elem, View3D view)
    {
        return elem.get_BoundingBox(view)
           .Min.Z;
    }

    private IList<List<Curve>> ProvideCurveLoops(Element elem,
        IList<List<Curve>> curveLoops,
        View3D view)
    {
        // Restricting targets to elem.Id means only that element can produce a hit.
        var ri = new ReferenceIntersector(elem.Id, FindReferenceTarget.Element, view);

        return curveLoops.Select(curves => DesignCurveLoop(curves, ri))
           .ToList();
    }

    /// <summary>
    ///     Если в центре кривой направление неверно, оборачиваем её
    /// </summary>
    /// <param name="randomCurveLoop"></param>
    /// <returns></returns>
    private List<Curve> DesignCurveLoop(List<Curve> randomCurveLoop,
        ReferenceIntersector ri)
    {
        //4. Из свойств кривой получаем её направление
        var dirProp = GetVisualDirection(randomCurveLoop);
        var rayOrigin = GetCenterAndRaise(randomCurveLoop, dirProp);
        var refWithContext = ri.FindNearest(rayOrigin, XYZ.BasisZ);

        if(!IsValidObject(refWithContext))
        {
            return randomCurveLoop;
        }

        var reversed = GetReversed(randomCurveLoop);
        return reversed;
    }

    private void DebugAssert(XYZ dirProp)
    {
        GeomUtils.CreateDirectShape(doc, Autodesk.Revit.DB.Line.CreateBound(dirProp, dirProp + 10 * XYZ.BasisZ));
    }

    /// <summary>
    /// Reversing each curve and also the list order keeps the chain connected, so A→B, B→C becomes
    /// C→B, B→A.
    /// </summary>
    private List<Curve> GetReversed(List<Curve> randomCurveLoop)
    {
        return randomCurveLoop.Select(z => z.CreateReversed())
           .Reverse()
           .ToList();
    }

    private bool IsValidObject(ReferenceWithContext refWithContext)
    {
        return refWithContext != null && refWithContext.IsValidObject;
    }

    /// <summary>
    /// For midpoint (5,3,10), floor height 2 and normal (0,1,0), the ray origin is (5, 3.0001, 2).
    /// </summary>
    private XYZ GetCenterAndRaise(List<Curve> randomCurveLoop, XYZ dirProp)
    {
        var point = randomCurveLoop.First()
           .Evaluate(0.5, true);
        return new XYZ(
                point.X,
                point.Y,
                arcFloorZ) +
            dirProp * 0.0001;
    }

    /// <summary>
    /// The first derivative at normalized parameter 0.5 is the tangent. Dropping its Z and crossing
    /// BasisZ with it turns it 90° counterclockwise in plan, so tangent (1,0,0) gives normal
    /// (0,1,0).
    /// </summary>
    private XYZ GetVisualDirection(List<Curve> randomCurveLoop)
    {
        var derivatives = randomCurveLoop.First()
           .ComputeDerivatives(
                0.5,
                true)
           .BasisX;
        var directionFlatten = new XYZ(
            derivatives.X,
            derivatives.Y,
            0);
        return XYZ.BasisZ.CrossProduct(directionFlatten)
           .Normalize();
    }

    private void RemoveView(View3D view)
    {
        doc.Delete(view.Id);
    }

    /// <summary>
    ///     Создаём изометрический 3D-вид
    /// </summary>
    /// <returns></returns>
    private View3D GetView()
    {
        var viewFamilyType = new FilteredElementCollector(doc).OfClass(typeof(ViewFamilyType))
           .Cast<ViewFamilyType>()
           .FirstOrDefault(v => v.ViewFamily == ViewFamily.ThreeDimensional);

        if(viewFamilyType == null)
        {
            return null;
        }

        var view3D = View3D.CreateIsometric(doc, viewFamilyType.Id);
            
        return view3D;
    }
}
