/*
 * Curve provider whose constructor takes its element filter from the checker and starts with an
 * empty map of curve elements.
 */
#region Namespaces

using System.Collections.Generic;
using Autodesk.Revit.DB;
using CurveDrawerNS.Entities.CurveElementManagerNS;

#endregion

internal sealed class ElementCurveSource : CurveProvider
{
   private Document _document;
   private readonly ElementFilter _elementFilter;
   /// <summary>
   /// Keyed by long values; empty after construction.
   /// </summary>
   private Dictionary<long, EnvCurveElement> _elements;

   public ElementCurveSource( CurveElementChecker curveElementChecker )
   {
      _elements = new Dictionary<long, EnvCurveElement>();
      _elementFilter = curveElementChecker.GetFilter();
   }
}
