/*
 * Defines Revit ribbon push buttons for the Environment assembly. Each class derives from
 * RibbonButtonBase and supplies fixed metadata: an internal button name, a command class name, a
 * help file, translated texts and icons. Each CreateButton resolves a path and passes it with the
 * button object to PushButtonBuilder, returning the PushButtonData it builds. The theme-aware
 * buttons implement IThemeButton: they keep a small/large icon pair in backing fields, choose that
 * pair in UpdateIcon from the Revit UI theme, and call UpdateIcon from the constructor so the
 * image getters have values before any read. AssemblyPathResolver searches a per-button folder
 * next to the executing assembly for a versioned DLL and falls back to the button's AssemblyName.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Media.Imaging;
using Environment;

/// <summary>
/// Ribbon button whose icons depend on the Revit UI theme. It reads the current theme once at
/// construction, and SmallImage and LargeImage return the stored SmallIcon/LargeIcon pair rather
/// than fixed resources.
/// </summary>
internal sealed class ThemedButtonPrimary : RibbonButtonBase, IThemeButton
{

    /// <summary>
    /// Маленькая иконка.
    /// </summary>
    public System.Windows.Media.Imaging.BitmapImage SmallIcon
    {
        get
        {
            return _SmallIcon;
        }

        // The setter is public, so code outside UpdateIcon can replace the icon; since SmallImage
        // returns this value directly, the next read of SmallImage gives the replacement.
        set
        {
            _SmallIcon = value;
        }
    }
    /// <summary>
    /// Backing field for SmallIcon. It stays null until UpdateIcon runs, and the constructor makes
    /// that happen before the object is handed out.
    /// </summary>
    private System.Windows.Media.Imaging.BitmapImage _SmallIcon;


    /// <summary>
    /// большая иконка.
    /// </summary>
    public System.Windows.Media.Imaging.BitmapImage LargeIcon
    {
        get
        {
            return _LargeIcon;
        }

        set
        {
            _LargeIcon = value;
        }
    }
    /// <summary>
    /// Backing field for LargeIcon. UpdateIcon assigns it in the same branch as _SmallIcon, so the
    /// two match the same theme unless a setter is called directly.
    /// </summary>
    private System.Windows.Media.Imaging.BitmapImage _LargeIcon;
    /// <summary>
    /// UpdateIcon runs with UIThemeManager.CurrentTheme so both icon fields are assigned before
    /// anything reads SmallImage or LargeImage; without this call those getters would return null.
    /// </summary>
    public ThemedButtonPrimary()
        : base()
    {
        this.UpdateIcon(Autodesk.Revit.UI.UIThemeManager.CurrentTheme);
    }

    /// <summary>
    /// Only UITheme.Light is tested. Light selects ResourceImage017/018, and every other theme
    /// value goes to the else branch with ResourceImage015/016. Both icons are assigned together,
    /// so a call with a new theme replaces the whole pair.
    /// </summary>
    public void UpdateIcon(Autodesk.Revit.UI.UITheme theme)
    {
        if (theme == Autodesk.Revit.UI.UITheme.Light)
        {
            this.SmallIcon = ResourceImages.ResourceImage017();
            this.LargeIcon = ResourceImages.ResourceImage018();
        }
        else
        {
            this.SmallIcon = ResourceImages.ResourceImage015();
            this.LargeIcon = ResourceImages.ResourceImage016();
        }
    }

    public override System.Windows.Media.Imaging.BitmapImage SmallImage
    {
        get
        {
            // Returns whatever the last UpdateIcon call or setter stored, so the image follows the
            // theme passed most recently.
            return this.SmallIcon;
        }
    }

    public override System.Windows.Media.Imaging.BitmapImage LargeImage
    {
        get
        {
            return this.LargeIcon;
        }
    }

    /// <summary>
    /// полный путь к dll (строка)
    /// </summary>
    public override string AssemblyName
    {
        get
        {
            // Fixed DLL file name. CreateButton below passes its own copy of the same literal to
            // the resolver instead of reading this property, so changing only this value does not
            // change the resolved path.
            return "Environment.dll";
        }
    }

    /// <summary>
    /// Текст во всплывающей подсказке при наведении
    /// </summary>
    public override string ToolTipText
    {
        get
        {
            // The source text goes through the translator on every read, so no translated text is
            // cached in this object. The two literals are joined with + into one string before
            // translation.
            return TranslationHelper.GetTranslator().Translate("Открывает окно с настройками выделения элементов ИОС. При отмеченной опции \"подключать только к конкретным семействам\" выделение будет" +
" работать только для указанных семейств в окне конфигуратора. Если опция не отмечена, то на все элементы среды(и их параметры) взаимодействий. ");
        }
    }

    public override System.Windows.Media.Imaging.BitmapImage PreviewImage
    {
        get
        {
            // No preview image is supplied; every button in this file returns null here.
            return null;
        }
    }

    /// <summary>
    /// CommandName
    /// </summary>
    public override string GuideID
    {
        get
        {
            // GuideID is empty for this button, whereas ThemedButtonSecondary, ThemedIconButton
            // and ImageOnlyButton reuse their command class name.
            return string.Empty;
        }
    }

    public override string RevitButtonName
    {
        get
        {
            // Internal button name. Each class in this file returns a different value, which keeps
            // the buttons distinguishable when they are built from these objects.
            return "btnSetupDictionary";
        }
    }

    public override Autodesk.Revit.UI.ContextualHelp ContextualHelp
    {
        get
        {
            // A new ContextualHelp object is created on every read. It names the .chm file only,
            // with no directory.
            return new Autodesk.Revit.UI.ContextualHelp(Autodesk.Revit.UI.ContextualHelpType.ChmFile, "Визуализация.chm");
        }
    }

    public override string LongDescriptionText
    {
        get
        {
            // Long description shown with the button, translated on each read like the tooltip.
            return TranslationHelper.GetTranslator().Translate("Окно с настройками выделения элементов ИОС.");
        }
    }

    /// <summary>
    /// Текст на кнопку.
    /// </summary>
    public override string RevitButtonToolTip
    {
        get
        {
            return TranslationHelper.GetTranslator().Translate("Выделение интерфейсов ИОС");
        }
    }

    /// <summary>
    /// ClassName
    /// </summary>
    public override string ClassName
    {
        get
        {
            // Command class name; it shares the SetupDictionary suffix with RevitButtonName.
            return "cmdSetupDictionary";
        }
    }

    public override string FolderName
    {
        get
        {
            // Empty. Among the resolvers used in this file, only AssemblyPathResolver reads
            // FolderName, and this class resolves its path with AssemblyLocationResolver.
            return string.Empty;
        }
    }

    /// <summary>
    /// Both parameters are ignored. The resolver always receives an empty second argument and
    /// "Environment.dll", so a caller cannot redirect this button. The resolved path and this
    /// object go to PushButtonBuilder, and its PushButtonData is returned unchanged.
    /// </summary>
    public override Autodesk.Revit.UI.PushButtonData CreateButton(string xlsxTable = "", string String1 = "Environment.dll")
    {
        string button_path = new AssemblyLocationResolver().ResolvePath(this, string.Empty, "Environment.dll");
        var buttonData = new PushButtonBuilder()
          .BuildPushButton(this, button_path);

        return buttonData;
    }
}

/// <summary>
/// Ribbon button with fixed icons. It does not implement IThemeButton and has no UpdateIcon, so its
/// images stay the same whatever the UI theme is.
/// </summary>
internal sealed class PlainImageButton : RibbonButtonBase
{

    /// <summary>
    /// Nothing to initialise: there are no icon fields, and the image getters fetch their resources
    /// directly.
    /// </summary>
    public PlainImageButton()
        : base()
    {

    }

    /// <summary>
    /// полный путь к dll (строка)
    /// </summary>
    public override string AssemblyName
    {
        get
        {
            // Empty assembly name, unlike ThemedButtonPrimary and ThemedButtonRegistered, which
            // return "Environment.dll".
            return string.Empty;
        }
    }

    /// <summary>
    /// Текст во всплывающей подсказке при наведении
    /// </summary>
    public override string ToolTipText
    {
        get
        {
            // Tooltip text, translated each time the property is read.
            return TranslationHelper.GetTranslator().Translate("Открывает окно с настройкой именования для проверки ошибок.");
        }
    }

    /// <summary>
    /// CommandName
    /// </summary>
    public override string GuideID
    {
        get
        {
            return string.Empty;
        }
    }

    public override string RevitButtonName
    {
        get
        {
            return "btnSetupEnvDictionary";
        }
    }

    public override Autodesk.Revit.UI.ContextualHelp ContextualHelp
    {
        get
        {
            // Points to a different help file from the buttons that use "Копирование.chm";
            // ImageOnlyButton uses this same file.
            return new Autodesk.Revit.UI.ContextualHelp(Autodesk.Revit.UI.ContextualHelpType.ChmFile, "Настройка.chm");
        }
    }

    public override string LongDescriptionText
    {
        get
        {
            return TranslationHelper.GetTranslator().Translate("Окно с настройкой именования для проверки ошибок");
        }
    }

    /// <summary>
    /// Текст на кнопку.
    /// </summary>
    public override string RevitButtonToolTip
    {
        get
        {
            // Button caption, translated on each read.
            return TranslationHelper.GetTranslator().Translate("Настройка именования интерфейсов");
        }
    }

    public override string FolderName
    {
        get
        {
            return string.Empty;
        }
    }

    /// <summary>
    /// ClassName
    /// </summary>
    public override string ClassName
    {
        get
        {
            return "cmdSetupEnvDictionary";
        }
    }

    /// <summary>
    /// Большая иконка.
    /// </summary>
    public override BitmapImage LargeImage
    {
        get
        {
            // Calls the resource method on every read instead of caching the image. Whether each
            // call returns a new or a shared BitmapImage depends on ResourceImages.
            return ResourceImages.ResourceImage182();
        }
    }

    /// <summary>
    /// Маленькая иконка.
    /// </summary> 
    public override BitmapImage SmallImage
    {
        get
        {
            // Small image, fetched from resources on every read in the same way as LargeImage.
            return ResourceImages.ResourceImage181();
        }
    }

    public override BitmapImage PreviewImage
    {
        get
        {
            return null;
        }
    }

    /// <summary>
    /// Unlike most buttons here, it forwards both parameters to ResourcePathFinder, so the caller's
    /// szProjectName and String1 decide the resolved path. String1 defaults to "Environment.dll".
    /// </summary>
    public override Autodesk.Revit.UI.PushButtonData CreateButton(string szProjectName = "", string String1 = "Environment.dll")
    {
        string button_path = new ResourcePathFinder().ResolvePath(this, szProjectName, String1);
        var buttonData = new PushButtonBuilder()
          .BuildPushButton(this, button_path);

        return buttonData;
    }
}

/// <summary>
/// Theme-aware button that also registers itself, during construction, in a dictionary owned by the
/// caller.
/// </summary>
internal sealed class ThemedButtonRegistered : RibbonButtonBase, IThemeButton
{
    /// <summary>
    /// Маленькая иконка.
    /// </summary>
    public System.Windows.Media.Imaging.BitmapImage SmallIcon
    {
        get
        {
            return _SmallIcon;
        }

        set
        {
            _SmallIcon = value;
        }
    }
    /// <summary>
    /// Backing field for SmallIcon; like the other themed buttons, it is set by UpdateIcon during
    /// construction.
    /// </summary>
    private System.Windows.Media.Imaging.BitmapImage _SmallIcon;


    /// <summary>
    /// большая иконка.
    /// </summary>
    public System.Windows.Media.Imaging.BitmapImage LargeIcon
    {
        get
        {
            return _LargeIcon;
        }

        set
        {
            _LargeIcon = value;
        }
    }
    private System.Windows.Media.Imaging.BitmapImage _LargeIcon;
    /// <summary>
    /// The registration happens before UpdateIcon. Dictionary.Add throws ArgumentException if an
    /// equal key is already present, and then construction fails before the icons are assigned.
    /// </summary>
    public ThemedButtonRegistered(ref Dictionary<IThemeButton, Autodesk.Revit.UI.RibbonItem> themeButtons)
        : base()
    {
        // The button is stored as an IThemeButton key with a null RibbonItem value, because no
        // ribbon item exists for it yet at this point.
        themeButtons.Add(this, null);
        this.UpdateIcon(Autodesk.Revit.UI.UIThemeManager.CurrentTheme);
    }

    /// <summary>
    /// Light selects ResourceImage059/060; any other theme selects ResourceImage061/062.
    /// </summary>
    public void UpdateIcon(Autodesk.Revit.UI.UITheme theme)
    {
        if (theme == Autodesk.Revit.UI.UITheme.Light)
        {
            this.SmallIcon = ResourceImages.ResourceImage059();
            this.LargeIcon = ResourceImages.ResourceImage060();
        }
        else
        {
            this.SmallIcon = ResourceImages.ResourceImage061();
            this.LargeIcon = ResourceImages.ResourceImage062();
        }
    }

    public override System.Windows.Media.Imaging.BitmapImage SmallImage
    {
        get
        {
            return this.SmallIcon;
        }
    }

    public override System.Windows.Media.Imaging.BitmapImage LargeImage
    {
        get
        {
            return this.LargeIcon;
        }
    }

    /// <summary>
    /// полный путь к dll (строка)
    /// </summary>
    public override string AssemblyName
    {
        get
        {
            return "Environment.dll";
        }
    }

    /// <summary>
    /// Текст во всплывающей подсказке при наведении
    /// </summary>
    public override string ToolTipText
    {
        get
        {
            // Empty tooltip; unlike most buttons, no translation call is made.
            return string.Empty;
        }
    }

    /// <summary>
    /// CommandName
    /// </summary>
    public override string GuideID
    {
        get
        {
            return string.Empty;
        }
    }

    public override string RevitButtonName
    {
        get
        {
            // Internal button name; ClassName below differs from it only by the prefix.
            return "btnCopyPasteFileGUID";
        }
    }

    public override Autodesk.Revit.UI.ContextualHelp ContextualHelp
    {
        get
        {
            return new Autodesk.Revit.UI.ContextualHelp(Autodesk.Revit.UI.ContextualHelpType.ChmFile, "Копирование.chm");
        }
    }

    public override string LongDescriptionText
    {
        get
        {
            // Empty long description, returned without going through the translator.
            return string.Empty;
        }
    }

    /// <summary>
    /// Текст на кнопку.
    /// </summary>
    public override string RevitButtonToolTip
    {
        get
        {
            // Button caption, translated each time it is read.
            return TranslationHelper.GetTranslator().Translate("Вставка поля GUID файла по типам");
        }
    }

    /// <summary>
    /// ClassName
    /// </summary>
    public override string ClassName
    {
        get
        {
            return "cmdCopyPasteFileGUID";
        }
    }

    public override BitmapImage PreviewImage
    {
        get
        {
            return null;
        }
    }

    public override string FolderName
    {
        get
        {
            return string.Empty;
        }
    }

    public override Autodesk.Revit.UI.PushButtonData CreateButton(string xlsxTable = "", string String1 = "Environment.dll")
    {
        // Same fixed resolver call as ThemedButtonPrimary: xlsxTable and String1 are ignored.
        string button_path = new AssemblyLocationResolver().ResolvePath(this, string.Empty, "Environment.dll");
        var buttonData = new PushButtonBuilder()
          .BuildPushButton(this, button_path);

        return buttonData;
    }
}

/// <summary>
/// Theme-aware button whose CreateButton, unlike most here, passes its parameters on to the
/// resolver.
/// </summary>
internal sealed class ThemedButtonSecondary : RibbonButtonBase, IThemeButton
{

    /// <summary>
    /// Маленькая иконка.
    /// </summary>
    public System.Windows.Media.Imaging.BitmapImage SmallIcon
    {
        get
        {
            return _SmallIcon;
        }

        set
        {
            _SmallIcon = value;
        }
    }
    private System.Windows.Media.Imaging.BitmapImage _SmallIcon;


    /// <summary>
    /// большая иконка.
    /// </summary>
    public System.Windows.Media.Imaging.BitmapImage LargeIcon
    {
        get
        {
            return _LargeIcon;
        }

        set
        {
            _LargeIcon = value;
        }
    }
    private System.Windows.Media.Imaging.BitmapImage _LargeIcon;
    public ThemedButtonSecondary()
        : base()
    {
        // Sets the icons for the current theme during construction, as the other themed buttons
        // do.
        this.UpdateIcon(Autodesk.Revit.UI.UIThemeManager.CurrentTheme);
    }

    /// <summary>
    /// Light selects ResourceImage209/210; any other theme selects ResourceImage207/208.
    /// </summary>
    public void UpdateIcon(Autodesk.Revit.UI.UITheme theme)
    {
        if (theme == Autodesk.Revit.UI.UITheme.Light)
        {
            this.SmallIcon = ResourceImages.ResourceImage209();
            this.LargeIcon = ResourceImages.ResourceImage210();
        }
        else
        {
            this.SmallIcon = ResourceImages.ResourceImage207();
            this.LargeIcon = ResourceImages.ResourceImage208();
        }
    }

    public override System.Windows.Media.Imaging.BitmapImage SmallImage
    {
        get
        {
            return this.SmallIcon;
        }
    }

    public override System.Windows.Media.Imaging.BitmapImage LargeImage
    {
        get
        {
            return this.LargeIcon;
        }
    }

    /// <summary>
    /// полный путь к dll (строка)
    /// </summary>
    public override string AssemblyName
    {
        get
        {
            // Empty, although CreateButton's String1 still defaults to "Environment.dll"; the DLL
            // name reaches the resolver through that parameter, not through this property.
            return string.Empty;
        }
    }

    /// <summary>
    /// Текст во всплывающей подсказке при наведении
    /// </summary>
    public override string ToolTipText
    {
        get
        {
            // Verbatim string: each doubled quote "" inside it is one quote character in the text
            // sent to the translator.
            return TranslationHelper.GetTranslator().Translate(@"Выбор элементов по маркам и записать в ""Визуализация"" входящие параметры типоразмера. Внимание семейства ФОП_Вычисляемые параметры 2024 должны быть созданы не из rfa, а из rte, для корректной работы. Тут представлены типоразмеры, которые не были заполнены с помощью встроенных инструментов Revit.");
        }
    }

    /// <summary>
    /// CommandName
    /// </summary>
    public override string GuideID
    {
        get
        {
            // GuideID is the same string as ClassName, so the two stay in step only if both are
            // edited together.
            return "cmdCopyPasteVisMode";
        }
    }

    public override string RevitButtonName
    {
        get
        {
            return "btnCopyPasteVisMode";
        }
    }

    public override Autodesk.Revit.UI.ContextualHelp ContextualHelp
    {
        get
        {
            return new Autodesk.Revit.UI.ContextualHelp(Autodesk.Revit.UI.ContextualHelpType.ChmFile, "Копирование.chm");
        }
    }

    public override string LongDescriptionText
    {
        get
        {
            // Long description in a verbatim string, where doubled quotes become single quotes in
            // the text.
            return TranslationHelper.GetTranslator().Translate(@"Копирует параметры типоразмера в параметр ""Визуализация"". Более быстрой работы добиться невозможно из-за использования семейства ""ФОП_ВИС_вычисляемые параметры"" 2024. Данные параметры типоразмера нельзя получить без его открытия. После копирования семейство дополнительных вычисляемых параметров можно будет удалить, оно лишь относится к Revit");
        }
    }

    /// <summary>
    /// Текст на кнопку.
    /// </summary>
    public override string RevitButtonToolTip
    {
        get
        {
            // The single quotes inside this verbatim string are plain characters and need no
            // escaping.
            return TranslationHelper.GetTranslator().Translate(@"Копирование БД 'Видимости параметров', вычисляемых из формулы и с вложенными ТИ");
        }
    }

    /// <summary>
    /// ClassName
    /// </summary>
    public override string ClassName
    {
        get
        {
            return "cmdCopyPasteVisMode";
        }
    }

    public override BitmapImage PreviewImage
    {
        get
        {
            return null;
        }
    }

    public override string FolderName
    {
        get
        {
            return string.Empty;
        }
    }

    /// <summary>
    /// Forwards xlsxTable and String1 to AssemblyLocationResolver, so a caller can change both
    /// values the resolver receives. With the defaults, the call matches the fixed one in
    /// ThemedButtonPrimary.
    /// </summary>
    public override Autodesk.Revit.UI.PushButtonData CreateButton(string xlsxTable = "", string String1 = "Environment.dll")
    {
        string button_path = new AssemblyLocationResolver().ResolvePath(this, xlsxTable, String1);
        var buttonData = new PushButtonBuilder()
          .BuildPushButton(this, button_path);

        return buttonData;
    }
}

/// <summary>
/// Theme-aware button with the same icon handling and fixed resolver call as ThemedButtonPrimary,
/// but with different texts and resources.
/// </summary>
internal sealed class ThemedButtonTertiary : RibbonButtonBase, IThemeButton
{
    /// <summary>
    /// Маленькая иконка.
    /// </summary>
    public System.Windows.Media.Imaging.BitmapImage SmallIcon
    {
        get
        {
            return _SmallIcon;
        }

        set
        {
            _SmallIcon = value;
        }
    }
    private System.Windows.Media.Imaging.BitmapImage _SmallIcon;


    /// <summary>
    /// большая иконка.
    /// </summary>
    public System.Windows.Media.Imaging.BitmapImage LargeIcon
    {
        get
        {
            return _LargeIcon;
        }

        set
        {
            _LargeIcon = value;
        }
    }
    private System.Windows.Media.Imaging.BitmapImage _LargeIcon;
    public ThemedButtonTertiary()
        : base()
    {
        // The icons are chosen here once; later theme changes need an explicit UpdateIcon call.
        this.UpdateIcon(Autodesk.Revit.UI.UIThemeManager.CurrentTheme);
    }

    /// <summary>
    /// Light selects ResourceImage193/194; any other theme selects ResourceImage191/192.
    /// </summary>
    public void UpdateIcon(Autodesk.Revit.UI.UITheme theme)
    {
        if (theme == Autodesk.Revit.UI.UITheme.Light)
        {
            this.SmallIcon = ResourceImages.ResourceImage193();
            this.LargeIcon = ResourceImages.ResourceImage194();
        }
        else
        {
            this.SmallIcon = ResourceImages.ResourceImage191();
            this.LargeIcon = ResourceImages.ResourceImage192();
        }
    }

    public override System.Windows.Media.Imaging.BitmapImage SmallImage
    {
        get
        {
            return this.SmallIcon;
        }
    }

    public override System.Windows.Media.Imaging.BitmapImage LargeImage
    {
        get
        {
            return this.LargeIcon;
        }
    }

    /// <summary>
    /// полный путь к dll (строка)
    /// </summary>
    public override string AssemblyName
    {
        get
        {
            return string.Empty;
        }
    }

    /// <summary>
    /// Текст во всплывающей подсказке при наведении
    /// </summary>
    public override string ToolTipText
    {
        get
        {
            // The escaped \" marks become plain quote characters in the text passed to the
            // translator.
            return TranslationHelper.GetTranslator().Translate("Окно с закрепленными и пользовательскими параметрами. При неправильности выделяется красным и ставится X в столбце \"соответствующий критериям\". Заполнение и изменение параметров настраивается с помощью надстройки Find");
        }
    }

    /// <summary>
    /// CommandName
    /// </summary>
    public override string GuideID
    {
        get
        {
            return string.Empty;
        }
    }

    public override string RevitButtonName
    {
        get
        {
            return "btnCheckSharedParParam";
        }
    }

    public override Autodesk.Revit.UI.ContextualHelp ContextualHelp
    {
        get
        {
            // Same help file as most themed buttons in this file.
            return new Autodesk.Revit.UI.ContextualHelp(Autodesk.Revit.UI.ContextualHelpType.ChmFile, "Копирование.chm");
        }
    }

    public override string LongDescriptionText
    {
        get
        {
            return TranslationHelper.GetTranslator().Translate("Подсвечивает красным именное закрепленных и пользовательских параметров");
        }
    }

    /// <summary>
    /// Текст на кнопку.
    /// </summary>
    public override string RevitButtonToolTip
    {
        get
        {
            // Button caption, translated on each read.
            return TranslationHelper.GetTranslator().Translate("Проверка  и заполнение именования");
        }
    }

    /// <summary>
    /// ClassName
    /// </summary>
    public override string ClassName
    {
        get
        {
            return "cmdCheckSharedParParam";
        }
    }

    public override BitmapImage PreviewImage
    {
        get
        {
            return null;
        }
    }

    public override string FolderName
    {
        get
        {
            return string.Empty;
        }
    }

    public override Autodesk.Revit.UI.PushButtonData CreateButton(string xlsxTable = "", string String1 = "Environment.dll")
    {
        // Ignores both parameters and resolves with the fixed empty second argument and
        // "Environment.dll".
        string button_path = new AssemblyLocationResolver().ResolvePath(this, string.Empty, "Environment.dll");
        var buttonData = new PushButtonBuilder()
          .BuildPushButton(this, button_path);

        return buttonData;
    }
}

/// <summary>
/// Theme-aware button whose DLL is found by AssemblyPathResolver in a sub-folder named by
/// FolderName. It is the only button in this file with a non-empty FolderName.
/// </summary>
internal sealed class ThemedButtonWithDllPath : RibbonButtonBase, IThemeButton
{

    /// <summary>
    /// Маленькая иконка.
    /// </summary>
    public System.Windows.Media.Imaging.BitmapImage SmallIcon
    {
        get
        {
            return _SmallIcon;
        }

        set
        {
            _SmallIcon = value;
        }
    }
    private System.Windows.Media.Imaging.BitmapImage _SmallIcon;


    /// <summary>
    /// большая иконка.
    /// </summary>
    public System.Windows.Media.Imaging.BitmapImage LargeIcon
    {
        get
        {
            return _LargeIcon;
        }

        set
        {
            _LargeIcon = value;
        }
    }
    private System.Windows.Media.Imaging.BitmapImage _LargeIcon;
    public ThemedButtonWithDllPath()
        : base()
    {
        // Picks the icons for the current theme during construction.
        this.UpdateIcon(Autodesk.Revit.UI.UIThemeManager.CurrentTheme);
    }

    /// <summary>
    /// Light selects ResourceImage021/022; any other theme selects ResourceImage019/020.
    /// </summary>
    public void UpdateIcon(Autodesk.Revit.UI.UITheme theme)
    {
        if (theme == Autodesk.Revit.UI.UITheme.Light)
        {
            this.SmallIcon = ResourceImages.ResourceImage021();
            this.LargeIcon = ResourceImages.ResourceImage022();
        }
        else
        {
            this.SmallIcon = ResourceImages.ResourceImage019();
            this.LargeIcon = ResourceImages.ResourceImage020();
        }
    }

    public override System.Windows.Media.Imaging.BitmapImage SmallImage
    {
        get
        {
            return this.SmallIcon;
        }
    }

    public override System.Windows.Media.Imaging.BitmapImage LargeImage
    {
        get
        {
            return this.LargeIcon;
        }
    }

    /// <summary>
    /// полный путь к dll (строка)
    /// </summary>
    public override string AssemblyName
    {
        get
        {
            // Empty. AssemblyPathResolver uses AssemblyName both to build its file search pattern
            // and as its fallback result, so this value also decides what it returns when no
            // folder is found.
            return string.Empty;
        }
    }

    /// <summary>
    /// Текст во всплывающей подсказке при наведении
    /// </summary>
    public override string ToolTipText
    {
        get
        {
            // The escaped \" marks become plain quote characters in the text that is translated.
            return TranslationHelper.GetTranslator().Translate("Для ускорения работы рекомендуется работу на УрОВК GNS4_vis. Выбор элементов по маркам и записать в \"Визуализация\" расчтные значения с параметров \"Расчет\" и \"Калькуляции\" через вычисляемые параметры 2024. Стоить отметить, что когда параметр \"Визуализация\" скрыт, это не должно быть ошибкой, подставление расчтеных значений придет в корректный вид. Необходимо разделить задачи: на параметры \"Визуализация\" записываем расчетные параметры");
        }
    }

    /// <summary>
    /// CommandName
    /// </summary>
    public override string GuideID
    {
        get
        {
            return string.Empty;
        }
    }

    public override string RevitButtonName
    {
        get
        {
            return "btnCopyParams";
        }
    }

    public override Autodesk.Revit.UI.ContextualHelp ContextualHelp
    {
        get
        {
            return new Autodesk.Revit.UI.ContextualHelp(Autodesk.Revit.UI.ContextualHelpType.ChmFile, "Копирование.chm");
        }
    }

    public override string LongDescriptionText
    {
        get
        {
            return TranslationHelper.GetTranslator().Translate("Копирует через встроенный инструмент вычисляемых параметров в параметр \"Визуализация\" значения параметра \"Расчет\". После копирования семейство дополнительных вычисляемых параметров можно будет удалить, оно лишь относится к Revit");
        }
    }

    /// <summary>
    /// Текст на кнопку.
    /// </summary>
    public override string RevitButtonToolTip
    {
        get
        {
            // Button caption, a verbatim string with no escapes, translated on each read.
            return TranslationHelper.GetTranslator().Translate(@"Копирует ув-2D-3D -> вувязка");
        }
    }

    /// <summary>
    /// ClassName
    /// </summary>
    public override string ClassName
    {
        get
        {
            return "cmdCopyParams";
        }
    }

    public override BitmapImage PreviewImage
    {
        get
        {
            return null;
        }
    }

    public override string FolderName
    {
        get
        {
            // AssemblyPathResolver appends this name to the executing assembly's directory, so
            // renaming it changes which folder is searched for the DLL.
            return "btnCopyParams";
        }
    }

    public override Autodesk.Revit.UI.PushButtonData CreateButton(string xlsxTable = "", string String1 = "Environment.dll")
    {
        // xlsxTable is passed as the version name and String1 as the file name removed from the
        // assembly location. With the defaults, the version search falls back to the last
        // sub-folder whenever no sub-folder matches.
        string button_path = new AssemblyPathResolver().ResolvePath(this, xlsxTable, String1);
        var buttonData = new PushButtonBuilder()
          .BuildPushButton(this, button_path);

        return buttonData;
    }
}

/// <summary>
/// Finds a button's DLL by looking in a per-button folder beside the executing assembly, picking a
/// version sub-folder, and taking the first file that matches there.
/// </summary>
internal sealed class AssemblyPathResolver : PathResolverBase
{
    public AssemblyPathResolver()
        : base()
    {
    }

    /// <summary>
    /// The button must not be null, since AssemblyName and FolderName are read from it
    /// unconditionally. The result is a full file path when a folder and file are found, otherwise
    /// the button's AssemblyName.
    /// </summary>
    public string ResolvePath(RibbonButtonBase button, string versionName = "", string assemblyFile = "Environment.dll")
    {
        if (versionName == "" || versionName == "" || versionName == "")
        {
            versionName = "";
        }

        DirectoryInfo buttonFolder;
        string resultPath;
        // Declared as null up front because only the branches that find a sub-folder assign it.
        DirectoryInfo versionFolder = null;
        string fileName = button.AssemblyName.Replace("", string.Empty);
        // Strips assemblyFile from the running assembly's location and appends FolderName. For
        // example, C:\Addins\Environment.dll with assemblyFile "Environment.dll" becomes
        // C:\Addins\ before "btnCopyParams" is added. Every occurrence of assemblyFile in the path
        // is removed, not only the last one.
        string folderPath = string.Concat(Assembly.GetExecutingAssembly().Location.Replace(assemblyFile, string.Empty), button.FolderName, "");
        buttonFolder = new DirectoryInfo(folderPath);
        // If the button folder does not exist, no search is made and the else branch returns
        // AssemblyName.
        if (buttonFolder.Exists)
        {
            // A sub-folder matching the version pattern takes priority. The Count() > 0 check
            // ensures the First() on the next line has an element.
            if (buttonFolder.GetDirectories(string.Concat("", versionName, "")).Count() > 0)
            {
                versionFolder = buttonFolder.GetDirectories(string.Concat("", versionName, "")).First();
                // First() throws InvalidOperationException if the chosen folder has no matching
                // file; no other sub-folder is tried in that case.
                resultPath = versionFolder.GetFiles(string.Concat("", fileName, "")).First().FullName;
            }
            else
            {
                // With no version match, any sub-folder is accepted, and the one GetDirectories
                // lists last is used. Its file search can throw in the same way as the matched
                // case.
                if (buttonFolder.GetDirectories().Count() > 0)
                {
                    versionFolder = buttonFolder.GetDirectories().Last();
                    resultPath = versionFolder.GetFiles(string.Concat("", fileName, "")).First().FullName;
                }
                else
                {
                    // The folder exists but has no sub-folders, so AssemblyName is returned
                    // instead of a full path.
                    resultPath = button.AssemblyName;
                }
            }
        }
        else
        {
            resultPath = button.AssemblyName;
        }

        // Every branch assigns resultPath or throws, so the value returned here is always set.
        return resultPath;
    }
}

/// <summary>
/// Theme-aware button with empty tooltip and description and the fixed resolver call.
/// </summary>
internal sealed class ThemedHelpButton : RibbonButtonBase, IThemeButton
{

    /// <summary>
    /// Маленькая иконка.
    /// </summary>
    public System.Windows.Media.Imaging.BitmapImage SmallIcon
    {
        get
        {
            return _SmallIcon;
        }

        set
        {
            _SmallIcon = value;
        }
    }
    private System.Windows.Media.Imaging.BitmapImage _SmallIcon;


    /// <summary>
    /// большая иконка.
    /// </summary>
    public System.Windows.Media.Imaging.BitmapImage LargeIcon
    {
        get
        {
            return _LargeIcon;
        }

        set
        {
            _LargeIcon = value;
        }
    }
    private System.Windows.Media.Imaging.BitmapImage _LargeIcon;
    public ThemedHelpButton()
        : base()
    {
        // Applies the current theme's icons during construction.
        this.UpdateIcon(Autodesk.Revit.UI.UIThemeManager.CurrentTheme);
    }

    /// <summary>
    /// Light selects ResourceImage039/040; any other theme selects ResourceImage041/042.
    /// </summary>
    public void UpdateIcon(Autodesk.Revit.UI.UITheme theme)
    {
        if (theme == Autodesk.Revit.UI.UITheme.Light)
        {
            this.SmallIcon = ResourceImages.ResourceImage039();
            this.LargeIcon = ResourceImages.ResourceImage040();
        }
        else
        {
            this.SmallIcon = ResourceImages.ResourceImage041();
            this.LargeIcon = ResourceImages.ResourceImage042();
        }
    }

    public override System.Windows.Media.Imaging.BitmapImage SmallImage
    {
        get
        {
            return this.SmallIcon;
        }
    }

    public override System.Windows.Media.Imaging.BitmapImage LargeImage
    {
        get
        {
            return this.LargeIcon;
        }
    }

    /// <summary>
    /// полный путь к dll (строка)
    /// </summary>
    public override string AssemblyName
    {
        get
        {
            return string.Empty;
        }
    }

    /// <summary>
    /// Текст во всплывающей подсказке при наведении
    /// </summary>
    public override string ToolTipText
    {
        get
        {
            // Empty tooltip, returned without a translation call.
            return string.Empty;
        }
    }

    /// <summary>
    /// CommandName
    /// </summary>
    public override string GuideID
    {
        get
        {
            return string.Empty;
        }
    }

    public override string RevitButtonName
    {
        get
        {
            // Internal button name, spelled as written; ClassName below uses the same spelling.
            return "btnCopyPasteAdress";
        }
    }

    public override Autodesk.Revit.UI.ContextualHelp ContextualHelp
    {
        get
        {
            return new Autodesk.Revit.UI.ContextualHelp(Autodesk.Revit.UI.ContextualHelpType.ChmFile, "Копирование.chm");
        }
    }

    public override string LongDescriptionText
    {
        get
        {
            return string.Empty;
        }
    }

    /// <summary>
    /// Текст на кнопку.
    /// </summary>
    public override string RevitButtonToolTip
    {
        get
        {
            // The escaped quotes around the parameter name become plain quote characters in the
            // translated caption.
            return TranslationHelper.GetTranslator().Translate("Заполнение параметра \"Адрес\"");
        }
    }

    /// <summary>
    /// ClassName
    /// </summary>
    public override string ClassName
    {
        get
        {
            return "cmdCopyPasteAdress";
        }
    }

    public override BitmapImage PreviewImage
    {
        get
        {
            return null;
        }
    }

    public override string FolderName
    {
        get
        {
            return string.Empty;
        }
    }

    public override Autodesk.Revit.UI.PushButtonData CreateButton(string xlsxTable = "", string String1 = "Environment.dll")
    {
        // Both parameters are ignored, as in ThemedButtonPrimary.
        string button_path = new AssemblyLocationResolver().ResolvePath(this, string.Empty, "Environment.dll");
        var buttonData = new PushButtonBuilder()
          .BuildPushButton(this, button_path);

        return buttonData;
    }
}

/// <summary>
/// Theme-aware button whose GuideID and ClassName are the same command string.
/// </summary>
internal sealed class ThemedIconButton : RibbonButtonBase, IThemeButton
{

    /// <summary>
    /// Маленькая иконка.
    /// </summary>
    public System.Windows.Media.Imaging.BitmapImage SmallIcon
    {
        get
        {
            return _SmallIcon;
        }

        set
        {
            _SmallIcon = value;
        }
    }
    private System.Windows.Media.Imaging.BitmapImage _SmallIcon;


    /// <summary>
    /// большая иконка.
    /// </summary>
    public System.Windows.Media.Imaging.BitmapImage LargeIcon
    {
        get
        {
            return _LargeIcon;
        }

        set
        {
            _LargeIcon = value;
        }
    }
    private System.Windows.Media.Imaging.BitmapImage _LargeIcon;
    public ThemedIconButton()
        : base()
    {
        // Picks the icons for the current theme during construction.
        this.UpdateIcon(Autodesk.Revit.UI.UIThemeManager.CurrentTheme);
    }

    /// <summary>
    /// Light selects ResourceImage005/006; any other theme selects ResourceImage003/004.
    /// </summary>
    public void UpdateIcon(Autodesk.Revit.UI.UITheme theme)
    {
        if (theme == Autodesk.Revit.UI.UITheme.Light)
        {
            this.SmallIcon = ResourceImages.ResourceImage005();
            this.LargeIcon = ResourceImages.ResourceImage006();
        }
        else
        {
            this.SmallIcon = ResourceImages.ResourceImage003();
            this.LargeIcon = ResourceImages.ResourceImage004();
        }
    }

    public override System.Windows.Media.Imaging.BitmapImage SmallImage
    {
        get
        {
            return this.SmallIcon;
        }
    }

    public override System.Windows.Media.Imaging.BitmapImage LargeImage
    {
        get
        {
            return this.LargeIcon;
        }
    }

    /// <summary>
    /// полный путь к dll (строка)
    /// </summary>
    public override string AssemblyName
    {
        get
        {
            return string.Empty;
        }
    }

    /// <summary>
    /// Текст во всплывающей подсказке при наведении
    /// </summary>
    public override string ToolTipText
    {
        get
        {
            // Tooltip text, translated on each read.
            return TranslationHelper.GetTranslator().Translate("Выделить и скопировать в ФОП_ИОС_Обозначение. Копируются только те элементы, у которых не формируется число позиции");
        }
    }

    /// <summary>
    /// CommandName
    /// </summary>
    public override string GuideID
    {
        get
        {
            // Same value as ClassName below; a rename has to change both.
            return "cmdCopyPasteOboznach";
        }
    }

    public override string RevitButtonName
    {
        get
        {
            return "btnCopyPasteOboznach";
        }
    }

    public override Autodesk.Revit.UI.ContextualHelp ContextualHelp
    {
        get
        {
            return new Autodesk.Revit.UI.ContextualHelp(Autodesk.Revit.UI.ContextualHelpType.ChmFile, "Копирование.chm");
        }
    }

    public override string LongDescriptionText
    {
        get
        {
            // Long description, translated each time it is read.
            return TranslationHelper.GetTranslator().Translate("Значения основных параметров для формирования параметра номера в спецификацию");
        }
    }

    /// <summary>
    /// Текст на кнопку.
    /// </summary>
    public override string RevitButtonToolTip
    {
        get
        {
            return TranslationHelper.GetTranslator().Translate("Заполнение параметра обозначения");
        }
    }

    /// <summary>
    /// ClassName
    /// </summary>
    public override string ClassName
    {
        get
        {
            return "cmdCopyPasteOboznach";
        }
    }

    public override BitmapImage PreviewImage
    {
        get
        {
            return null;
        }
    }

    public override string FolderName
    {
        get
        {
            return string.Empty;
        }
    }

    public override Autodesk.Revit.UI.PushButtonData CreateButton(string xlsxTable = "", string String1 = "Environment.dll")
    {
        // Uses the fixed resolver arguments whatever the caller passes.
        string button_path = new AssemblyLocationResolver().ResolvePath(this, string.Empty, "Environment.dll");
        var buttonData = new PushButtonBuilder()
          .BuildPushButton(this, button_path);

        return buttonData;
    }
}

/// <summary>
/// Button with fixed resource icons and no theme handling; GuideID and ClassName share one command
/// string.
/// </summary>
internal sealed class ImageOnlyButton : RibbonButtonBase
{

    /// <summary>
    /// No state to set up: the image getters call the resource methods directly.
    /// </summary>
    public ImageOnlyButton()
        : base()
    {
    }

    /// <summary>
    /// полный путь к dll (строка)
    /// </summary>
    public override string AssemblyName
    {
        get
        {
            return string.Empty;
        }
    }

    /// <summary>
    /// Текст во всплывающей подсказке при наведении
    /// </summary>
    public override string ToolTipText
    {
        get
        {
            // Four literals are joined with + into one tooltip before translation. Because no
            // separator is added, the words at each join run together exactly as written.
            return TranslationHelper.GetTranslator().Translate("Открывает форму с возможность загрузки и редактирования общих параметров у каждого спецификационного раздела(ключевые поля и комплекты)." +
"Кнопка позволяет сделать изменения в существующей БД параметров схемы спецификации,который позволяет контролировать заполнения параметров ключевых полей." +
"После открытия формы можно вносить изменения в параметры. Также можно кликнуть на ячейку и в ней загруузить из Revit (открываем нощую модель, запускаем – загрузка из файла выбранные параметры – едем в Revit, выделяем параметры, жмем копировать, переключаемся на плагин, переносим все в столбец B, затем сохраняем. " +
"В дальнейшем, если какой то параметр заполнять перестали у элементов, то в столбце \"эл=0\" (количество элементов=0) он подсвечивается) ");
        }
    }

    /// <summary>
    /// CommandName
    /// </summary>
    public override string GuideID
    {
        get
        {
            // Same string as ClassName below.
            return "cmdGroupsParams";
        }
    }

    public override string RevitButtonName
    {
        get
        {
            return "btnGroupsParams";
        }
    }

    /// <summary>
    /// Маленькая иконка.
    /// </summary>
    public override BitmapImage SmallImage
    {
        get
        {
            // Fetched from resources on every read rather than held in a field; it is unaffected
            // by the UI theme.
            return ResourceImages.ResourceImage105();
        }
    }

    /// <summary>
    /// Большая иконка.
    /// </summary>
    public override BitmapImage LargeImage
    {
        get
        {
            return ResourceImages.ResourceImage106();
        }
    }

    public override Autodesk.Revit.UI.ContextualHelp ContextualHelp
    {
        get
        {
            // Uses the same help file as PlainImageButton.
            return new Autodesk.Revit.UI.ContextualHelp(Autodesk.Revit.UI.ContextualHelpType.ChmFile, "Настройка.chm");
        }
    }

    public override string LongDescriptionText
    {
        get
        {
            return TranslationHelper.GetTranslator().Translate("Окно с настройкой параметров для вывода в спецификацию. Параметры подсвечиваются красным, если не заполнены");
        }
    }

    /// <summary>
    /// Текст на кнопку.
    /// </summary>
    public override string RevitButtonToolTip
    {
        get
        {
            return TranslationHelper.GetTranslator().Translate("Добавленные параметры для спецификации");
        }
    }

    /// <summary>
    /// ClassName
    /// </summary>
    public override string ClassName
    {
        get
        {
            return "cmdGroupsParams";
        }
    }

    public override BitmapImage PreviewImage
    {
        get
        {
            return null;
        }
    }

    public override string FolderName
    {
        get
        {
            return string.Empty;
        }
    }

    /// <summary>
    /// Ignores both parameters and resolves with the fixed empty second argument and
    /// "Environment.dll".
    /// </summary>
    public override Autodesk.Revit.UI.PushButtonData CreateButton(string xlsxTable = "", string String1 = "Environment.dll")
    {
        string button_path = new AssemblyLocationResolver().ResolvePath(this, string.Empty, "Environment.dll");
        var buttonData = new PushButtonBuilder()
          .BuildPushButton(this, button_path);

        return buttonData;
    }
}
