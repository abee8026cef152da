/*
 * Captures two lines, their directions and a centre position at construction. Every field is
 * readonly, so the instance's state cannot change after the constructor finishes.
 */
#region Namespaces

using Autodesk.Revit.DB;
using XYZ = Autodesk.Revit.DB.XYZ;

#endregion

internal sealed class LineIntersector
{
   private readonly   XYZ            _centerPosition;
   private readonly   XYZ            _lineDirection;
   private readonly   XYZ            _originalLineDirection;
   private readonly   Line           _line;
   private readonly   Line           _originalLine;
   /// <summary>
   /// Readonly but not assigned by the constructor, so it stays null.
   /// </summary>
   private readonly   double?        _projection;

   /// <summary>
   /// Direction is read from both lines here, so passing a null line throws.
   /// </summary>
   public LineIntersector( Line originalLine, Line line, XYZ centerPosition )
   {
      _centerPosition = centerPosition;
      _line = originalLine;
      _originalLine = line;
      _lineDirection = originalLine.Direction;
      _originalLineDirection = line.Direction;
   }
}
