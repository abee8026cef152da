/*
 * Static shared list of window handles plus a collecting flag.
 */
using System;
using System.Collections.Generic;

internal static class WindowHandleCollector
{
	private static bool isCollecting = false;

	public static List<IntPtr> windowHandles = new List<IntPtr>();
}
