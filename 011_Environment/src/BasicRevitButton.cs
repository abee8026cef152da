using Autodesk.Revit.UI;
using Environment;
using System.Windows.Media.Imaging;

/// <summary>
/// Ribbon button with fixed icons that do not change with the interface theme.
/// </summary>
internal sealed class BasicRevitButton : RibbonButtonBase
{
    public BasicRevitButton()
    {
    }

    public string InternalName
    {
        get
        {
            return StringDecoder.jb(1483181484);
        }
    }

    public string GetDescription()
    {
        return TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483181393));
    }

    public string RevitButtonName
    {
        get
        {
            return StringDecoder.jb(1483181436);
        }
    }

    public string ClassName
    {
        get
        {
            return StringDecoder.jb(1483181421);
        }
    }

    public string AvailabilityClassName
    {
        get
        {
            return string.Empty;
        }
    }

    /// <summary>
    /// A new image is fetched from resources on every read, so the getter returns a fresh call each
    /// time rather than a cached field.
    /// </summary>
    public BitmapImage Image
    {
        get
        {
            return ResourceImages.ResourceImage121();
        }
    }

    public BitmapImage LargeImage
    {
        get
        {
            return ResourceImages.ResourceImage122();
        }
    }

    public ContextualHelp GetContextualHelp()
    {
        return new ContextualHelp(ContextualHelpType.Url, StringDecoder.jb(1483181369));
    }

    public string ToolTipText
    {
        get
        {
            return TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483180743));
        }
    }

    public string LongDescriptionText
    {
        get
        {
            return TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483180697));
        }
    }

    public BitmapImage PreviewImage
    {
        get
        {
            return null;
        }
    }

    /// <summary>
    /// Reuses the same encoded string as RevitButtonName, so the folder name always equals the
    /// button name.
    /// </summary>
    public string FolderName
    {
        get
        {
            return StringDecoder.jb(1483181436);
        }
    }

    /// <summary>
    /// Unlike the themed button, the version is not capped here; whatever the caller passes goes
    /// straight to ResolvePath.
    /// </summary>
    public PushButtonData CreateButton(string version = "", string assemblyName = "Environment.dll")
    {
        string buttonPath = new ResourcePathFinder().ResolvePath(this, version, assemblyName);
        return new PushButtonBuilder().BuildPushButton(this, buttonPath);
    }
}
