/*
 * Exposes one Close method so callers can close without knowing the concrete type.
 */
namespace RangeLegend.Views
{
	public interface ICloseable
	{
		void Close();
	}
}
