/*
 * Declares an empty public class with only a parameterless constructor.
 */
namespace EnvFtt
{
	public class AddinPlaceholder
	{
		public AddinPlaceholder()
		{
		}
	}
}
