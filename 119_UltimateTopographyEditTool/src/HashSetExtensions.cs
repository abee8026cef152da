using System.Collections.Generic;
using System.Linq;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal static class HashSetExtensions
{
	/// <summary>
	/// HashSet has no defined order, so "last" is whatever enumeration yields last, not the last
	/// added. An empty set returns default(T); a null item is returned but not removed.
	/// </summary>
	public static T PopLast<T>(this HashSet<T> hashSet)
	{
		T val = hashSet.LastOrDefault();
		if ((object)val != null)
		{
			hashSet.Remove(val);
		}
		return val;
	}
}
