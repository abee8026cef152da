/*
 * Defines the ribbon button for a command with Russian labels, translated tooltips, two icons and
 * a help link. CreateButton is the only member with logic: it substitutes a default folder when
 * none is given, then resolves the path with ResourcePathFinder and builds the button with
 * PushButtonBuilder. The Microsoft.VisualBasic import supplies Operators.CompareString, which that
 * check uses.
 */
using System.Windows.Media.Imaging;
using Autodesk.Revit.UI;
using Environment;
using Microsoft.VisualBasic.CompilerServices;

internal sealed class MainCommandButton : RibbonButtonBase {
    public override BitmapImage SmallImage {
        get {
            return ResourceImages.ResourceImage264();
        }
    }
    public override BitmapImage LargeImage {
        get {
            return ResourceImages.ResourceImage265();
        }
    }
    public override string AssemblyName {
        get {
            return "Сохранить AIR";
        }
    }
    public override string RevitButtonToolTip {
        get {
            return TranslationHelper.GetTranslator().Translate("Записать параметры активного проекта в excel файл");
        }
    }
    public override string RevitButtonName {
        get {
            return "SaveAIR";
        }
    }
    public override string ClassName {
        get {
            return "Название: Сохранить AIR\r\n\r\n\r\n\r\nНаписать автору: example-author@mail.example";
        }
    }
    public override string GuideID {
        get {
            return "";
        }
    }
    public override ContextualHelp ContextualHelp {
        get {
            return new ContextualHelp(ContextualHelpType.Url, "https://plugin-help.example/category/environment-help/saveair/");
        }
    }
    public override string ToolTipText {
        get {
            return TranslationHelper.GetTranslator().Translate("SaveAIR help");
        }
    }
    public override string LongDescriptionText {
        get {
            return TranslationHelper.GetTranslator().Translate("Открыть страницу с описанием скрипта на сайте разработчика");
        }
    }
    public override BitmapImage PreviewImage {
        get {
            return null;
        }
    }
    /// <summary>
    /// Returns "SaveAIR", which differs from the "save-air" that CreateButton substitutes.
    /// CreateButton does not read this property; it uses its own default.
    /// </summary>
    public override string FolderName {
        get {
            return "SaveAIR";
        }
    }
    public override PushButtonData CreateButton(string folder = "", string assemblyName = "Environment.dll") {
        // A new resolver is created on each call, so no resolver state carries over between calls.
        ResourcePathFinder resolver = new ResourcePathFinder();
        // The VB ordinal comparison returns zero only when folder is null or empty, so only
        // such a folder is replaced with "save-air"; any caller-supplied folder passes
        // through unchanged.
        if (Operators.CompareString(folder, "", false) == 0) {
            folder = "save-air";
        }
        // Example: CreateButton() with no arguments resolves with folder "save-air" and
        // "Environment.dll"; CreateButton("x") keeps "x".
        string path = resolver.ResolvePath(this, folder, assemblyName);
        return new PushButtonBuilder().BuildPushButton(this, path);
    }
}
