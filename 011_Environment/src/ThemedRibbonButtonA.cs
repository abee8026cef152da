/*
 * Defines a ribbon push button whose icons follow the UI theme. The constructor loads the pair for
 * the current theme, and UpdateIcon can swap them later, because SmallImage and LargeImage read
 * the settable icon properties on each access. Texts come from decoded keys, some of them
 * translated. CreateButton resolves the path with ResourcePathFinder before building the button.
 */
using System.Windows.Media.Imaging;
using Autodesk.Revit.UI;
using Environment;

internal sealed class ThemedRibbonButtonA : RibbonButtonBase, IThemeButton
{
    public BitmapImage SmallIcon { get; set; }
    public BitmapImage LargeIcon { get; set; }

    public ThemedRibbonButtonA()
    {
        this.UpdateIcon(UIThemeManager.CurrentTheme);
    }

    // Implement the SmallBitmap property
    public override BitmapImage SmallImage => this.SmallIcon;

    // Implement the LargeBitmap property
    public override BitmapImage LargeImage => this.LargeIcon;

    public void UpdateIcon(UITheme theme)
    {
        // Light gets one icon pair, and every other theme value gets the other pair.
        if (theme == UITheme.Light)
        {
            this.SmallIcon = ResourceImages.ResourceImage161();
            this.LargeIcon = ResourceImages.ResourceImage162();
        }
        else
        {
            this.SmallIcon = ResourceImages.ResourceImage159();
            this.LargeIcon = ResourceImages.ResourceImage160();
        }
    }

    public override string AssemblyName => StringDecoder.Decode(1483193581);

    public override string RevitButtonToolTip => TranslationHelper.GetTranslator().Translate(StringDecoder.Decode(1483205099));

    public override string RevitButtonName => StringDecoder.Decode(1483198328);

    public override string ClassName => StringDecoder.Decode(1483193483);

    public override string GuideID => string.Empty;

    public override ContextualHelp ContextualHelp =>
        new ContextualHelp(ContextualHelpType.Url, StringDecoder.Decode(1483201049));

    public override string ToolTipText => TranslationHelper.GetTranslator().Translate(StringDecoder.Decode(1483193430));

    public override string LongDescriptionText => TranslationHelper.GetTranslator().Translate(StringDecoder.Decode(1483193451));

    public override BitmapImage PreviewImage => null;

    /// <summary>
    /// Decodes the same key as RevitButtonName, so both properties return the same text.
    /// </summary>
    public override string FolderName => StringDecoder.Decode(1483198328);

    public override PushButtonData CreateButton(string version = "", string assemblyFullName = "Environment.dll")
    {
        var path = new ResourcePathFinder().ResolvePath(this, version, assemblyFullName);
        return new PushButtonBuilder().BuildPushButton(this, path);
    }
}
