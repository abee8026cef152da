/*
 * Navigation commands subclass holding a single Guid field set by its initializer.
 */
using System;

internal sealed class GuidHolder : NavigationCommands
{
	private Guid id = new Guid("00000000-0000-0000-0000-000000000000");

	public GuidHolder()
	{
	}
}
