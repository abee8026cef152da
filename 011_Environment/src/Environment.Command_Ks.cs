using System.Windows.Media.Imaging;
using Autodesk.Revit.UI;
using Environment;

/// <summary>
/// Ribbon entry whose label and button name are both "MarkdownGenerator"; the icons stay the same
/// under either theme.
/// </summary>
internal sealed class AltCommandButton : RibbonButtonBase {
    public string ButtonText {
        get {
            return "MarkdownGenerator";
        }
    }
    public string Description {
        get {
            return TranslationHelper.GetTranslator().Translate("Create a table with the addresses of the selected views");
        }
    }
    public string RevitButtonName {
        get {
            return "MarkdownGenerator";
        }
    }
    public string ClassName {
        get {
            return "Name: MarkdownGenerator\n\nNote for the author of the script: example-author@mail.example\n";
        }
    }
    public string Notes {
        get {
            return "";
        }
    }
    public BitmapImage SmallImage {
        get {
            return ResourceImages.ResourceImage169();
        }
    }
    public BitmapImage LargeImage {
        get {
            return ResourceImages.ResourceImage170();
        }
    }
    /// <summary>
    /// This help link is the same one PlainCommandButton uses, so changing the target here does not
    /// change it there.
    /// </summary>
    public ContextualHelp ContextualHelp {
        get {
            return new ContextualHelp(ContextualHelpType.Url, "https://github.com/example-dev/environment_web/tree/main");
        }
    }
    public string ToolTipText {
        get {
            return TranslationHelper.GetTranslator().Translate("MarkdownGenerator help");
        }
    }
    public string LongDescriptionText {
        get {
            return TranslationHelper.GetTranslator().Translate("Open the script description page on the developer's website");
        }
    }
    public BitmapImage PreviewImage {
        get {
            return null;
        }
    }
    public string FolderName {
        get {
            return "MarkdownGenerator";
        }
    }
    /// <summary>
    /// Unlike the save-AIR button, folder and assemblyName are passed on unchanged, so an empty
    /// folder reaches the resolver as given.
    /// </summary>
    public PushButtonData CreateButton(string folder = "", string assemblyName = "Environment.dll") {
        string path = ((PathResolverBase)new ResourcePathFinder()).ResolvePath(this, folder, assemblyName);
        return new PushButtonBuilder().BuildPushButton(this, path);
    }
}
