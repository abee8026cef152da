/*
 * Decides which elements count as eligible floors for the converter. The class filter only admits
 * Floor elements. IsEligibleFloor goes further: the element must be valid and have a valid
 * dependent Sketch. That sketch must also hold at least one curve element that has a given
 * parameter, or has one of two other parameters set to 1.
 */
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;

internal sealed class FloorSelectionRules : IFloorFilterRules
{
    public ElementFilter CreateFloorFilter()
    {
        return new ElementClassFilter(typeof(Floor));
    }
    
    public ISelectionFilter CreateFloorSelectionFilter()
    {
        return new ElementSelectionFilter(this);
    }

    public bool IsEligibleFloor(Element element)
    {
        // Also rejects null, since the null-conditional yields null and null is not true.
        if (element?.IsValidObject != true)
        {
            return false;
        }

        var sketchId = GetDependentSketch(element);
        if(sketchId == null) 
        {
            return false;
        }
        
        var sketch = element.Document.GetElement(sketchId) as Sketch;
        if ((sketch as Element)?.IsValidObject != true)
        {
            return false;
        }

        return TryToFind(sketch);
    }
    
    private bool TryToFind(Sketch sketch)
    {
        // Elements of the sketch that are not CurveElement are dropped before the parameter
        // checks.
        return sketch.GetAllElements().Select(id => sketch.Document.GetElement(id))
            .OfType<CurveElement>().Any(IsModelCurve);
    }

    private bool TryToFindByParam(CurveElement curveElement)
    {
        return curveElement.get_Parameter((BuiltInParameter)(-1006007))?.AsInteger() == 1
            || curveElement.get_Parameter((BuiltInParameter)(-1006000))?.AsInteger() == 1;
    }

    private bool TryToFindByFamilyName(CurveElement curveElement)
    {
        return curveElement.get_Parameter((BuiltInParameter)(-1006012)) != null;
    }

    private ElementId GetDependentSketch(Element element)
    {
        // Only the first dependent sketch is examined; null means the element has none.
        return element.GetDependentElements(new ElementClassFilter(typeof(Sketch))).FirstOrDefault();
    }

    private bool IsModelCurve(CurveElement curveElement)
    {
        return TryToFindByFamilyName(curveElement) 
            || TryToFindByParam(curveElement);
    }
}
