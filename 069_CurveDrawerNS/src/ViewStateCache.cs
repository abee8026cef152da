/*
 * Dimension service holding a last update time, a cursor position, a pending action, a scheduled
 * flag and a lock object.
 */
using System;
using Point = System.Drawing.Point;

internal sealed class ViewStateCache : DimensionService
{
	private DateTime? lastUpdateTime;

	private Point? lastCursorPosition;

	private Action pendingAction;

	private bool isScheduled;

	private readonly object syncRoot = new object();

	public ViewStateCache()
	{
	}
}
