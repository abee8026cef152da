/*
 * Holds a document and two curve elements. Only the document is set by the constructor, so both
 * elements start null.
 */
#region Namespaces

using Autodesk.Revit.DB;
using CurveDrawerNS.Entities.CurveElementManagerNS;

#endregion

internal sealed class ElementPair
{
   private Document _document;
   private EnvCurveElement _firstElement;
   private EnvCurveElement _secondElement;

   public ElementPair( Document document )
   {
      _document = document;
   }
}
