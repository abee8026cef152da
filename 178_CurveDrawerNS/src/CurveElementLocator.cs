/*
 * Finds which managed curve elements touch a given point, or the two ends of a given element, by
 * comparing curve endpoints held by the IDirectShapeManager. Each SplitElements call first sets
 * _document, then fetches every managed element. It keeps those whose OriginalCurve has an
 * endpoint almost equal to the point and resolves their ids through that document.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using CurveDrawerNS.Entities.CurveElementManagerNS;
using CurveDrawerNS.Misc;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

internal sealed class CurveElementLocator : IElementSplitter
{
    private readonly IDirectShapeManager _curveController;

    /// <summary>
    /// Set at the start of each SplitElements call and read when ids are resolved, so the private
    /// lookups work only after one of those calls has set it.
    /// </summary>
    private Document _document;

    public CurveElementLocator(IDirectShapeManager curveController)
    {
        _curveController = curveController;
    }

    /// <summary>
    /// Unbound original curves are skipped, and an element is included once even if both of its
    /// endpoints match ephasisPoint.
    /// </summary>
    private IList<Element> GetEnvCurveElements(IList<EnvCurveElement> curveElements, XYZ ephasisPoint)
    {
        var elements = curveElements
            .Where(e => hascurve(e.OriginalCurve, ephasisPoint))
            .Select(e => _document.GetElement(e.Id))
            .ToList();
        return elements;
    }

    public (IList<Element> headMember, IList<Element> endMember) SplitElements(Element element)
    {
        _document = element.Document;
        var points = GetCurvePoints(element);
        // If the element's curve is unbound it has no endpoints, so both lists come back empty.
        if (!points.Any()) return (new List<Element>(), new List<Element>());
        var curveElements = GetEnvCurveElements();
        // Head matches endpoint 0 and end matches endpoint 1, and the element itself is removed
        // from each list. A neighbour joined at both ends appears in both lists.
        var headCurves = 
            GetEnvCurveElements(curveElements, points[0])
                .Where(e=>!e.Id.Equals(element.Id))
                .ToList();
        var endCurves = 
            GetEnvCurveElements(curveElements, points[1])
                .Where(e=>!e.Id.Equals(element.Id))
                .ToList();
        return (headCurves, endCurves);
    }

    /// <summary>
    /// Unlike the other overload, this one excludes nothing and returns every managed element with
    /// an endpoint at xyz.
    /// </summary>
    public IList<Element> SplitElements(Document document, XYZ xyz)
    {
        _document = document;
        var curveElements = GetEnvCurveElements();
        var ends = GetEnvCurveElements(curveElements, xyz);
        return ends;
    }
    

    private IList<XYZ> GetCurvePoints(Element element)
    {
        var curve = GetCurve(element);
        if(!hascurve(curve))
            return new List<XYZ>();
        var points = Enumerable.Range(0, 2)
            .Select(curve.GetEndPoint)
            .ToList();
        return points;
    }

    private bool hascurve(Curve curve,XYZ ephasisPoint)
    {
        if (!curve.IsBound) return false;
        var result = Enumerable.Range(0, 2)
            .Select(curve.GetEndPoint)
            .Any(x => x.IsAlmostEqualTo(ephasisPoint));
        return result;
    }

    private bool hascurve(Curve curve)
    {
        var result = curve.IsBound;
       return  result;
    }

    private Curve GetCurve(Element element)
    {
        var curve=_curveController.GetCurve(element.Id);
        return curve;
    }

    private IList<EnvCurveElement> GetEnvCurveElements()
    {
        var curveElements = _curveController.GetAllElements();
        return curveElements;
    }
}
