using Autodesk.Revit.UI;
using System.Windows.Media.Imaging;

/// <summary>
/// Ribbon button with no folder or long description; its path never depends on the requested
/// version.
/// </summary>
sealed class CompactRibbonButton : RibbonButtonBase
{
    public string AssemblyName => StringDecoder.Decode(1483168793);

    public string ButtonText => TranslationHelper.GetTranslator().Translate(StringDecoder.Decode(1483207426));

    public string RevitButtonName => StringDecoder.Decode(1483182509);

    public string ClassName => StringDecoder.Decode(1483182416);

    public string AvailabilityClassName => string.Empty;

    public BitmapImage Image => Environment.ResourceImages.ResourceImage251();

    public BitmapImage LargeImage => Environment.ResourceImages.ResourceImage252();

    public ContextualHelp ContextualHelp
    {
        get
        {
            return new ContextualHelp(ContextualHelpType.Url, StringDecoder.Decode(1483201826));
        }
    }

    public string ToolTipText => TranslationHelper.GetTranslator().Translate(StringDecoder.Decode(1483182449));

    /// <summary>
    /// Empty long description, so the tooltip has no extended text.
    /// </summary>
    public string LongDescriptionText => string.Empty;

    public BitmapImage PreviewImage => null;

    /// <summary>
    /// Empty folder name: this button's library is not kept in a versioned subfolder.
    /// </summary>
    public string FolderName => string.Empty;

    /// <summary>
    /// The version and assemblyFileName arguments are ignored; the resolver always gets an empty
    /// version and a fixed decoded file name.
    /// </summary>
    public PushButtonData CreateButton(string version = "", string assemblyFileName = "Environment.dll")
    {
        var path = new AssemblyLocationResolver().ResolvePath(this, string.Empty, StringDecoder.Decode(1483168793));
        return new PushButtonBuilder().BuildPushButton(this, path);
    }
}
