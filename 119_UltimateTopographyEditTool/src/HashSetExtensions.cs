using System.Collections.Generic;
using System.Linq;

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
