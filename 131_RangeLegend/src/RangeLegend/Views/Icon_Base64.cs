using System.Windows.Media;

namespace RangeLegend.Views
{
	/// <summary>
	/// The window icon of this add-in. The first commit holds no icon text of its own: the
	/// add-in's shared icon stands for it.
	/// </summary>
	public static class Icon_Base64
	{
		public static ImageSource GetValueOfThisAssebly()
		{
			return LocalizationManager.LoadIconSource();
		}
	}
}
