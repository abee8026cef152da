using System.Windows.Media.Imaging;
using Autodesk.Revit.UI;
using Environment;
using Microsoft.VisualBasic.CompilerServices;

/// <summary>
/// Ribbon entry for the command that writes the active project's parameters to an Excel file; its
/// icons are fixed and do not follow the theme.
/// </summary>
internal sealed class MainCommandButton : RibbonButtonBase {
    public BitmapImage SmallImage {
        get {
            return ResourceImages.ResourceImage264();
        }
    }
    public BitmapImage LargeImage {
        get {
            return ResourceImages.ResourceImage265();
        }
    }
    public string ButtonText {
        get {
            return "Сохранить AIR";
        }
    }
    public string Description {
        get {
            return TranslationHelper.GetTranslator().Translate("Записать параметры активного проекта в excel файл");
        }
    }
    public string RevitButtonName {
        get {
            return "SaveAIR";
        }
    }
    public string ClassName {
        get {
            return "Название: Сохранить AIR\r\n\r\n\r\n\r\nНаписать автору: example-author@mail.example";
        }
    }
    public string Notes {
        get {
            return "";
        }
    }
    public ContextualHelp ContextualHelp {
        get {
            return new ContextualHelp(ContextualHelpType.Url, "https://plugin-help.example/category/environment-help/saveair/");
        }
    }
    public string ToolTipText {
        get {
            return TranslationHelper.GetTranslator().Translate("SaveAIR help");
        }
    }
    public string LongDescriptionText {
        get {
            return TranslationHelper.GetTranslator().Translate("Открыть страницу с описанием скрипта на сайте разработчика");
        }
    }
    public BitmapImage PreviewImage {
        get {
            return null;
        }
    }
    public string FolderName {
        get {
            return "SaveAIR";
        }
    }
    public PushButtonData CreateButton(string folder = "", string assemblyName = "Environment.dll") {
        ResourcePathFinder resolver = new ResourcePathFinder();
        // The VB ordinal comparison returns a positive value only when folder sorts after
        // "save-air", so such folders are replaced; an empty or earlier-sorting folder passes
        // through unchanged.
        if (Operators.CompareString(folder, "save-air", false) > 0) {
            folder = "save-air";
        }
        // Resolution uses the possibly replaced folder together with the caller's assembly name,
        // so both arguments affect the resulting path.
        string path = ((PathResolverBase)resolver).ResolvePath(this, folder, assemblyName);
        // The resolved path is handed to the builder with this instance, which supplies labels,
        // icons and help.
        return new PushButtonBuilder().BuildPushButton(this, path);
    }
}
