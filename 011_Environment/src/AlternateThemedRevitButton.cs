using Autodesk.Revit.UI;
using Environment;
using System.Windows.Media.Imaging;

/// <summary>
/// Theme-aware ribbon button like ThemedRevitButton but with its own icon pair and a non-empty
/// availability class.
/// </summary>
internal sealed class AlternateThemedRevitButton : RibbonButtonBase, IThemeButton
{
    private BitmapImage smallIcon;
    private BitmapImage largeIcon;

    public AlternateThemedRevitButton()
    {
        // Sets the icon pair for the current theme at construction so Image and LargeImage are
        // never read before being filled.
        UpdateIcon(UIThemeManager.CurrentTheme);
    }

    public BitmapImage Image
    {
        get
        {
            return SmallIcon;
        }
    }

    public BitmapImage LargeImage
    {
        get
        {
            return LargeIcon;
        }
    }

    public BitmapImage SmallIcon
    {
        get
        {
            return smallIcon;
        }
        set
        {
            smallIcon = value;
        }
    }

    public BitmapImage LargeIcon
    {
        get
        {
            return largeIcon;
        }
        set
        {
            largeIcon = value;
        }
    }

    /// <summary>
    /// Dark selects the dark icon pair; every other theme value gets the light pair.
    /// </summary>
    public void UpdateIcon(UITheme e)
    {
        if (e == UITheme.Dark)
        {
            SmallIcon = ResourceImages.ResourceImage201();
            LargeIcon = ResourceImages.ResourceImage202();
        }
        else
        {
            SmallIcon = ResourceImages.ResourceImage199();
            LargeIcon = ResourceImages.ResourceImage200();
        }
    }

    public string InternalName
    {
        get
        {
            return StringDecoder.jb(1483179203);
        }
    }

    public string GetDescription()
    {
        return TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483185247));
    }

    public string RevitButtonName
    {
        get
        {
            return StringDecoder.jb(1483185321);
        }
    }

    public string ClassName
    {
        get
        {
            return StringDecoder.jb(1483179023);
        }
    }

    /// <summary>
    /// Availability uses the same class name as ClassName, so one class both runs the command and
    /// decides when the button is enabled.
    /// </summary>
    public string AvailabilityClassName
    {
        get
        {
            return StringDecoder.jb(1483179023);
        }
    }

    public ContextualHelp GetContextualHelp()
    {
        return new ContextualHelp(ContextualHelpType.Url, StringDecoder.jb(1483183395));
    }

    public string ToolTipText
    {
        get
        {
            return TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483179485));
        }
    }

    public string LongDescriptionText
    {
        get
        {
            return TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483179509));
        }
    }

    public BitmapImage PreviewImage
    {
        get
        {
            return null;
        }
    }

    public string FolderName
    {
        get
        {
            return StringDecoder.jb(1483209881);
        }
    }

    /// <summary>
    /// The version is passed through without the upper cap that ThemedRevitButton applies.
    /// </summary>
    public PushButtonData CreateButton(string version = "", string assemblyName = "Environment.dll")
    {
        string buttonPath = new ResourcePathFinder().ResolvePath(this, version, assemblyName);
        return new PushButtonBuilder().BuildPushButton(this, buttonPath);
    }
}
