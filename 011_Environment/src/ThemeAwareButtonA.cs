/*
 * A ribbon push button whose icons follow Revit's UI theme. The constructor registers the instance
 * in a shared dictionary and picks icons for the current theme. Calling UpdateIcon later swaps the
 * cached pair. SmallImage and LargeImage only return that cache. The other properties are fixed
 * values, with empty description texts.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media.Imaging;
using Autodesk.Revit.UI;
using Environment;
using Process = System.Diagnostics.Process;

internal sealed class ThemeAwareButtonA : RibbonButtonBase, IThemeButton
{
    private BitmapImage _SmallIcon;

    private BitmapImage _LargeIcon;

    /// <summary>
    /// The dictionary key is this instance. Dictionary.Add throws ArgumentException if the same key
    /// is already present.
    /// </summary>
    public ThemeAwareButtonA(ref Dictionary<IThemeButton, RibbonItem> themeButtons)
    {
        // The entry's RibbonItem starts as null, so anything that reads the dictionary must expect
        // null values.
        themeButtons.Add(this, null);
        // Icons are set here so that SmallImage and LargeImage are not null when the builder first
        // reads them.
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
        get { return _SmallIcon; }
        set { _SmallIcon = value; }
    }

    public BitmapImage LargeIcon
    {
        get { return _LargeIcon; }
        set { _LargeIcon = value; }
    }

    public void UpdateIcon(UITheme theme)
    {
        // Only Dark picks the first pair, and every other theme value goes to the else branch.
        if (theme == UITheme.Dark)
        {
            SmallIcon = ResourceImages.ResourceImage055();
            LargeIcon = ResourceImages.ResourceImage056();
        }
        else
        {
            SmallIcon = ResourceImages.ResourceImage057();
            LargeIcon = ResourceImages.ResourceImage058();
        }
    }

    public override string AssemblyName
    {
        get
        {
            // This is the same fixed name that CreateButton passes to the resolver.
            return StringDecoder.jb(1483168793);
        }
    }

    public override string RevitButtonToolTip
    {
        get
        {
            return TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483181856));
        }
    }

    public override string RevitButtonName
    {
        get { return StringDecoder.jb(1483181260); }
    }

    public override string ClassName
    {
        get { return StringDecoder.jb(1483181297); }
    }

    public override string GuideID
    {
        get { return string.Empty; }
    }

    public override ContextualHelp ContextualHelp
    {
        get
        {
            return new(ContextualHelpType.Url, StringDecoder.jb(1483201826));
        }
    }

    public override string ToolTipText
    {
        // Both description texts are empty and not translated.
        get { return string.Empty; }
    }

    public override string LongDescriptionText
    {
        get { return string.Empty; }
    }

    public override BitmapImage PreviewImage
    {
        get { return null; }
    }

    public override string FolderName
    {
        get { return string.Empty; }
    }

    public override PushButtonData CreateButton(string version = "", string assemblyFileName = "Environment.dll")
    {
        // Both parameters are ignored, and the path always comes from the fixed name above.
        var path = new AssemblyLocationResolver().ResolvePath(this, string.Empty, StringDecoder.jb(1483168793));
        return new PushButtonBuilder().BuildPushButton(this, path);
    }
}
