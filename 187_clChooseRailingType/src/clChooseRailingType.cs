/*
 * Empty public class whose constructor takes no arguments and does nothing.
 */
namespace clChooseRailingType
{
	public class clChooseRailingType
	{
		public clChooseRailingType()
		{
		}
	}
}
