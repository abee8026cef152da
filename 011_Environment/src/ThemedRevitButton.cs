/*
 * Supplies the settings for a Revit ribbon push button whose small and large icons follow the UI
 * theme. It uses its own images and text keys. The constructor applies UIThemeManager.CurrentTheme
 * through UpdateIcon, which fills the two icon fields that SmallImage and LargeImage return. The
 * translated texts are fetched from the current translator on every read. CreateButton differs
 * from the other buttons by capping the requested version at one fixed value before it resolves
 * the resource path and builds the button.
 */
using Autodesk.Revit.UI;
using Environment;
using Microsoft.VisualBasic.CompilerServices;
using System.Windows.Media.Imaging;

internal sealed class ThemedRevitButton : RibbonButtonBase, IThemeButton
{
    private BitmapImage smallIcon;
    private BitmapImage largeIcon;

    public ThemedRevitButton()
    {
        // Fills both icon fields before any image property is read. A later theme change shows
        // only if UpdateIcon is called again.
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

    public void UpdateIcon(UITheme e)
    {
        // Dark selects one icon pair and every other theme value selects the other. Both fields
        // are always set together.
        if (e == UITheme.Dark)
        {
            SmallIcon = ResourceImages.ResourceImage151();
            LargeIcon = ResourceImages.ResourceImage152();
        }
        else
        {
            SmallIcon = ResourceImages.ResourceImage149();
            LargeIcon = ResourceImages.ResourceImage150();
        }
    }

    public override string AssemblyName
    {
        get
        {
            return StringDecoder.jb(1483180357);
        }
    }

    public override string RevitButtonToolTip
    {
        get
        {
            return TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483180384));
        }
    }

    public override string RevitButtonName
    {
        get
        {
            return StringDecoder.jb(1483179691);
        }
    }

    public override string ClassName
    {
        get
        {
            return StringDecoder.jb(1483180341);
        }
    }

    public override string GuideID
    {
        get
        {
            // An empty string rather than null is returned, which matches BasicRevitButton but not
            // AlternateThemedRevitButton.
            return string.Empty;
        }
    }

    public override ContextualHelp ContextualHelp
    {
        get
        {
            return new ContextualHelp(ContextualHelpType.Url, StringDecoder.jb(1483201049));
        }
    }

    public override string ToolTipText
    {
        get
        {
            return TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483179773));
        }
    }

    public override string LongDescriptionText
    {
        get
        {
            return TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483179666));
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
            return StringDecoder.jb(1483180302);
        }
    }

    public override PushButtonData CreateButton(string version = "", string assemblyName = "Environment.dll")
    {
        ResourcePathFinder pathFinder = new ResourcePathFinder();
        // With textCompare false, Operators.CompareString compares ordinally, character by
        // character. Versions are therefore ordered as text and not as numbers. Any version that
        // sorts after the limit is replaced by the limit, while one equal to or before it passes
        // through unchanged.
        if (Operators.CompareString(version, StringDecoder.jb(1483168855), false) > 0)
        {
            version = StringDecoder.jb(1483168855);
        }

        // Path resolution has to see the capped version, so this call must stay after the check
        // above.
        string buttonPath = pathFinder.ResolvePath(this, version, assemblyName);
        return new PushButtonBuilder().BuildPushButton(this, buttonPath);
    }
}
