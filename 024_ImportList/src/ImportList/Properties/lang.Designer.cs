namespace ImportList.Properties {
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и пр.
    /// </summary>
    // Этот класс создан автоматически классом StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл .ResX и снова запустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class lang {
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal lang() {
        }
        
        /// <summary>
        ///   Возвращает кэшированный экземпляр ResourceManager, использованный этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager(StringLookup.Get(98262579), typeof(lang).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Переопределяет свойство CurrentUICulture текущего потока для всех
        ///   обращений к ресурсу с помощью этого класса ресурса со строгой типизацией.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ok.
        /// </summary>
        public static string btnOk {
            get {
                return ResourceManager.GetString(StringLookup.Get(98262608), resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Выкл.
        /// </summary>
        public static string btnTooltipDatabaseUnfreeze {
            get {
                return ResourceManager.GetString(StringLookup.Get(98262628), resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Выбор.
        /// </summary>
        public static string buttonBrowse {
            get {
                return ResourceManager.GetString(StringLookup.Get(98261381), resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Отмена.
        /// </summary>
        public static string buttonCancel {
            get {
                return ResourceManager.GetString(StringLookup.Get(98261392), resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Импорт.
        /// </summary>
        public static string buttonImportList {
            get {
                return ResourceManager.GetString(StringLookup.Get(98261423), resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Вставить только строки выбранные в БД.
        /// </summary>
        public static string buttonImportOnlySelectedRows {
            get {
                return ResourceManager.GetString(StringLookup.Get(98261446), resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Сантиметры.
        /// </summary>
        public static string centimetersText {
            get {
                return ResourceManager.GetString(StringLookup.Get(98261477), resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Для строки {0} с именем типа &quot;{1}&quot; не заполнена координата {2}.
        /// </summary>
        public static string coordinateIsMissingText {
            get {
                return ResourceManager.GetString(StringLookup.Get(98262833), resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Задание координат.
        /// </summary>
        public static string coordinateParametersText {
            get {
                return ResourceManager.GetString(StringLookup.Get(98261503), resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не удалось считать исходные данные.
        /// </summary>
        public static string failedLoadSourceDataMessage {
            get {
                return ResourceManager.GetString(StringLookup.Get(98261278), resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Для некоторых строк данных не смогли получить значения координат.
        /// </summary>
        public static string failedToGetSomePointValuesMessage {
            get {
                return ResourceManager.GetString(StringLookup.Get(98262867), resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Футы.
        /// </summary>
        public static string feetsText {
            get {
                return ResourceManager.GetString(StringLookup.Get(98261308), resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Выбор основания координат.
        /// </summary>
        public static string gbCoordinateSystemBasis {
            get {
                return ResourceManager.GetString(StringLookup.Get(98261324), resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Подбор семейств.
        /// </summary>
        public static string gbFamilySelection {
            get {
                return ResourceManager.GetString(StringLookup.Get(98261358), resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Позиционирование.
        /// </summary>
        public static string gbPositioning {
            get {
                return ResourceManager.GetString(StringLookup.Get(98261126), resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Выбор единиц измерения.
        /// </summary>
        public static string hyperlinkDatabaseUnitsPopup {
            get {
                return ResourceManager.GetString(StringLookup.Get(98261138), resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Вставка блоков из таблицы.
        /// </summary>
        public static string importListTitle {
            get {
                return ResourceManager.GetString(StringLookup.Get(98262907), resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Задание экземпляра.
        /// </summary>
        public static string instanceParametersText {
            get {
                return ResourceManager.GetString(StringLookup.Get(98261168), resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Обнаружены недопустимые имена: {0}. Используйте только допустимые имена (буквы, цифры, -_()+Пробел), повторно заполните.
        /// </summary>
        public static string invalidNameMessage {
            get {
                return ResourceManager.GetString(StringLookup.Get(98262768), resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Укажите таблицу.
        /// </summary>
        public static string labellFilePath {
            get {
                return ResourceManager.GetString(StringLookup.Get(98261205), resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Метры.
        /// </summary>
        public static string metersText {
            get {
                return ResourceManager.GetString(StringLookup.Get(98261230), resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Миллиметры.
        /// </summary>
        public static string millimetersText {
            get {
                return ResourceManager.GetString(StringLookup.Get(98261247), resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Для корректной работы подпрограммы необходимо введение минимум трех уникальных точек!.
        /// </summary>
        public static string minimum3UniquePointsRequiredMessage {
            get {
                return ResourceManager.GetString(StringLookup.Get(98262795), resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Базовая точка проекта.
        /// </summary>
        public static string msgBasePoint {
            get {
                return ResourceManager.GetString(StringLookup.Get(98262500), resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Заблокировано задание на смещение уровня от точки..
        /// </summary>
        public static string msgElevationFromLevelIsLocked {
            get {
                return ResourceManager.GetString(StringLookup.Get(98262740), resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Внутренняя начальная точка проекта.
        /// </summary>
        public static string msgInternalOrigin {
            get {
                return ResourceManager.GetString(StringLookup.Get(98262284), resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Съемочная точка проекта.
        /// </summary>
        public static string msgSurveyPoint {
            get {
                return ResourceManager.GetString(StringLookup.Get(98262515), resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Текущий документ не содержит уровней.
        /// </summary>
        public static string msgTheDocumentDoesNotContainLevels {
            get {
                return ResourceManager.GetString(StringLookup.Get(98262463), resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Создать топоповерхность в.
        /// </summary>
        public static string rbCreateTopography {
            get {
                return ResourceManager.GetString(StringLookup.Get(98261001), resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Найти объекты по координатам точек.
        /// </summary>
        public static string rbLocateObjects {
            get {
                return ResourceManager.GetString(StringLookup.Get(98261038), resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Внутренняя начальная точка проекта.
        /// </summary>
        public static string rbProjectInternal {
            get {
                return ResourceManager.GetString(StringLookup.Get(98261048), resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Съемочная точка проекта.
        /// </summary>
        public static string rbShared {
            get {
                return ResourceManager.GetString(StringLookup.Get(98261072), resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на ЗАДАНИЕ ИЗ БАЗЫ: &quot;Создавать ли блоки только для выбранных строк&quot; включено. По причине исключения столбцов из БД часть данных будет проигнорирована!.
        /// </summary>
        public static string taskDialogDatabaseIgnoreColumns {
            get {
                return ResourceManager.GetString(StringLookup.Get(98261091), resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Обнаружены одинаковые имена параметров типов: {0}. Искомое семейство содержит больше одного параметра, используйте другое имя для параметра.
        /// </summary>
        public static string taskDialogDifferentTypeNames {
            get {
                return ResourceManager.GetString(StringLookup.Get(98261901), resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Обнаружены одинаковые имена параметров типов {0} со значениями: {1}. Все строки с одинаковыми значениями будут заполнены этим значением.
        /// </summary>
        public static string taskDialogDuplicationDifferentTypeNames {
            get {
                return ResourceManager.GetString(StringLookup.Get(98261928), resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Параметр {0} уже содержится в контексте этого семейства, значение этого параметра будет перезаписано.
        /// </summary>
        public static string taskDialogParameterAlreadyInUse {
            get {
                return ResourceManager.GetString(StringLookup.Get(98261978), resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Обязательным является заполнение Имени типа семейства, а целевое семейство содержит минимум два параметра типа. Выберите параметр имени типа семейства и исправьте данные перед импортом..
        /// </summary>
        public static string taskDialogSpecifyTypeNameParameter {
            get {
                return ResourceManager.GetString(StringLookup.Get(98261764), resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Предупреждение.
        /// </summary>
        public static string taskDialogWarning {
            get {
                return ResourceManager.GetString(StringLookup.Get(98262439), resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Дублировать имя типа.
        /// </summary>
        public static string tbDuplicateFamilyType {
            get {
                return ResourceManager.GetString(StringLookup.Get(98261805), resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Базовый уровень.
        /// </summary>
        public static string tbElevationBase {
            get {
                return ResourceManager.GetString(StringLookup.Get(98261825), resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Отметки в списке указаны в.
        /// </summary>
        public static string tbListUnits {
            get {
                return ResourceManager.GetString(StringLookup.Get(98261851), resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Выбрать всё.
        /// </summary>
        public static string tBlockDatabaseCheckAllColumns {
            get {
                return ResourceManager.GetString(StringLookup.Get(98261865), resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Включить фильтры.
        /// </summary>
        public static string tBlockDatabaseEnableFilters {
            get {
                return ResourceManager.GetString(StringLookup.Get(98261653), resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Скрыть невыбранные столбцы.
        /// </summary>
        public static string tBlockDatabaseHideUncheckedColumns {
            get {
                return ResourceManager.GetString(StringLookup.Get(98261683), resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Поиск по всей БД.
        /// </summary>
        public static string tBlockDatabaseSearchInDatabase {
            get {
                return ResourceManager.GetString(StringLookup.Get(98261720), resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Выбор единиц измерения.
        /// </summary>
        public static string tBlockDatabaseUnitsPopup {
            get {
                return ResourceManager.GetString(StringLookup.Get(98261509), resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Обработка параметров.
        /// </summary>
        public static string tbParametersProcessing {
            get {
                return ResourceManager.GetString(StringLookup.Get(98261540), resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Пусто.
        /// </summary>
        public static string textBehindDatabaseFilterBlanks {
            get {
                return ResourceManager.GetString(StringLookup.Get(98261561), resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на (Выбрать всё).
        /// </summary>
        public static string textBehindDatabaseFilterSelectAll {
            get {
                return ResourceManager.GetString(StringLookup.Get(98261602), resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Выбрано строк: {0}.
        /// </summary>
        public static string textBehindDatabaseMultipleRowsSelected {
            get {
                return ResourceManager.GetString(StringLookup.Get(98260362), resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Нет.
        /// </summary>
        public static string textBehindDatabaseNone {
            get {
                return ResourceManager.GetString(StringLookup.Get(98260415), resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не выбрана ни одна строка.
        /// </summary>
        public static string textBehindDatabaseNoRowsSelected {
            get {
                return ResourceManager.GetString(StringLookup.Get(98260432), resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Выбрана одна строка: {0}.
        /// </summary>
        public static string textBehindDatabaseOneRowSelected {
            get {
                return ResourceManager.GetString(StringLookup.Get(98260475), resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Выбор таблицы.
        /// </summary>
        public static string textBehindDatabaseOpenFileDialogTitle {
            get {
                return ResourceManager.GetString(StringLookup.Get(98260258), resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Задание типа.
        /// </summary>
        public static string typeParametersText {
            get {
                return ResourceManager.GetString(StringLookup.Get(98260310), resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Текущий документ не содержит семейств подходящих для импорта.
        /// </summary>
        public static string сurrentВocumentDoesNotContainMatchingFamiliesForImportMessage {
            get {
                return ResourceManager.GetString(StringLookup.Get(98260335), resourceCulture);
            }
        }
    }
}
