/*
 * Offset applier keeping a curve provider, curve store and command helper from its constructor.
 * The document starts null and the offset starts at zero.
 */
#region Namespaces

using Autodesk.Revit.DB;

#endregion

internal sealed class SketchContext : IOffsetApplier
{
   private readonly CurveProvider _curveProvider;
   private readonly CurveStore _curveStore;
   private readonly CommandHelper _commandHelper;
   private Document _document;
   private double _offset;

   public SketchContext( CurveProvider curveProvider, CurveStore curveStore, CommandHelper commandHelper )
   {
      _curveProvider = curveProvider;
      _curveStore = curveStore;
      _commandHelper = commandHelper;
   }
}
