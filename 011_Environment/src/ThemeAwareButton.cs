/*
 * Describes a ribbon push button whose icons follow the UI theme. The constructor picks icons for
 * the current theme, and UpdateIcon can swap them later; SmallImage and LargeImage return what was
 * stored last. Texts are translated on every read. CreateButton forwards the caller's
 * configuration and assemblyName to VersionedPathFinder and builds the button data with
 * PushButtonBuilder.
 */
using Autodesk.Revit.UI;
using System.Windows.Media.Imaging;
using Environment;

internal sealed class ThemeAwareButton : RibbonButtonBase, IThemeButton
{
    private BitmapImage smallIcon;
    private BitmapImage largeIcon;
    /// <summary>
    /// No registration happens here. The constructor only selects icons for the theme current at
    /// construction time.
    /// </summary>
    public ThemeAwareButton()
    {
        UpdateIcon(UIThemeManager.CurrentTheme);
    }

    public override BitmapImage SmallImage
    {
        get
        {
            return SmallIcon;
        }
    }

    public override BitmapImage LargeImage
    {
        get
        {
            return LargeIcon;
        }
    }

    /// <summary>
    /// The public setters let callers replace an icon directly, without going through UpdateIcon.
    /// </summary>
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

    public void UpdateIcon(UITheme theme)
    {
        // Only Dark selects the first pair of images. Every other theme value falls through to the
        // second pair.
        if (theme == UITheme.Dark)
        {
            SmallIcon = ResourceImages.ResourceImage155();
            LargeIcon = ResourceImages.ResourceImage156();
        }
        else
        {
            SmallIcon = ResourceImages.ResourceImage153();
            LargeIcon = ResourceImages.ResourceImage154();
        }
    }

    public override string AssemblyName
    {
        get
        {
            return StringDecoder.jb(1483180825);
        }
    }

    public override string RevitButtonToolTip
    {
        get
        {
            // The translator is fetched on every read rather than cached.
            return TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483179605));
        }
    }

    public override string RevitButtonName
    {
        get
        {
            return StringDecoder.jb(1483179909);
        }
    }

    public override string ClassName
    {
        get
        {
            return StringDecoder.jb(1483179617);
        }
    }

    public override string GuideID
    {
        get
        {
            return string.Empty;
        }
    }

    public override ContextualHelp ContextualHelp
    {
        get
        {
            return new ContextualHelp(ContextualHelpType.ChmFile, StringDecoder.jb(1483201049));
        }
    }

    public override string ToolTipText
    {
        get
        {
            return TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483179989));
        }
    }

    public override string LongDescriptionText
    {
        get
        {
            return TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483180011));
        }
    }

    /// <summary>
    /// No preview image is offered for this button.
    /// </summary>
    public override BitmapImage PreviewImage
    {
        get
        {
            return null;
        }
    }

    /// <summary>
    /// A non-empty folder name, which travels with this descriptor into VersionedPathFinder.
    /// </summary>
    public override string FolderName
    {
        get
        {
            return StringDecoder.jb(1483209104);
        }
    }

    /// <summary>
    /// Unlike the other buttons, this one resolves its path through VersionedPathFinder, passing
    /// the caller's configuration and assemblyName through unchanged.
    /// </summary>
    public override PushButtonData CreateButton(string configuration = "", string assemblyName = "Environment.dll")
    {
        string assemblyPath = new VersionedPathFinder().ResolvePath(this, configuration, assemblyName);
        return new PushButtonBuilder().BuildPushButton(this, assemblyPath);
    }
}
