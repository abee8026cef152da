/*
 * Defines a ribbon push button with decoded names and folder, translated tooltip texts, two fixed
 * resource icons, and no preview image or guide id. CreateButton passes its version and assembly
 * name unchanged to ButtonPathResolver and builds the button from the resulting path.
 */
using System.Windows.Media.Imaging;
using Autodesk.Revit.UI;
using Environment;

internal sealed class PlainRibbonButton2 : RibbonButtonBase
{
    public override string AssemblyName => StringDecoder.Decode(1483195638);

    /// <summary>
    /// RevitButtonToolTip and ToolTipText use separate keys, and each is translated again on every
    /// read.
    /// </summary>
    public override string RevitButtonToolTip => TranslationHelper.GetTranslator().Translate(StringDecoder.Decode(1483195539));

    public override string RevitButtonName => StringDecoder.Decode(1483195581);

    public override string ClassName => StringDecoder.Decode(1483195552);

    public override string GuideID => string.Empty;

    public override BitmapImage SmallImage => ResourceImages.ResourceImage009();

    public override BitmapImage LargeImage => ResourceImages.ResourceImage010();

    public override ContextualHelp ContextualHelp =>
        new ContextualHelp(ContextualHelpType.Url, StringDecoder.Decode(1483195414));

    public override string ToolTipText => TranslationHelper.GetTranslator().Translate(StringDecoder.Decode(1483195859));

    public override string LongDescriptionText => TranslationHelper.GetTranslator().Translate(StringDecoder.Decode(1483195892));

    public override BitmapImage PreviewImage => null;

    public override string FolderName => StringDecoder.Decode(1483195785);

    public override PushButtonData CreateButton(string version = "", string assemblyFullName = "Environment.dll")
    {
        var path = new ButtonPathResolver().ResolvePath(this, version, assemblyFullName);
        return new PushButtonBuilder().BuildPushButton(this, path);
    }
}
