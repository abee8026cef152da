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

    public string Title
    {
        get { return StringDecoder.Decode(1483178977); }
    }

    public string Description
    {
        get { return TranslationHelper.GetTranslator().Translate(StringDecoder.Decode(1483178881)); }
    }

    public string RevitButtonName
    {
        get { return StringDecoder.Decode(1483210069); }
    }

    public string ClassName
    {
        get { return StringDecoder.Decode(1483178925); }
    }

    public string AvailabilityClassName
    {
        get { return string.Empty; }
    }

    public BitmapImage Image
    {
        get { return ResourceImages.ResourceImage157(); }
    }

    public BitmapImage LargeImage
    {
        get { return ResourceImages.ResourceImage158(); }
    }

    public ContextualHelp ContextualHelp
    {
        get { return new ContextualHelp(ContextualHelpType.Url, StringDecoder.Decode(1483201304)); }
    }

    public string ToolTipText
    {
        get { return TranslationHelper.GetTranslator().Translate(StringDecoder.Decode(1483178817)); }
    }

    public string LongDescriptionText
    {
        get { return TranslationHelper.GetTranslator().Translate(StringDecoder.Decode(1483178852)); }
    }

    public BitmapImage PreviewImage
    {
        get { return null; }
    }

    public string FolderName
    {
        get { return StringDecoder.Decode(1483210069); }
    }

    public PushButtonData CreateButton(string version = "", string assemblyName = "Environment.dll")
    {
        // The path comes from the version folder search, so the version passed in decides which
        // copy of the command assembly is used.
        string path = new ResourcePathFinder().ResolvePath(this, version, assemblyName);
        return new PushButtonBuilder().BuildPushButton(this, path);
    }
}
