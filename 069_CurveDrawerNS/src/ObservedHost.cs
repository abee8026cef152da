/*
 * Element resolver with a curve index set at construction; the constructor does not set the
 * document.
 */
#region Namespaces

using Autodesk.Revit.DB;

#endregion

internal sealed class ObservedHost : IElementResolver
{
   private readonly CurveIndexBase _curveIndex;
   private Document _document;

   public ObservedHost( CurveIndexBase curveIndex )
   {
      _curveIndex = curveIndex;
   }
}
