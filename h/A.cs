// The maker's hidden-string accessor (namespace h.S) of the Rhino import's windows: the encrypted strings are not shipped,
// so each key comes back as text.
namespace h.S
{
	internal static class A
	{
		internal static string fz(int key)
		{
			return "#" + key;
		}
	}
}
