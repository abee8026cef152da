using System.Windows.Media.Imaging;
using Autodesk.Revit.UI;
using Environment;

/// <summary>
/// Button with fixed icons whose availability class is the same class as its command.
/// </summary>
internal sealed class AboutRibbonButton : RibbonButtonBase
{
    public AboutRibbonButton()
    {
    }

    public override string AssemblyName
    {
        get { return StringDecoder.Decode(1483188387); }
    }

    public override string RevitButtonToolTip
    {
        get { return TranslationHelper.GetTranslator().Translate(StringDecoder.Decode(1483188307)); }
    }

    public override string RevitButtonName
    {
        get { return StringDecoder.Decode(1483188337); }
    }

    public override string ClassName
    {
        get { return StringDecoder.Decode(1483188248); }
    }

    public override string GuideID
    {
        // Reusing the command class name means that class must also implement the availability
        // check.
        get { return StringDecoder.Decode(1483188248); }
    }

    public override BitmapImage SmallImage
    {
        get { return ResourceImages.ResourceImage225(); }
    }

    public override BitmapImage LargeImage
    {
        get { return ResourceImages.ResourceImage226(); }
    }

    public override ContextualHelp ContextualHelp
    {
        get { return new ContextualHelp(ContextualHelpType.Url, StringDecoder.Decode(1483183395)); }
    }

    public override string ToolTipText
    {
        get { return TranslationHelper.GetTranslator().Translate(StringDecoder.Decode(1483188231)); }
    }

    public override string LongDescriptionText
    {
        get { return TranslationHelper.GetTranslator().Translate(StringDecoder.Decode(1483188700)); }
    }

    public override BitmapImage PreviewImage
    {
        get { return null; }
    }

    public override string FolderName
    {
        get { return string.Empty; }
    }

    public override PushButtonData CreateButton(string version = "", string assemblyName = "Environment.dll")
    {
        // The version is ignored; the path always comes from this assembly's own location.
        string path = new AssemblyLocationResolver().ResolvePath(this, string.Empty, StringDecoder.Decode(1483168793));
        return new PushButtonBuilder().BuildPushButton(this, path);
    }
}
