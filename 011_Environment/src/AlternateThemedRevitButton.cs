/*
 * Supplies the settings that one Revit ribbon push button is built from, with icons that follow
 * the UI theme. The constructor passes UIThemeManager.CurrentTheme to UpdateIcon, which stores a
 * small and a large image in fields. SmallImage and LargeImage return those stored images rather
 * than loading new ones on each read. The user-facing texts pass through the current translator
 * every time they are read. CreateButton resolves a resource path for this instance and hands both
 * the instance and the path to PushButtonBuilder.
 */
using Autodesk.Revit.UI;
using Environment;
using System.Windows.Media.Imaging;

internal sealed class AlternateThemedRevitButton : RibbonButtonBase, IThemeButton
{
    private BitmapImage smallIcon;
    private BitmapImage largeIcon;

    public AlternateThemedRevitButton()
    {
        // Runs before any image property can be read, so SmallImage and LargeImage are never null
        // from construction on. A later theme change shows only if UpdateIcon is called again.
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
    /// Any value other than Dark takes the else branch and gets the light pair. Both fields are
    /// replaced together, so the small and large icons always match one theme.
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

    public override string AssemblyName
    {
        get
        {
            return StringDecoder.jb(1483179203);
        }
    }

    public override string RevitButtonToolTip
    {
        get
        {
            return TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483185247));
        }
    }

    public override string RevitButtonName
    {
        get
        {
            return StringDecoder.jb(1483185321);
        }
    }

    public override string ClassName
    {
        get
        {
            return StringDecoder.jb(1483179023);
        }
    }

    /// <summary>
    /// Returns the same value as ClassName, while the other buttons in this document return an
    /// empty GuideID.
    /// </summary>
    public override string GuideID
    {
        get
        {
            return StringDecoder.jb(1483179023);
        }
    }

    public override ContextualHelp ContextualHelp
    {
        get
        {
            return new ContextualHelp(ContextualHelpType.Url, StringDecoder.jb(1483183395));
        }
    }

    public override string ToolTipText
    {
        get
        {
            return TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483179485));
        }
    }

    public override string LongDescriptionText
    {
        get
        {
            return TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483179509));
        }
    }

    public override BitmapImage PreviewImage
    {
        get
        {
            return null;
        }
    }

    public override string FolderName
    {
        get
        {
            return StringDecoder.jb(1483209881);
        }
    }

    /// <summary>
    /// The version and assemblyName arguments reach ResolvePath unchanged; unlike
    /// ThemedRevitButton, no cap is applied to version.
    /// </summary>
    public override PushButtonData CreateButton(string version = "", string assemblyName = "Environment.dll")
    {
        string buttonPath = new ResourcePathFinder().ResolvePath(this, version, assemblyName);
        return new PushButtonBuilder().BuildPushButton(this, buttonPath);
    }
}
