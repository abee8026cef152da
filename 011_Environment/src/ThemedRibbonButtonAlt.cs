/*
 * Defines a theme-aware ribbon push button. It picks dark or light icon pairs in UpdateIcon, which
 * the constructor calls with the current theme. SmallImage and LargeImage read the fields
 * UpdateIcon sets, so a later theme call swaps what they return. Text comes from decoded strings
 * and the translator. CreateButton passes the caller's version and assembly file name to
 * VersionedPathFinder, and the resulting path goes to PushButtonBuilder.
 */
using Autodesk.Revit.UI;
using System.Windows.Media.Imaging;

sealed class ThemedRibbonButtonAlt : RibbonButtonBase, Environment.IThemeButton
{
    /// <summary>
    /// Backing storage for the theme icons. Changed only by UpdateIcon or the property setters.
    /// </summary>
    private BitmapImage smallIcon;
    private BitmapImage largeIcon;

    public ThemedRibbonButtonAlt()
    {
        // Ensures both icons are set before the first read of SmallImage or LargeImage.
        this.UpdateIcon(UIThemeManager.CurrentTheme);
    }

    public override BitmapImage SmallImage => SmallIcon;

    public override BitmapImage LargeImage => LargeIcon;

    public BitmapImage SmallIcon { get => this.smallIcon; set => this.smallIcon = value; }

    public BitmapImage LargeIcon { get => this.largeIcon; set => this.largeIcon = value; }

    public void UpdateIcon(UITheme theme)
    {
        // Any theme other than Dark gets the light pair.
        if (theme == UITheme.Dark)
        {
            this.SmallIcon = Environment.ResourceImages.ResourceImage155();
            this.LargeIcon = Environment.ResourceImages.ResourceImage156();
        }
        else
        {
            this.SmallIcon = Environment.ResourceImages.ResourceImage153();
            this.LargeIcon = Environment.ResourceImages.ResourceImage154();
        }
    }

    public override string AssemblyName => StringDecoder.Decode(1483180825);

    public override string RevitButtonToolTip => TranslationHelper.GetTranslator().Translate(StringDecoder.Decode(1483179605));

    public override string RevitButtonName => StringDecoder.Decode(1483179634);

    public override string ClassName => StringDecoder.Decode(1483179617);

    public override string GuideID => string.Empty;

    public override ContextualHelp ContextualHelp
    {
        get
        {
            return new ContextualHelp(ContextualHelpType.Url, StringDecoder.Decode(1483201049));
        }
    }

    public override string ToolTipText => TranslationHelper.GetTranslator().Translate(StringDecoder.Decode(1483179989));

    public override string LongDescriptionText => TranslationHelper.GetTranslator().Translate(StringDecoder.Decode(1483180011));

    public override BitmapImage PreviewImage => null;

    /// <summary>
    /// A decoded folder name, different from RevitButtonName, used by the path finder to choose the
    /// tool folder.
    /// </summary>
    public override string FolderName => StringDecoder.Decode(1483209104);

    public override PushButtonData CreateButton(string version = "", string assemblyFileName = "Environment.dll")
    {
        // Version and assemblyFileName pass straight through, so the caller controls which
        // versioned folder is searched.
        var path = new VersionedPathFinder().ResolvePath(this, version, assemblyFileName);
        return new PushButtonBuilder().BuildPushButton(this, path);
    }
}
