using System.Windows.Media.Imaging;
using Autodesk.Revit.UI;
using Environment;

/// <summary>
/// Ribbon button whose icons are fixed and do not follow the light or dark theme; its command path
/// is looked up in a version folder.
/// </summary>
internal sealed class AddinRibbonButton : RibbonButtonBase
{
    public AddinRibbonButton()
    {
    }

    public override string AssemblyName
    {
        get { return StringDecoder.Decode(1483178977); }
    }

    public override string RevitButtonToolTip
    {
        get { return TranslationHelper.GetTranslator().Translate(StringDecoder.Decode(1483178881)); }
    }

    public override string RevitButtonName
    {
        get { return StringDecoder.Decode(1483210069); }
    }

    public override string ClassName
    {
        get { return StringDecoder.Decode(1483178925); }
    }

    public override string GuideID
    {
        get { return string.Empty; }
    }

    public override BitmapImage SmallImage
    {
        get { return ResourceImages.ResourceImage157(); }
    }

    public override BitmapImage LargeImage
    {
        get { return ResourceImages.ResourceImage158(); }
    }

    public override ContextualHelp ContextualHelp
    {
        get { return new ContextualHelp(ContextualHelpType.Url, StringDecoder.Decode(1483201304)); }
    }

    public override string ToolTipText
    {
        get { return TranslationHelper.GetTranslator().Translate(StringDecoder.Decode(1483178817)); }
    }

    public override string LongDescriptionText
    {
        get { return TranslationHelper.GetTranslator().Translate(StringDecoder.Decode(1483178852)); }
    }

    public override BitmapImage PreviewImage
    {
        get { return null; }
    }

    public override string FolderName
    {
        get { return StringDecoder.Decode(1483210069); }
    }

    public override PushButtonData CreateButton(string version = "", string assemblyName = "Environment.dll")
    {
        // The path comes from the version folder search, so the version passed in decides which
        // copy of the command assembly is used.
        string path = new ResourcePathFinder().ResolvePath(this, version, assemblyName);
        return new PushButtonBuilder().BuildPushButton(this, path);
    }
}
