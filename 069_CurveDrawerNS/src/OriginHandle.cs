/*
 * Sketch element view for a length value that keeps the origin point passed with the window
 * handle.
 */
#region Namespaces

using Autodesk.Revit.DB;

#endregion

internal sealed class OriginHandle : SketchElementView
{
   private XYZ _origin;

   public OriginHandle( XYZ origin, nint windowHandle ) : base(windowHandle, InternalUnitType.Length)
   {
      _origin = origin;
   }
}
