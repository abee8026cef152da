/*
 * Provides WPF user controls, caching them in a dictionary keyed by arbitrary objects.
 */
using System.Collections.Generic;
using System.Windows.Controls;

internal sealed class ControlCache : IUserControlProvider
{
	private Dictionary<object, UserControl> controls;

	public ControlCache()
	{
	}
}
