/*
 * Defines one ribbon push button for the RibbonButtonBase pipeline. Its names and help address
 * come from decoded keys, its tooltips and descriptions are translated on each read, and its icons
 * are two fixed resource images. CreateButton resolves the assembly path, rewrites part of it
 * according to the host version number, and then hands it to the shared PushButtonBuilder.
 */
using System;
using System.Windows.Media.Imaging;
using Autodesk.Revit.UI;
using Environment;

internal sealed class DefaultRibbonButton2 : RibbonButtonBase
{
    public override string AssemblyName => StringDecoder.Decode(1483189318);

    public override string RevitButtonToolTip => TranslationHelper.GetTranslator().Translate(StringDecoder.Decode(1483185264));

    public override string RevitButtonName => StringDecoder.Decode(1483189274);

    public override string ClassName => StringDecoder.Decode(1483189248);

    /// <summary>
    /// Decodes the same key as ClassName, so both properties return identical text.
    /// </summary>
    public override string GuideID => StringDecoder.Decode(1483189248);

    public override BitmapImage SmallImage => ResourceImages.ResourceImage215();

    public override BitmapImage LargeImage => ResourceImages.ResourceImage216();

    public override ContextualHelp ContextualHelp =>
        new ContextualHelp(ContextualHelpType.Url, StringDecoder.Decode(1483183395));

    public override string ToolTipText => TranslationHelper.GetTranslator().Translate(StringDecoder.Decode(1483189725));

    public override string LongDescriptionText => TranslationHelper.GetTranslator().Translate(StringDecoder.Decode(1483189744));

    public override BitmapImage PreviewImage => null;

    public override string FolderName => string.Empty;

    public override PushButtonData CreateButton(string version = "", string assemblyFullName = "Environment.dll")
    {
        var path = new AssemblyLocationResolver().ResolvePath(this, version, assemblyFullName);
        // The version string is parsed as an integer and falls into one of three bands: below
        // 2024, 2025 and above, or exactly 2024 (the default case). For example, "2023" takes the
        // first case, "2026" the second and "2024" the default. Each band replaces the same
        // decoded substring of the path with its own decoded replacement.
        switch (Convert.ToInt32(version))
        {
            case < 2024:
                path = path.Replace(StringDecoder.Decode(1483198093), StringDecoder.Decode(1483189655));
                break;
            case >= 2025:
                path = path.Replace(StringDecoder.Decode(1483198093), StringDecoder.Decode(1483189639));
                break;
            default:
                path = path.Replace(StringDecoder.Decode(1483198093), StringDecoder.Decode(1483189687));
                break;
        }

        return new PushButtonBuilder().BuildPushButton(this, path);
    }
}
