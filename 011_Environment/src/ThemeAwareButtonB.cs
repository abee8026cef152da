using System;
using System.Windows.Media.Imaging;
using Autodesk.Revit.UI;
using Environment;
using Microsoft.VisualBasic.CompilerServices;
using Process = System.Diagnostics.Process;

/// <summary>
/// Theme-aware button that does not add itself to a theme map, so its icons follow the theme only
/// when UpdateIcon is called.
/// </summary>
internal sealed class ThemeAwareButtonB : RibbonButtonBase, IThemeButton
{
    private BitmapImage _SmallIcon;

    private BitmapImage _LargeIcon;

    public ThemeAwareButtonB()
    {
        UpdateIcon(UIThemeManager.CurrentTheme);
    }

    public BitmapImage GetSmallImage()
    {
        return SmallIcon;
    }

    public BitmapImage GetLargeImage()
    {
        return LargeIcon;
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
        if (theme == UITheme.Dark)
        {
            SmallIcon = ResourceImages.ResourceImage205();
            LargeIcon = ResourceImages.ResourceImage206();
        }
        else
        {
            SmallIcon = ResourceImages.ResourceImage203();
            LargeIcon = ResourceImages.ResourceImage204();
        }
    }

    public string RevitButtonName
    {
        get { return StringDecoder.jb(1483186087); }
    }

    public string GetResourceName()
    {
        return StringDecoder.jb(1483178811);
    }

    public string GetTooltipText()
    {
        return TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483185998));
    }

    public string ClassName
    {
        get { return StringDecoder.jb(1483178202); }
    }

    public string AvailabilityClassName
    {
        get { return string.Empty; }
    }

    public ContextualHelp GetContextualHelp()
    {
        return new(ContextualHelpType.Url, StringDecoder.jb(1483201304));
    }

    public string ToolTipText
    {
        get { return TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483178136)); }
    }

    public string LongDescriptionText
    {
        get { return TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483178173)); }
    }

    public BitmapImage PreviewImage
    {
        get { return null; }
    }

    public string FolderName
    {
        get { return StringDecoder.jb(1483210069); }
    }

    /// <summary>
    /// The version is reduced to one of two folder names: values that compare at or below the first
    /// threshold use it, and all higher values use the second.
    /// </summary>
    public PushButtonData CreateButton(string version = "", string assemblyFileName = "Environment.dll")
    {
        // CompareString compares strings in ordinal order, not numerically, so version strings
        // must have the same width for the threshold to hold.
        if (Operators.CompareString(version, StringDecoder.jb(1483168860), false) <= 0)
            version = StringDecoder.jb(1483168860);
        else
            version = StringDecoder.jb(1483168855);

        // A version subfolder segment is inserted before each occurrence of the separator string.
        // This affects every match in the path, not just the last.
        var path = ((PathResolverBase)new AssemblyLocationResolver()).ResolvePath(this, version, assemblyFileName)
            .Replace(StringDecoder.jb(1483198093), StringDecoder.jb(1483178070) + version + StringDecoder.jb(1483198093));
        return new PushButtonBuilder().BuildPushButton(this, path);
    }
}
