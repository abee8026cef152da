/*
 * Defines a theme-aware ribbon push button. UpdateIcon sets a dark or light icon pair, and the
 * constructor calls it with the current theme. SmallImage and LargeImage read the fields it sets,
 * so a later theme update changes them. Text comes from decoded strings and the translator.
 * CreateButton forwards the caller's version and assembly file name to ResourcePathFinder, and the
 * resolved path goes to PushButtonBuilder.
 */
using Autodesk.Revit.UI;
using System.Windows.Media.Imaging;

sealed class ThemedRibbonButtonSecondary : RibbonButtonBase, Environment.IThemeButton
{
    /// <summary>
    /// Written only by UpdateIcon or the public setters, and read through SmallImage and
    /// LargeImage.
    /// </summary>
    private BitmapImage smallIcon;
    private BitmapImage largeIcon;

    public ThemedRibbonButtonSecondary()
    {
        // Picks icons for the theme in effect at construction, so they are set before the first
        // read.
        this.UpdateIcon(UIThemeManager.CurrentTheme);
    }

    public override BitmapImage SmallImage => SmallIcon;

    public override BitmapImage LargeImage => LargeIcon;

    public BitmapImage SmallIcon { get => this.smallIcon; set => this.smallIcon = value; }

    public BitmapImage LargeIcon { get => this.largeIcon; set => this.largeIcon = value; }

    public void UpdateIcon(UITheme theme)
    {
        // Only Dark selects the dark pair; every other theme value gets the light pair.
        if (theme == UITheme.Dark)
        {
            this.SmallIcon = Environment.ResourceImages.ResourceImage131();
            this.LargeIcon = Environment.ResourceImages.ResourceImage132();
        }
        else
        {
            this.SmallIcon = Environment.ResourceImages.ResourceImage129();
            this.LargeIcon = Environment.ResourceImages.ResourceImage130();
        }
    }

    public override string AssemblyName => StringDecoder.Decode(1483200671);

    public override string RevitButtonToolTip => TranslationHelper.GetTranslator().Translate(StringDecoder.Decode(1483200698));

    public override string RevitButtonName => StringDecoder.Decode(1483200678);

    public override string ClassName => StringDecoder.Decode(1483200588);

    public override string GuideID => string.Empty;

    public override ContextualHelp ContextualHelp
    {
        get
        {
            return new ContextualHelp(ContextualHelpType.Url, StringDecoder.Decode(1483200533));
        }
    }

    public override string ToolTipText => TranslationHelper.GetTranslator().Translate(StringDecoder.Decode(1483200979));

    public override string LongDescriptionText => TranslationHelper.GetTranslator().Translate(StringDecoder.Decode(1483201014));

    public override BitmapImage PreviewImage => null;

    /// <summary>
    /// A decoded value, distinct from RevitButtonName, naming the tool folder under the assembly's
    /// directory.
    /// </summary>
    public override string FolderName => StringDecoder.Decode(1483200909);

    public override PushButtonData CreateButton(string version = "", string assemblyFileName = "Environment.dll")
    {
        // The caller's version and assembly file name pass through unchanged, selecting the
        // versioned subfolder searched.
        var path = new ResourcePathFinder().ResolvePath(this, version, assemblyFileName);
        return new PushButtonBuilder().BuildPushButton(this, path);
    }
}
