/*
 * Describes one ribbon push button whose small and large icons follow the UI theme. On
 * construction it adds itself to a dictionary the caller passes in, with no ribbon item yet, and
 * picks icons for the current theme. UpdateIcon can be called later to swap them, and SmallImage
 * and LargeImage return whatever UpdateIcon stored last. CreateButton resolves an assembly path
 * and hands this descriptor to PushButtonBuilder.
 */
using Autodesk.Revit.UI;
using System.Collections.Generic;
using System.Windows.Media.Imaging;
using Environment;

internal sealed class DictionaryThemeButton : RibbonButtonBase, IThemeButton
{
    private BitmapImage smallIcon;
    private BitmapImage largeIcon;
    /// <summary>
    /// Dictionary.Add throws if this instance is already a key. The null value is a placeholder for
    /// the RibbonItem.
    /// </summary>
    public DictionaryThemeButton(ref Dictionary<IThemeButton, RibbonItem> themeButtons)
    {
        themeButtons.Add(this, null);
        // Runs after registration, so both icon fields are set before any caller can read
        // SmallImage or LargeImage.
        UpdateIcon(UIThemeManager.CurrentTheme);
    }

    public override string AssemblyName
    {
        get
        {
            return StringDecoder.jb(1483168793);
        }
    }

    public override string RevitButtonToolTip
    {
        get
        {
            return TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483180948));
        }
    }

    public override string RevitButtonName
    {
        get
        {
            return StringDecoder.jb(1483180935);
        }
    }

    public override string ClassName
    {
        get
        {
            return StringDecoder.jb(1483180979);
        }
    }

    public override string GuideID
    {
        get
        {
            return string.Empty;
        }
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

    public override ContextualHelp ContextualHelp
    {
        get
        {
            // A new ContextualHelp object is built on every read.
            return new ContextualHelp(ContextualHelpType.ChmFile, StringDecoder.jb(1483201826));
        }
    }

    public override string ToolTipText
    {
        get
        {
            return string.Empty;
        }
    }

    public override string LongDescriptionText
    {
        get
        {
            return string.Empty;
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
            return string.Empty;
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
            SmallIcon = ResourceImages.ResourceImage063();
            LargeIcon = ResourceImages.ResourceImage064();
        }
        else
        {
            SmallIcon = ResourceImages.ResourceImage065();
            LargeIcon = ResourceImages.ResourceImage066();
        }
    }

    /// <summary>
    /// Both parameters are ignored. The resolver always gets an empty configuration and the fixed
    /// value from StringDecoder.jb(1483168793), the same value AssemblyName returns.
    /// </summary>
    public override PushButtonData CreateButton(string configuration = "", string assemblyName = "Environment.dll")
    {
        string assemblyPath = new AssemblyLocationResolver().ResolvePath(this, string.Empty, StringDecoder.jb(1483168793));
        return new PushButtonBuilder().BuildPushButton(this, assemblyPath);
    }
}
