/*
 * Revit selection filter that accepts every element and every reference, and reports the hovered
 * model point through a callback when the screen cursor has moved.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using System;
using Cursor = System.Windows.Forms.Cursor;
using Point = System.Drawing.Point;

internal sealed partial class CursorSelectionFilter : ISelectionFilter
{
	private Action<XYZ> pointHovered;

	private Point? lastCursorPosition;

	private bool allowElements;

	public CursorSelectionFilter()
	{
		allowElements = true;
	}

	public bool AllowElement(Element element)
	{
		return allowElements;
	}

	public bool AllowReference(Reference reference, XYZ position)
	{
		Point cursorPosition = Cursor.Position;
		// If HasMoved reports no change, the reference is still accepted but no callback fires, so
		// hit tests repeated at one cursor spot notify once.
		if (!HasMoved(cursorPosition, lastCursorPosition))
		{
			return true;
		}
		// The position is stored before notifying, so the next call compares against this one.
		lastCursorPosition = cursorPosition;
		pointHovered?.Invoke(position);
		return true;
	}
}
