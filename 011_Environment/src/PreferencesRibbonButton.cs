using System.Windows.Media.Imaging;
using Autodesk.Revit.UI;
using Environment;

/// <summary>
/// Theme-aware button for settings; resolved beside this assembly.
/// </summary>
internal sealed class PreferencesRibbonButton : RibbonButtonBase, IThemeButton
{
    public PreferencesRibbonButton()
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
    /// Any theme other than Light gets the dark icon pair.
    /// </summary>
    public void UpdateIcon(UITheme theme)
    {
        if (theme == UITheme.Light)
        {
            SmallIcon = ResourceImages.ResourceImage241();
            LargeIcon = ResourceImages.ResourceImage242();
            return;
        }
        SmallIcon = ResourceImages.ResourceImage239();
        LargeIcon = ResourceImages.ResourceImage240();
    }

    public override string AssemblyName
    {
        get { return StringDecoder.Decode(1483192753); }
    }

    public override string RevitButtonToolTip
    {
        get { return TranslationHelper.GetTranslator().Translate(StringDecoder.Decode(1483185129)); }
    }

    public override string RevitButtonName
    {
        get { return StringDecoder.Decode(1483192665); }
    }

    public override string ClassName
    {
        get { return StringDecoder.Decode(1483192654); }
    }

    public override string GuideID
    {
        get { return string.Empty; }
    }

    public override ContextualHelp ContextualHelp
    {
        get { return new ContextualHelp(ContextualHelpType.Url, StringDecoder.Decode(1483192679)); }
    }

    public override string ToolTipText
    {
        get { return TranslationHelper.GetTranslator().Translate(StringDecoder.Decode(1483192613)); }
    }

    public override string LongDescriptionText
    {
        get { return TranslationHelper.GetTranslator().Translate(StringDecoder.Decode(1483192007)); }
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
        // The version and assembly name arguments are ignored here.
        string path = new AssemblyLocationResolver().ResolvePath(this, string.Empty, StringDecoder.Decode(1483168793));
        return new PushButtonBuilder().BuildPushButton(this, path);
    }
}
