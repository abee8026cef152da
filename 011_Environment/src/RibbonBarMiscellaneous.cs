/*
 * Two ribbon button descriptions whose icons follow the UI theme through IThemeButton. Each
 * constructor reads the current theme and calls UpdateIcon, which stores an icon pair that
 * SmallImage and LargeImage then return. ThemedLabelButton resolves its assembly through
 * ResourcePathFinder using the caller's arguments. ThemedPlainButton uses AssemblyLocationResolver
 * with fixed arguments, and it has empty tooltip and description texts.
 */
using Autodesk.Revit.UI;
using System.Windows.Media.Imaging;
using Environment;

internal sealed class ThemedLabelButton : RibbonButtonBase, IThemeButton
{
    public ThemedLabelButton()
    {
        // Sets the icons before SmallImage or LargeImage can be read. Without this call both would
        // return null until UpdateIcon runs.
        UpdateIcon(UIThemeManager.CurrentTheme);
    }

    public override BitmapImage SmallImage
    {
        get
        {
            // Returns whichever icon UpdateIcon or a setter stored last.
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
        // Only the Light theme selects the first pair. Every other theme value gets the second
        // pair.
        if (theme == UITheme.Light)
        {
            SmallIcon = ResourceImages.ResourceImage091();
            LargeIcon = ResourceImages.ResourceImage092();
            return;
        }
        SmallIcon = ResourceImages.ResourceImage089();
        LargeIcon = ResourceImages.ResourceImage090();
    }

    public override string AssemblyName
    {
        get
        {
            return StringDecoder.Decode(1483199476);
        }
    }

    public override string RevitButtonToolTip
    {
        get
        {
            return (TranslationHelper.GetTranslator().Translate(StringDecoder.Decode(1483192292)));
        }
    }

    public override string RevitButtonName
    {
        get
        {
            return StringDecoder.Decode(1483192206);
        }
    }

    public override string ClassName
    {
        get
        {
            return StringDecoder.Decode(1483192241);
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
            return (new ContextualHelp(ContextualHelpType.Url, StringDecoder.Decode(1483192231)));
        }
    }

    public override string ToolTipText
    {
        get
        {
            return (TranslationHelper.GetTranslator().Translate(StringDecoder.Decode(1483192082)));
        }
    }

    public override string LongDescriptionText
    {
        get
        {
            return (TranslationHelper.GetTranslator().Translate(StringDecoder.Decode(1483192115)));
        }
    }

    public override BitmapImage PreviewImage
    {
        get
        {
            return (null);
        }
    }

    public override string FolderName
    {
        get
        {
            return StringDecoder.Decode(1483198676);
        }
    }

    public override PushButtonData CreateButton(string sVersion = "", string sAppPath = "Environment.dll")
    {
        // The caller's version and application file name are forwarded as given.
        var folderOfPackage = new ResourcePathFinder().ResolvePath(this, sVersion, sAppPath);
        return (new PushButtonBuilder().BuildPushButton(this, folderOfPackage));
    }
}

internal sealed class ThemedPlainButton : RibbonButtonBase, IThemeButton
{
    public ThemedPlainButton()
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

    public BitmapImage SmallIcon { get; set; }

    public BitmapImage LargeIcon { get; set; }

    public void UpdateIcon(UITheme theme)
    {
        if (theme == UITheme.Light)
        {
            SmallIcon = ResourceImages.ResourceImage047();
            LargeIcon = ResourceImages.ResourceImage048();
            return;
        }
        SmallIcon = ResourceImages.ResourceImage049();
        LargeIcon = ResourceImages.ResourceImage050();
    }

    public override string AssemblyName
    {
        get
        {
            // This decoded constant is also the file name that CreateButton passes to
            // AssemblyLocationResolver.
            return StringDecoder.Decode(1483168793);
        }
    }

    public override string RevitButtonToolTip
    {
        get
        {
            return (TranslationHelper.GetTranslator().Translate(StringDecoder.Decode(1483195826)));
        }
    }

    public override string RevitButtonName
    {
        get
        {
            return StringDecoder.Decode(1483195737);
        }
    }

    public override string ClassName
    {
        get
        {
            return StringDecoder.Decode(1483195721);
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
            return (new ContextualHelp(ContextualHelpType.Url, StringDecoder.Decode(1483201826)));
        }
    }

    public override string ToolTipText
    {
        get
        {
            // This description has no tooltip or long description text, unlike ThemedLabelButton,
            // which translates both.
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
            return (null);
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
        // Both of the caller's arguments are ignored. The resolver gets an empty version and this
        // class's own AssemblyName constant as the file name.
        var folderOfPackage = new AssemblyLocationResolver().ResolvePath(this, string.Empty, StringDecoder.Decode(1483168793));
        return (new PushButtonBuilder().BuildPushButton(this, folderOfPackage));
    }
}
