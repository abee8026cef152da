/*
 * Defines one ribbon push button from decoded strings, translated tooltips, embedded images and a
 * URL help link. It has no guide id, long description, preview image or folder. CreateButton
 * ignores the version and assembly file name it receives. It resolves a path through
 * AssemblyLocationResolver and passes the button and that path to PushButtonBuilder.
 */
using Autodesk.Revit.UI;
using System.Windows.Media.Imaging;

sealed class CompactRibbonButton : RibbonButtonBase
{
    public override string AssemblyName => StringDecoder.Decode(1483168793);

    /// <summary>
    /// GetTranslator and Translate run on every read, because the property is expression-bodied.
    /// </summary>
    public override string RevitButtonToolTip => TranslationHelper.GetTranslator().Translate(StringDecoder.Decode(1483207426));

    public override string RevitButtonName => StringDecoder.Decode(1483182509);

    public override string ClassName => StringDecoder.Decode(1483182416);

    public override string GuideID => string.Empty;

    public override BitmapImage SmallImage => Environment.ResourceImages.ResourceImage251();

    public override BitmapImage LargeImage => Environment.ResourceImages.ResourceImage252();

    public override ContextualHelp ContextualHelp
    {
        get
        {
            // A new ContextualHelp object is created on each access.
            return new ContextualHelp(ContextualHelpType.Url, StringDecoder.Decode(1483201826));
        }
    }

    public override string ToolTipText => TranslationHelper.GetTranslator().Translate(StringDecoder.Decode(1483182449));

    public override string LongDescriptionText => string.Empty;

    public override BitmapImage PreviewImage => null;

    public override string FolderName => string.Empty;

    public override PushButtonData CreateButton(string version = "", string assemblyFileName = "Environment.dll")
    {
        // The decoded value passed as the assembly file name is the same one returned by
        // AssemblyName.
        var path = new AssemblyLocationResolver().ResolvePath(this, string.Empty, StringDecoder.Decode(1483168793));
        return new PushButtonBuilder().BuildPushButton(this, path);
    }
}
