using System.Windows.Media.Imaging;
using Autodesk.Revit.UI;
using Environment;

/// <summary>
/// Button with fixed icons; its command path is looked up in a version folder named by FolderName.
/// </summary>
internal sealed class ExportRibbonButton : RibbonButtonBase
{
    public ExportRibbonButton()
    {
    }

    public override string AssemblyName
    {
        get { return StringDecoder.Decode(1483190112); }
    }

    public override string RevitButtonToolTip
    {
        get { return TranslationHelper.GetTranslator().Translate(StringDecoder.Decode(1483190026)); }
    }

    public override string RevitButtonName
    {
        get { return StringDecoder.Decode(1483190071); }
    }

    public override string ClassName
    {
        get { return StringDecoder.Decode(1483189471); }
    }

    public override string GuideID
    {
        get { return string.Empty; }
    }

    public override BitmapImage SmallImage
    {
        get { return ResourceImages.ResourceImage171(); }
    }

    public override BitmapImage LargeImage
    {
        get { return ResourceImages.ResourceImage172(); }
    }

    public override ContextualHelp ContextualHelp
    {
        get { return new ContextualHelp(ContextualHelpType.Url, StringDecoder.Decode(1483201049)); }
    }

    public override string ToolTipText
    {
        get { return TranslationHelper.GetTranslator().Translate(StringDecoder.Decode(1483189476)); }
    }

    public override string LongDescriptionText
    {
        get { return TranslationHelper.GetTranslator().Translate(StringDecoder.Decode(1483189432)); }
    }

    public override BitmapImage PreviewImage
    {
        get { return null; }
    }

    public override string FolderName
    {
        get { return StringDecoder.Decode(1483189328); }
    }

    /// <summary>
    /// The default assembly name must match this assembly's file name, or the folder path built
    /// from it is wrong.
    /// </summary>
    public override PushButtonData CreateButton(string version = "", string assemblyName = "Environment.dll")
    {
        // The version passed in picks which version subfolder supplies the command assembly.
        string path = new ResourcePathFinder().ResolvePath(this, version, assemblyName);
        return new PushButtonBuilder().BuildPushButton(this, path);
    }
}
