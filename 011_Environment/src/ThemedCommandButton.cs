/*
 * Defines a ribbon button whose icons follow the UI theme. The constructor picks a dark or light
 * icon pair from UIThemeManager.CurrentTheme, and SmallImage and LargeImage return whatever the
 * icon fields currently hold. Through IThemeButton, UpdateIcon can be called again to swap the
 * pair. The other properties give fixed labels, translated tooltips, a help link and a preview
 * image, and CreateButton builds the PushButtonData from a path given by AssemblyLocationResolver.
 */
using System.Windows.Media.Imaging;
using Autodesk.Revit.UI;
using Environment;

internal sealed class ThemedCommandButton : RibbonButtonBase, IThemeButton {
    // Fields
    private BitmapImage _smallIcon;
    private BitmapImage _largeIcon;

    /// <summary>
    /// Loading the icons here means SmallImage and LargeImage already return the icons for the
    /// theme that is current at construction.
    /// </summary>
    public ThemedCommandButton() {
        UpdateIcon(UIThemeManager.CurrentTheme);
    }
    public override BitmapImage SmallImage {
        get {
            return SmallIcon;
        }
    }
    public override BitmapImage LargeImage {
        get {
            return LargeIcon;
        }
    }

    public BitmapImage SmallIcon {
        get {
            return _smallIcon;
        }
        set {
            _smallIcon = value;
        }
    }

    public BitmapImage LargeIcon {
        get {
            return _largeIcon;
        }
        set {
            _largeIcon = value;
        }
    }
    /// <summary>
    /// Any theme other than Dark, not only a light one, takes the second pair. Example: Dark gives
    /// images 245 and 246; every other value gives 243 and 244.
    /// </summary>
    public void UpdateIcon(UITheme theme) {
        if (theme == UITheme.Dark) {
            SmallIcon = ResourceImages.ResourceImage245();
            LargeIcon = ResourceImages.ResourceImage246();
            return;
        }
        SmallIcon = ResourceImages.ResourceImage243();
        LargeIcon = ResourceImages.ResourceImage244();
    }
    public override string AssemblyName {
        get {
            return "Поиск тегов";
        }
    }
    public override string RevitButtonToolTip {
        get {
            return TranslationHelper.GetTranslator().Translate("Поиск отсутствующих тегов на видах и в легендах");
        }
    }
    public override string RevitButtonName {
        get {
            return "Поиск тегов";
        }
    }
    public override string ClassName {
        get {
            return "Заметок нет";
        }
    }
    public override string GuideID {
        get {
            return "";
        }
    }
    public override ContextualHelp ContextualHelp {
        get {
            return new ContextualHelp(ContextualHelpType.Url, "https://github.com/example-author/scripts/wiki/%D0%9F%D0%BE%D0%B8%D1%81%D0%BA-%D1%82%D0%B5%D0%B3%D0%BE%D0%B2");
        }
    }
    public override string ToolTipText {
        get {
            return TranslationHelper.GetTranslator().Translate("Tag Searcher help page");
        }
    }
    public override string LongDescriptionText {
        get {
            return TranslationHelper.GetTranslator().Translate("Открыть страницу с описанием скрипта на сайте разработчика");
        }
    }
    public override BitmapImage PreviewImage {
        get {
            return ResourceImages.ResourceImage268();
        }
    }
    public override string FolderName {
        get {
            return "";
        }
    }
    /// <summary>
    /// Both parameters are ignored. Resolution always uses an empty folder and Environment.dll.
    /// </summary>
    public override PushButtonData CreateButton(string folder = "", string assemblyName = "Environment.dll") {
        string path = new AssemblyLocationResolver().ResolvePath(this, "", "Environment.dll");
        return new PushButtonBuilder().BuildPushButton(this, path);
    }
}
