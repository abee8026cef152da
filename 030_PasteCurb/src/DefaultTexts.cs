/*
 * Returns user-facing texts for MultiLangKey values, from a MultiLan instance when one is set and
 * otherwise from a built-in dictionary. The dictionary holds the fallback text for each key it
 * lists, mostly in Russian with some English fragments. LoadByKey checks the multiLan field on
 * every call to pick the source.
 */
using EnvLicenseManager;
using PasteCurb.Common.Constants;
using PasteCurb.Common.Enumerations;
using PasteCurb.Common.EventsArgs;
using PasteCurb.Common.MultilangManagerNS;
using System.Collections.Generic;
internal sealed class DefaultTexts : IMultiLangService
{
    /// <summary>
    /// When null, every lookup goes to _mockDictionary. When set, it is queried by the enum
    /// member's name.
    /// </summary>
    private MultiLan? multiLan;
    /// <summary>
    /// Keyed by MultiLangKey and filled once per instance at construction. While multiLan is null,
    /// the indexer in LoadByKey throws KeyNotFoundException for any key not listed here, so a key
    /// added to the enumeration and requested in that state needs an entry.
    /// </summary>
    private Dictionary<MultiLangKey, string> _mockDictionary = new Dictionary<MultiLangKey, string>
    {
        { MultiLangKey.btnApplyText, "Применить" },
        { MultiLangKey.btnCancelText, "Отменить" },
        { MultiLangKey.btnCreateText, "Создать" },
        { MultiLangKey.btnLoadDefaultsText, "Загрузить по умолчанию" },
        { MultiLangKey.btnNewTypeText, "Новый тип" },
        { MultiLangKey.btnPreviewxxText, "Предпросмотр" },
        { MultiLangKey.CaptionCreateNewType, "Создание нового типа" },
        { MultiLangKey.cbInBoundText, "Glazing is replaced with railing" },
        { MultiLangKey.ChangeCurbsName, "Смена типов CURB RAILING" },
        { MultiLangKey.cmbCurbTypeText, "Тип поручня" },
        { MultiLangKey.DeleteOpeningsName, "Удаление отверстий в CURB RAILING" },
        { MultiLangKey.exceptCantAnalyseHostText, "Не удалось определить тип основы CURB RAILING. TaskDialog raised before exception" },
        { MultiLangKey.fdCantCreateOpeningText, "Невозможно создать отверстие в стене" },
        { MultiLangKey.fdCantCreateRailingText, "Невозможно создать поручень" },
        { MultiLangKey.fdCantOffsetText, "Невозможно создать смещение профиля внутри выбранного поручня" },
        { MultiLangKey.fdCantSetHostText, "Не удалось назначить основание для выбранного CURB RAILING" },
        { MultiLangKey.fdCaptionConvertBoundary, "Требуется изменение кривой" },
        { MultiLangKey.fdCaptionDetach, "Действие требует выбора одного действия из одного предложенного" },
        { MultiLangKey.fdCaptionRestoreHost, "Невозможно обновить" },
        { MultiLangKey.fdCaptionSkip, "Действие требует выбора одного действия из двух предложенных" },
        { MultiLangKey.fdCurbsHostedOnMultipleCategoryText, "Некоторые из выбранных CURB RAILING находятся в невстроенных семействах" },
        { MultiLangKey.fdGeometryIsTooComplexText, "Нажмите 'Convert' чтобы преобразовать кривую в поручне в кривую с одним сегментом. \r\n" },
        { MultiLangKey.fdHostGeometryIsTooComplexText, "Геометрия основы слишком сложна чтобы определить ее тип." },
        { MultiLangKey.fdRailingIsDynamicallyUpdatedText, "Отверстия и торцы не могут быть проверены как потому, что CURB RAILING динамически меняется " },
        { MultiLangKey.fdRailingsTypesBecameInvalidText, "Данные одного или нескольких профилей, использованных для создания поручней больше недоступны. Их типоразмеры будут заменены на поручни, использующиеся по умолчанию." },
        { MultiLangKey.fdSetToConformText, "Нажмите OK, если you wish to disable conform to surface or CANCEL чтобы применить CURB RAILING напрямую." },
        { MultiLangKey.fdUnableSetRailingHostText, "Не удалось назначить основу для CURB RAILING. Обновите основу или преобразуйте в ряд отдельных CURB RAILING" },
        { MultiLangKey.HandleChangesName, "Изменение размеров и положения стен " },
        { MultiLangKey.lbNewTypeNameText, "Имя нового типа" },
        { MultiLangKey.lbPastePickText, "Выберите кривые для воспроизведения CURB RAILING" },
        { MultiLangKey.msgNameIsAlreadyInUse, "Имя уже используется" },
        { MultiLangKey.msgSelectSomeProfile, "Выберите какие-нибудь профили" },
        { MultiLangKey.msgSetValidNameForNewType, "Задайте применимое имя для нового типа" },
        { MultiLangKey.PreventCurbName, "Защита целостности CURB RAILING, доработка стен с очисткой отверстий и удалением топоргафии" },
        { MultiLangKey.rbEdgeText, "Грань" },
        { MultiLangKey.rbLoopText, "Контур" },
        { MultiLangKey.rbTwoPointsText, "Две точки" },
        { MultiLangKey.RebuildsCurbsName, "Восстановление CURB RAILING" },
        { MultiLangKey.transactGrCurbProfilesText, "Профили CURB RAILING" },
        { MultiLangKey.transactGrCurbSelectionText, "Выбор поручней" },
        { MultiLangKey.transactGrPasteCurbText, "Копирование поручней" },
        { MultiLangKey.transactGrSetHostText, "Смена основы" },
        { MultiLangKey.transactGrShowMessageGroupText, "Неопознанные поручни" },
        { MultiLangKey.transactGrShowMessageText, "Смена профиля" }
    };
    /// <summary>
    /// Example: with multiLan null, btnApplyText returns its dictionary entry. With multiLan set
    /// but lacking an entry named btnApplyText, the result is the string btnApplyText itself.
    /// </summary>
    public string LoadByKey(MultiLangKey key)
    {
        if (multiLan == null)
        {
            // Direct indexer access rather than TryGetValue, so an absent key raises an exception
            // instead of returning a default.
            return _mockDictionary[key];
        }
        else
        {
            // key.ToString() yields the enum member name. That name serves both as the lookup key
            // in MultiLan and as the returned text when Exist reports no entry.
            var translation = multiLan.Exist(key.ToString()) ? multiLan.Get(key.ToString()) : key.ToString();
            return translation;
        }
    }
}
