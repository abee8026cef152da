using System.Windows.Media.Imaging;
using Autodesk.Revit.UI;

internal static class ButtonImageExtensions
{
    /// <summary>
    /// Always returns null; the return value carries nothing.
    /// </summary>
    public static object SetButtonImages(PushButtonData buttonData, BitmapImage image, BitmapImage largeImage)
    {
        buttonData.Image = image;
        buttonData.LargeImage = largeImage;
        return null;
    }

    public static void SetToolTipImage(PushButtonData buttonData, BitmapImage toolTipImage)
    {
        // A null image leaves any tooltip image already set unchanged.
        if (toolTipImage != null)
        {
            buttonData.ToolTipImage = toolTipImage;
        }
    }
}
