/*
 * Defines a ribbon push button with theme-dependent icons. The pair is chosen in the constructor
 * from the current theme and can be replaced through UpdateIcon, which SmallImage and LargeImage
 * then reflect. Texts come from decoded keys, with tooltips and descriptions translated on every
 * read.
 */
using System.Windows.Media.Imaging;
using Autodesk.Revit.UI;
using Environment;

internal sealed class ThemedRibbonButtonC : RibbonButtonBase, IThemeButton
{
    public BitmapImage SmallIcon { get; set; }
    public BitmapImage LargeIcon { get; set; }

    public ThemedRibbonButtonC()
    {
        this.UpdateIcon(UIThemeManager.CurrentTheme);
    }

    // Implement the SmallBitmap property
    public override BitmapImage SmallImage => this.SmallIcon;

    // Implement the LargeBitmap property
    public override BitmapImage LargeImage => this.LargeIcon;

    public void UpdateIcon(UITheme theme)
    {
        // A Light theme selects one icon pair; any other theme selects the second pair.
        if (theme == UITheme.Light)
        {
            this.SmallIcon = ResourceImages.ResourceImage113();
            this.LargeIcon = ResourceImages.ResourceImage114();
        }
        else
        {
            this.SmallIcon = ResourceImages.ResourceImage111();
            this.LargeIcon = ResourceImages.ResourceImage112();
        }
    }

    public override string AssemblyName => StringDecoder.Decode(1483191967);

    public override string RevitButtonToolTip => TranslationHelper.GetTranslator().Translate(StringDecoder.Decode(1483191997));

    public override string RevitButtonName => StringDecoder.Decode(1483191896);

    public override string ClassName => StringDecoder.Decode(1483191884);

    public override string GuideID => string.Empty;

    public override ContextualHelp ContextualHelp =>
        new ContextualHelp(ContextualHelpType.Url, StringDecoder.Decode(1483191918));

    public override string ToolTipText => TranslationHelper.GetTranslator().Translate(StringDecoder.Decode(1483191852));

    public override string LongDescriptionText => TranslationHelper.GetTranslator().Translate(StringDecoder.Decode(1483192270));

    public override BitmapImage PreviewImage => null;

    public override string FolderName => string.Empty;

    public override PushButtonData CreateButton(string version = "", string assemblyFullName = "Environment.dll")
    {
        // Ignores both parameters. It passes an empty version and the same decoded assembly key as
        // ThemedRibbonButtonB, so the path does not depend on the host version.
        var path = new AssemblyLocationResolver().ResolvePath(this, string.Empty, StringDecoder.Decode(1483168793));
        return new PushButtonBuilder().BuildPushButton(this, path);
    }
}
