/*
 * Selection filter that accepts an element only when it passes the element filter and its curve
 * can be joined to the held curve. Every reference is accepted.
 */
#region Namespaces

using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;

#endregion

internal sealed class ElementCurveFilter : ISelectionFilter
{
   private readonly ElementFilter _elementFilter;
   private readonly CurveProvider _curveProvider;
   private readonly EmptyCommandBase _curveJoiner;
   private readonly Curve _curve;

   public bool AllowElement( Element element )
   {
      if (!_elementFilter.PassesFilter(element)) return false;

      Curve candidate = _curveProvider.GetCurve(element.Id);

      // A null join result counts as the curves not connecting, so the element is rejected.
      return _curveJoiner.Join(null, _curve, candidate) is not null;
   }

   public bool AllowReference( Reference reference, XYZ position )
   {
      return true;
   }
}
