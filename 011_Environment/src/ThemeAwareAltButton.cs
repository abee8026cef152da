/*
 * Describes a ribbon push button whose icons follow the UI theme. The constructor picks icons for
 * the current theme, and UpdateIcon can swap them later; SmallImage and LargeImage simply return
 * what was stored last. Texts are translated on every read. CreateButton forwards the caller's
 * configuration and assemblyName to ResourcePathFinder and builds the button data with
 * PushButtonBuilder.
 */
using Autodesk.Revit.UI;
using System.Windows.Media.Imaging;
using Environment;

internal sealed class ThemeAwareAltButton : RibbonButtonBase, IThemeButton
{
    private BitmapImage smallIcon;
    private BitmapImage largeIcon;
    /// <summary>
    /// Unlike DictionaryThemeButton, this constructor does not register the instance anywhere. It
    /// only sets the icons for the current theme.
    /// </summary>
    public ThemeAwareAltButton()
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
            SmallIcon = ResourceImages.ResourceImage175();
            LargeIcon = ResourceImages.ResourceImage176();
        }
        else
        {
            SmallIcon = ResourceImages.ResourceImage173();
            LargeIcon = ResourceImages.ResourceImage174();
        }
    }

    public override string AssemblyName
    {
        get
        {
            return StringDecoder.jb(1483200948);
        }
    }

    public override string RevitButtonToolTip
    {
        get
        {
            // The translator is fetched on every read rather than cached.
            return TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483200840));
        }
    }

    public override string RevitButtonName
    {
        get
        {
            return StringDecoder.jb(1483200885);
        }
    }

    public override string ClassName
    {
        get
        {
            return StringDecoder.jb(1483200795);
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
            return new ContextualHelp(ContextualHelpType.ChmFile, StringDecoder.jb(1483200214));
        }
    }

    public override string ToolTipText
    {
        get
        {
            return TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483200148));
        }
    }

    public override string LongDescriptionText
    {
        get
        {
            return TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483200168));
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
    /// A non-empty folder name, which travels with this descriptor into ResourcePathFinder.
    /// </summary>
    public override string FolderName
    {
        get
        {
            return StringDecoder.jb(1483200064);
        }
    }

    /// <summary>
    /// Both parameters are passed through unchanged, so the resolved path can differ per
    /// configuration.
    /// </summary>
    public override PushButtonData CreateButton(string configuration = "", string assemblyName = "Environment.dll")
    {
        string assemblyPath = new ResourcePathFinder().ResolvePath(this, configuration, assemblyName);
        return new PushButtonBuilder().BuildPushButton(this, assemblyPath);
    }
}
