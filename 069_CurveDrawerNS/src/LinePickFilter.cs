/*
 * Selection filter that accepts every element. For a reference, it builds a candidate curve from
 * the two lines and the hover position, shows it through the optional preview callback, and
 * accepts only if a curve came back. The answer is cached against the screen cursor position.
 */
#region Namespaces

using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Point = System.Drawing.Point;

#endregion

internal sealed partial class LinePickFilter( UIApplication uiApplication, Line targetLine, Line line )
    : ISelectionFilter
{
   private readonly   Line        _targetLine = targetLine;
   private readonly   Line        _line       = line;
   private Point  _cursorPos;
   private bool   _preResult;
   private Action<IList<Curve>, double?>? _showCurve;

   public bool AllowElement( Element element )
   {
      return true;
   }

   public bool AllowReference( Reference reference, XYZ position )
   {
      var currentCursorPos = System.Windows.Forms.Cursor.Position;

      // If the cursor has not moved since the last call, the stored answer is returned without
      // rebuilding or re-showing the curve.
      if (IsSameCursorPos(_cursorPos, currentCursorPos)) return _preResult;

      _cursorPos = currentCursorPos;

      Curve? curve = new LineIntersector(_targetLine, _line, position).GetCurve();

      _showCurve?.Invoke(new List<Curve>() { curve }, null);

      // Stored so repeated calls at the same cursor position give the same answer.
      _preResult = curve != null;

      return _preResult;
   }
}
