using System.Windows.Media.Imaging;
using Autodesk.Revit.UI;
using Environment;

/// <summary>
/// Theme-aware button whose command assembly is resolved beside this assembly.
/// </summary>
internal sealed class CommandThemeButton : RibbonButtonBase, IThemeButton
{
    public CommandThemeButton()
    {
        // Icons are set from the current theme at once, so Image and LargeImage are never null
        // when the button data is built.
        UpdateIcon(UIThemeManager.CurrentTheme);
    }

    public override BitmapImage SmallImage
    {
        get { return SmallIcon; }
    }

    public override BitmapImage LargeImage
    {
        get { return LargeIcon; }
    }

    public BitmapImage SmallIcon { get; set; }

    public BitmapImage LargeIcon { get; set; }

    /// <summary>
    /// Any theme other than Light gets the dark icon pair; callers must rebuild or refresh the
    /// ribbon item to show them.
    /// </summary>
    public void UpdateIcon(UITheme theme)
    {
        if (theme == UITheme.Light)
        {
            SmallIcon = ResourceImages.ResourceImage001();
            LargeIcon = ResourceImages.ResourceImage002();
            return;
        }
        SmallIcon = ResourceImages.ResourceImage007();
        LargeIcon = ResourceImages.ResourceImage008();
    }

    public override string AssemblyName
    {
        get { return StringDecoder.Decode(1483200114); }
    }

    public override string RevitButtonToolTip
    {
        get { return TranslationHelper.GetTranslator().Translate(StringDecoder.Decode(1483200029)); }
    }

    public override string RevitButtonName
    {
        get { return StringDecoder.Decode(1483200062); }
    }

    public override string ClassName
    {
        get { return StringDecoder.Decode(1483200472); }
    }

    public override string GuideID
    {
        get { return string.Empty; }
    }

    public override ContextualHelp ContextualHelp
    {
        get { return new ContextualHelp(ContextualHelpType.Url, StringDecoder.Decode(1483200502)); }
    }

    public override string ToolTipText
    {
        get { return TranslationHelper.GetTranslator().Translate(StringDecoder.Decode(1483200427)); }
    }

    public override string LongDescriptionText
    {
        get { return TranslationHelper.GetTranslator().Translate(StringDecoder.Decode(1483200323)); }
    }

    public override BitmapImage PreviewImage
    {
        get { return null; }
    }

    public override string FolderName
    {
        get { return string.Empty; }
    }

    public override PushButtonData CreateButton(string version = "", string assemblyName = "Environment.dll")
    {
        // The version and assembly name arguments are ignored; the path always comes from this
        // assembly's own location.
        string path = new AssemblyLocationResolver().ResolvePath(this, string.Empty, StringDecoder.Decode(1483168793));
        return new PushButtonBuilder().BuildPushButton(this, path);
    }
}
