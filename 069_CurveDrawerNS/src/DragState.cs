/*
 * Rubber-band tracker state: drag and active flags, nullable start and end points, and a change
 * callback.
 */
#region Namespaces

using System;
using Point = System.Drawing.Point;

#endregion

internal sealed class DragState : IRubberbandTracker
{
   private bool _isDragging;
   private Point? _startPoint;
   private Point? _endPoint;
   private bool _isActive;
   private Action _onChanged;
}
