/*
 * Defines a ribbon push button whose icons follow the UI theme, with UpdateIcon exposed through
 * Environment.IThemeButton. The constructor picks icons for the current theme. SmallImage and
 * LargeImage read the backing fields, so after UpdateIcon they return the new pair. Names,
 * tooltips, help link and preview image come from decoded strings, the translator and embedded
 * resources. CreateButton ignores its parameters and resolves the path through
 * AssemblyLocationResolver with a decoded assembly name.
 */
using Autodesk.Revit.UI;
using System.Windows.Media.Imaging;

sealed class ThemedRibbonButton : RibbonButtonBase, Environment.IThemeButton
{
    /// <summary>
    /// Set only by UpdateIcon or the public setters, and read through SmallImage and LargeImage.
    /// </summary>
    private BitmapImage smallIcon;
    private BitmapImage largeIcon;

    public ThemedRibbonButton()
    {
        // Sets both icons during construction, before anything reads them.
        this.UpdateIcon(UIThemeManager.CurrentTheme);
    }

    public override BitmapImage SmallImage => SmallIcon;

    public override BitmapImage LargeImage => LargeIcon;

    public BitmapImage SmallIcon { get => this.smallIcon; set => this.smallIcon = value; }

    public BitmapImage LargeIcon { get => this.largeIcon; set => this.largeIcon = value; }

    public void UpdateIcon(UITheme theme)
    {
        // Only Dark selects the dark pair; every other theme value falls through to the light
        // pair.
        if (theme == UITheme.Dark)
        {
            this.SmallIcon = Environment.ResourceImages.ResourceImage237();
            this.LargeIcon = Environment.ResourceImages.ResourceImage238();
        }
        else
        {
            this.SmallIcon = Environment.ResourceImages.ResourceImage235();
            this.LargeIcon = Environment.ResourceImages.ResourceImage236();
        }
    }

    public override string AssemblyName => StringDecoder.Decode(1483179393);

    public override string RevitButtonToolTip => TranslationHelper.GetTranslator().Translate(StringDecoder.Decode(1483184978));

    public override string RevitButtonName => StringDecoder.Decode(1483185056);

    public override string ClassName => StringDecoder.Decode(1483179434);

    public override string GuideID => string.Empty;

    public override ContextualHelp ContextualHelp
    {
        get
        {
            return new ContextualHelp(ContextualHelpType.Url, StringDecoder.Decode(1483179343));
        }
    }

    public override string ToolTipText => TranslationHelper.GetTranslator().Translate(StringDecoder.Decode(1483179274));

    public override string LongDescriptionText => TranslationHelper.GetTranslator().Translate(StringDecoder.Decode(1483179305));

    /// <summary>
    /// Unlike SmallImage and LargeImage, the preview image does not depend on the theme.
    /// </summary>
    public override BitmapImage PreviewImage => Environment.ResourceImages.ResourceImage255();

    public override string FolderName => string.Empty;

    public override PushButtonData CreateButton(string version = "", string assemblyFileName = "Environment.dll")
    {
        // The version and assemblyFileName arguments are ignored. The same decoded value as
        // AssemblyName is passed as the assembly file name.
        var path = new AssemblyLocationResolver().ResolvePath(this, string.Empty, StringDecoder.Decode(1483168793));
        return new PushButtonBuilder().BuildPushButton(this, path);
    }
}
