/*
 * Another theme-aware ribbon button. It chooses dark or light icons at construction, and callers
 * can change them through UpdateIcon. It does not add itself to any shared dictionary, so only
 * code holding the instance can change its icons. CreateButton limits the requested version to one
 * of two fixed values and inserts it into the path from AssemblyLocationResolver.
 */
using System;
using System.Windows.Media.Imaging;
using Autodesk.Revit.UI;
using Environment;
using Microsoft.VisualBasic.CompilerServices;
using Process = System.Diagnostics.Process;

internal sealed class ThemeAwareButtonB : RibbonButtonBase, IThemeButton
{
    private BitmapImage _SmallIcon;

    private BitmapImage _LargeIcon;

    public ThemeAwareButtonB()
    {
        // Icons are chosen once here. Without a later UpdateIcon call they stay on the theme that
        // was current at construction.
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
        // Dark picks one pair, and every other theme value gets the other.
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

    public override string RevitButtonName
    {
        get { return StringDecoder.jb(1483186087); }
    }

    public override string AssemblyName
    {
        get
        {
            return StringDecoder.jb(1483178811);
        }
    }

    public override string RevitButtonToolTip
    {
        get
        {
            return TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483185998));
        }
    }

    public override string ClassName
    {
        get { return StringDecoder.jb(1483178202); }
    }

    public override string GuideID
    {
        get { return string.Empty; }
    }

    public override ContextualHelp ContextualHelp
    {
        get
        {
            return new(ContextualHelpType.Url, StringDecoder.jb(1483201304));
        }
    }

    public override string ToolTipText
    {
        get { return TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483178136)); }
    }

    public override string LongDescriptionText
    {
        get { return TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483178173)); }
    }

    public override BitmapImage PreviewImage
    {
        get { return null; }
    }

    public override string FolderName
    {
        get { return StringDecoder.jb(1483210069); }
    }

    public override PushButtonData CreateButton(string version = "", string assemblyFileName = "Environment.dll")
    {
        // The versions are compared as strings, character by character. For example "2025" sorts
        // below "2100", but "999" sorts above it. A version at or below the first fixed value
        // becomes that value, and anything above it becomes the second.
        if (Operators.CompareString(version, StringDecoder.jb(1483168860), false) <= 0)
            version = StringDecoder.jb(1483168860);
        else
            version = StringDecoder.jb(1483168855);

        // Every occurrence of the fixed substring in the resolved path gets a prefix and the
        // chosen version placed just before it. This is the same substring that the path finders
        // remove from AssemblyName.
        var path = new AssemblyLocationResolver().ResolvePath(this, version, assemblyFileName)
            .Replace(StringDecoder.jb(1483198093), StringDecoder.jb(1483178070) + version + StringDecoder.jb(1483198093));
        return new PushButtonBuilder().BuildPushButton(this, path);
    }
}
