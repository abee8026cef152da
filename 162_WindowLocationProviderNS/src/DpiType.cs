/*
 * Enumerates three DPI kinds: effective, angular and raw, valued 0–2.
 */
namespace WindowLocationProviderNS
{
	public enum DpiType
	{
		Effective = 0,
		Angular = 1,
		Raw = 2,
	}
}
