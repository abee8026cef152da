/*
 * Curve store keeping a curve provider and a connector preview host from its constructor. It also
 * holds callbacks for start, finish and cancel, delegates to get and set a count, and delegates to
 * read the first and last indices.
 */
#region Namespaces

using System;
using Autodesk.Revit.DB;

#endregion

internal sealed class SketchController : CurveStore
{
   private readonly CurveProvider _curveProvider;
   private readonly IConnectorPreviewHost _connectorPreviewHost;
   private Action _onStarted;
   private Action _onFinished;
   private Action _onCancelled;
   /// <summary>
   /// All delegates start null, and invoking one before it is assigned throws
   /// NullReferenceException.
   /// </summary>
   private Func<int> _getCount;
   private Action<int> _setCount;
   private Document _document;
   private Func<int> _getFirstIndex;
   private Func<int> _getLastIndex;

   public SketchController( CurveProvider curveProvider, IConnectorPreviewHost connectorPreviewHost )
   {
      _curveProvider = curveProvider;
      _connectorPreviewHost = connectorPreviewHost;
   }
}
