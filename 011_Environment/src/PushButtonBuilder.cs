/*
 * Turns a ribbon button description into Revit PushButtonData, with the assembly path supplied by
 * the caller.
 */
using Autodesk.Revit.UI;

internal sealed class PushButtonBuilder
{
    public PushButtonBuilder()
    {
    }

    public PushButtonData BuildPushButton(RibbonButtonBase button, string assemblyPath)
    {
        // GuideID becomes the availability class name, so buttons that return an empty GuideID set
        // no availability class.
        PushButtonData pushButtonData = new PushButtonData(button.RevitButtonName, button.RevitButtonToolTip, assemblyPath, button.ClassName) { AvailabilityClassName = button.GuideID };
        ButtonImageExtensions.SetButtonImages(pushButtonData, button.SmallImage, button.LargeImage);
        pushButtonData.ToolTip = button.ToolTipText;
        pushButtonData.LongDescription = button.LongDescriptionText;
        ButtonImageExtensions.SetToolTipImage(pushButtonData, button.PreviewImage);
        return pushButtonData;
    }
}
