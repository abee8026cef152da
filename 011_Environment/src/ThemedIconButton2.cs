/*
 * A theme-aware ribbon button that picks its icon pair from the current UI theme when constructed,
 * and again whenever UpdateIcon is called. Unlike the other buttons, it provides a preview image
 * for the tooltip. Its GuideID repeats ClassName, so one class acts as both command and
 * availability check. CreateButton resolves the assembly through AssemblyLocationResolver with
 * fixed arguments and ignores what the caller passes.
 */
using Autodesk.Revit.UI;
using System.Windows.Media.Imaging;
using Environment;

internal sealed class ThemedIconButton2 : RibbonButtonBase, IThemeButton
{
    public ThemedIconButton2()
    {
        // Sets the icons before SmallImage or LargeImage can be read.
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

    public BitmapImage SmallIcon { get; set; }

    public BitmapImage LargeIcon { get; set; }

    public void UpdateIcon(UITheme theme)
    {
        // Only the Light theme selects the first pair. Any other theme value falls through to the
        // second pair.
        if (theme == UITheme.Light)
        {
            SmallIcon = ResourceImages.ResourceImage229();
            LargeIcon = ResourceImages.ResourceImage230();
            return;
        }
        SmallIcon = ResourceImages.ResourceImage227();
        LargeIcon = ResourceImages.ResourceImage228();
    }

    public override string AssemblyName
    {
        get
        {
            return StringDecoder.Decode(1483187941);
        }
    }

    public override string RevitButtonToolTip
    {
        get
        {
            return (TranslationHelper.GetTranslator().Translate(StringDecoder.Decode(1483187854)));
        }
    }

    public override string RevitButtonName
    {
        get
        {
            return StringDecoder.Decode(1483187892);
        }
    }

    public override string ClassName
    {
        get
        {
            return StringDecoder.Decode(1483187878);
        }
    }

    public override string GuideID
    {
        get
        {
            // Matches ClassName, so PushButtonBuilder uses the command class as the availability
            // class name.
            return StringDecoder.Decode(1483187878);
        }
    }

    public override ContextualHelp ContextualHelp
    {
        get
        {
            return (new ContextualHelp(ContextualHelpType.Url, StringDecoder.Decode(1483194314)));
        }
    }

    public override string ToolTipText
    {
        get
        {
            return (TranslationHelper.GetTranslator().Translate(StringDecoder.Decode(1483187834)));
        }
    }

    public override string LongDescriptionText
    {
        get
        {
            return (TranslationHelper.GetTranslator().Translate(StringDecoder.Decode(1483187815)));
        }
    }

    public override BitmapImage PreviewImage
    {
        get
        {
            // PushButtonBuilder passes this image to SetToolTipImage, so the tooltip gets a
            // preview.
            return (ResourceImages.ResourceImage260());
        }
    }

    public override string FolderName
    {
        get
        {
            return string.Empty;
        }
    }

    public override PushButtonData CreateButton(string sVersion = "", string sAppPath = "Environment.dll")
    {
        // The caller's version and application file name are ignored. An empty version and a
        // decoded file name are passed instead.
        var folderOfPackage = new AssemblyLocationResolver().ResolvePath(this, string.Empty, StringDecoder.Decode(1483168793));
        return (new PushButtonBuilder().BuildPushButton(this, folderOfPackage));
    }
}
