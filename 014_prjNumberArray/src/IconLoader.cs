using System.Drawing;

/// <summary>
/// The numbering button's picture, a hidden resource of the maker's that the first commit does not hold: a plain grey
/// square in its place.
/// </summary>
internal static class IconLoader
{
	internal static Bitmap mb()
	{
		Bitmap bitmap = new Bitmap(32, 32);
		using (Graphics graphics = Graphics.FromImage(bitmap))
		{
			graphics.Clear(Color.Gray);
		}
		return bitmap;
	}
}
