/*
 * Defines a ribbon push button whose two icons track the UI theme. They are loaded for the current
 * theme at construction and replaced whenever UpdateIcon is called, since the image properties
 * only return the stored icons. Names and help come from decoded keys, and the descriptive texts
 * are translated on each read.
 */
using System.Windows.Media.Imaging;
using Autodesk.Revit.UI;
using Environment;

internal sealed class ThemedRibbonButtonB : RibbonButtonBase, IThemeButton
{
    public BitmapImage SmallIcon { get; set; }
    public BitmapImage LargeIcon { get; set; }

    public ThemedRibbonButtonB()
    {
        this.UpdateIcon(UIThemeManager.CurrentTheme);
    }

    // Implement the SmallBitmap property
    public override BitmapImage SmallImage => this.SmallIcon;

    // Implement the LargeBitmap property
    public override BitmapImage LargeImage => this.LargeIcon;

    public void UpdateIcon(UITheme theme)
    {
        // Only UITheme.Light selects this pair; any other value falls to the else branch.
        if (theme == UITheme.Light)
        {
            this.SmallIcon = ResourceImages.ResourceImage249();
            this.LargeIcon = ResourceImages.ResourceImage250();
        }
        else
        {
            this.SmallIcon = ResourceImages.ResourceImage247();
            this.LargeIcon = ResourceImages.ResourceImage248();
        }
    }

    public override string AssemblyName => StringDecoder.Decode(1483188725);

    public override string RevitButtonToolTip => TranslationHelper.GetTranslator().Translate(StringDecoder.Decode(1483188624));

    public override string RevitButtonName => StringDecoder.Decode(1483188670);

    public override string ClassName => StringDecoder.Decode(1483188645);

    public override string GuideID => string.Empty;

    public override ContextualHelp ContextualHelp =>
        new ContextualHelp(ContextualHelpType.Url, StringDecoder.Decode(1483188598));

    public override string ToolTipText => TranslationHelper.GetTranslator().Translate(StringDecoder.Decode(1483188535));

    public override string LongDescriptionText => TranslationHelper.GetTranslator().Translate(StringDecoder.Decode(1483187916));

    public override BitmapImage PreviewImage => null;

    public override string FolderName => string.Empty;

    public override PushButtonData CreateButton(string version = "", string assemblyFullName = "Environment.dll")
    {
        // The version and assemblyFullName arguments are ignored. The resolver always receives an
        // empty version and a decoded assembly name, so every host version gets the same path.
        var path = new AssemblyLocationResolver().ResolvePath(this, string.Empty, StringDecoder.Decode(1483168793));
        return new PushButtonBuilder().BuildPushButton(this, path);
    }
}
