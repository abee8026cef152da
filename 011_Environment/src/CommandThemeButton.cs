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

    public BitmapImage Image
    {
        get { return SmallIcon; }
    }

    public BitmapImage LargeImage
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

    public string Title
    {
        get { return StringDecoder.Decode(1483200114); }
    }

    public string Description
    {
        get { return TranslationHelper.GetTranslator().Translate(StringDecoder.Decode(1483200029)); }
    }

    public string RevitButtonName
    {
        get { return StringDecoder.Decode(1483200062); }
    }

    public string ClassName
    {
        get { return StringDecoder.Decode(1483200472); }
    }

    public string AvailabilityClassName
    {
        get { return string.Empty; }
    }

    public ContextualHelp ContextualHelp
    {
        get { return new ContextualHelp(ContextualHelpType.Url, StringDecoder.Decode(1483200502)); }
    }

    public string ToolTipText
    {
        get { return TranslationHelper.GetTranslator().Translate(StringDecoder.Decode(1483200427)); }
    }

    public string LongDescriptionText
    {
        get { return TranslationHelper.GetTranslator().Translate(StringDecoder.Decode(1483200323)); }
    }

    public BitmapImage PreviewImage
    {
        get { return null; }
    }

    public string FolderName
    {
        get { return string.Empty; }
    }

    public PushButtonData CreateButton(string version = "", string assemblyName = "Environment.dll")
    {
        // The version and assembly name arguments are ignored; the path always comes from this
        // assembly's own location.
        string path = new AssemblyLocationResolver().ResolvePath(this, string.Empty, StringDecoder.Decode(1483168793));
        return new PushButtonBuilder().BuildPushButton(this, path);
    }
}
