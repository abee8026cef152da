/*
 * Describes one Revit ribbon push button: fixed names, translated tooltip texts, two icons from
 * the resource images and a help link, all read through the RibbonButtonBase properties.
 * CreateButton resolves a path through ResourcePathFinder using the caller's folder and assembly
 * name, then passes the button and that path to PushButtonBuilder. Each translated text fetches
 * the translator again on every read.
 */
using System.Windows.Media.Imaging;
using Autodesk.Revit.UI;
using Environment;

internal sealed class AltCommandButton : RibbonButtonBase {
    public override string AssemblyName {
        get {
            return "MarkdownGenerator";
        }
    }
    public override string RevitButtonToolTip {
        get {
            return TranslationHelper.GetTranslator().Translate("Create a table with the addresses of the selected views");
        }
    }
    public override string RevitButtonName {
        get {
            return "MarkdownGenerator";
        }
    }
    /// <summary>
    /// Returns a fixed multi-line note text, not a type name. The newline characters are part of
    /// the value wherever this property is used.
    /// </summary>
    public override string ClassName {
        get {
            return "Name: MarkdownGenerator\n\nNote for the author of the script: example-author@mail.example\n";
        }
    }
    public override string GuideID {
        get {
            return "";
        }
    }
    public override BitmapImage SmallImage {
        get {
            return ResourceImages.ResourceImage169();
        }
    }
    public override BitmapImage LargeImage {
        get {
            return ResourceImages.ResourceImage170();
        }
    }
    public override ContextualHelp ContextualHelp {
        get {
            return new ContextualHelp(ContextualHelpType.Url, "https://github.com/example-dev/environment_web/tree/main");
        }
    }
    public override string ToolTipText {
        get {
            return TranslationHelper.GetTranslator().Translate("MarkdownGenerator help");
        }
    }
    public override string LongDescriptionText {
        get {
            return TranslationHelper.GetTranslator().Translate("Open the script description page on the developer's website");
        }
    }
    public override BitmapImage PreviewImage {
        get {
            return null;
        }
    }
    public override string FolderName {
        get {
            return "MarkdownGenerator";
        }
    }
    /// <summary>
    /// Unlike the buttons that use AssemblyLocationResolver, this one passes both arguments
    /// through, so a folder supplied by the caller changes the resolved path.
    /// </summary>
    public override PushButtonData CreateButton(string folder = "", string assemblyName = "Environment.dll") {
        string path = new ResourcePathFinder().ResolvePath(this, folder, assemblyName);
        return new PushButtonBuilder().BuildPushButton(this, path);
    }
}
