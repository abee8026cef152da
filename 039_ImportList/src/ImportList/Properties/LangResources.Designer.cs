namespace ImportList.Properties {
    /// <summary>
    ///   Класс ресурсов со строгой типизацией для поиска локализованных строк и пр.
    /// </summary>
    // Этот класс создан автоматически классом StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл .ResX и снова запустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class LangResources {
        
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal LangResources() {
        }
        
        /// <summary>
        ///   Возврат кэшированного экземпляра ResourceManager, использованного этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("ImportList.Properties.lang", typeof(LangResources).Assembly);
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
        ///   Ищет локализованную строку, похожую на Ок.
        /// </summary>
        public static string btnOk {
            get {
                return ResourceManager.GetString("btnOk", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Restore original frozen state/position (supports double-click)....
        /// </summary>
        public static string btnTooltipDatabaseUnfreeze {
            get {
                return ResourceManager.GetString("btnTooltipDatabaseUnfreeze", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на BrowseExcelFilePathButtonToolTip.
        /// </summary>
        public static string buttonBrowse {
            get {
                return ResourceManager.GetString("buttonBrowse", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Отменить.
        /// </summary>
        public static string buttonCancel {
            get {
                return ResourceManager.GetString("buttonCancel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Импортировать перечень.
        /// </summary>
        public static string buttonImportList {
            get {
                return ResourceManager.GetString("buttonImportList", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Import only selected/checked rows.
        /// </summary>
        public static string buttonImportOnlySelectedRows {
            get {
                return ResourceManager.GetString("buttonImportOnlySelectedRows", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Сантиметры.
        /// </summary>
        public static string centimetersText {
            get {
                return ResourceManager.GetString("centimetersText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка. Полное отсутствие координаты X, Y, Z....
        /// </summary>
        public static string coordinateIsMissingText {
            get {
                return ResourceManager.GetString("coordinateIsMissingText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Параметры координат.
        /// </summary>
        public static string coordinateParametersText {
            get {
                return ResourceManager.GetString("coordinateParametersText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не удалось загрузить данные из выбранной базы данных..
        /// </summary>
        public static string failedLoadSourceDataMessage {
            get {
                return ResourceManager.GetString("failedLoadSourceDataMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на {0}Не удалось получить некоторые координаты в некоторых строках. Строки были сопоставлены по индексу.{0}
        /// </summary>
        public static string failedToGetSomePointValuesMessage {
            get {
                return ResourceManager.GetString("failedToGetSomePointValuesMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Футы.
        /// </summary>
        public static string feetsText {
            get {
                return ResourceManager.GetString("feetsText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Базис системы координат.
        /// </summary>
        public static string gbCoordinateSystemBasis {
            get {
                return ResourceManager.GetString("gbCoordinateSystemBasis", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Выбор семейств.
        /// </summary>
        public static string gbFamilySelection {
            get {
                return ResourceManager.GetString("gbFamilySelection", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Позиционирование.
        /// </summary>
        public static string gbPositioning {
            get {
                return ResourceManager.GetString("gbPositioning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на See details in the«Parameter Populatin» section in the documentation.
        /// </summary>
        public static string hyperlinkDatabaseUnitsPopup {
            get {
                return ResourceManager.GetString("hyperlinkDatabaseUnitsPopup", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Импорт перечня.
        /// </summary>
        public static string importListTitle {
            get {
                return ResourceManager.GetString("importListTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Параметры экземпляра.
        /// </summary>
        public static string instanceParametersText {
            get {
                return ResourceManager.GetString("instanceParametersText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на .{0}The names designating the names of type parameters must not contain invalid characters and be less than 32 characters in length.{0}.
        /// </summary>
        public static string invalidNameMessage {
            get {
                return ResourceManager.GetString("invalidNameMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Путь к файлу:.
        /// </summary>
        public static string labellFilePath {
            get {
                return ResourceManager.GetString("labellFilePath", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Метры.
        /// </summary>
        public static string metersText {
            get {
                return ResourceManager.GetString("metersText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Миллиметры.
        /// </summary>
        public static string millimetersText {
            get {
                return ResourceManager.GetString("millimetersText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на The list contains an insufficient number of unique points({0} unique): minimum 3 unique points required..
        /// </summary>
        public static string minimum3UniquePointsRequiredMessage {
            get {
                return ResourceManager.GetString("minimum3UniquePointsRequiredMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Точка съемки.
        /// </summary>
        public static string msgBasePoint {
            get {
                return ResourceManager.GetString("msgBasePoint", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Полному отсутствию некоторых координат препятствует отсутствие отметки базового уровня. Укажите уровень в поле "Отметка от уровня" или отключите поле "Координата Z"..
        /// </summary>
        public static string msgElevationFromLevelIsLocked {
            get {
                return ResourceManager.GetString("msgElevationFromLevelIsLocked", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Внутреннее начало проекта.
        /// </summary>
        public static string msgInternalOrigin {
            get {
                return ResourceManager.GetString("msgInternalOrigin", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Начало координат.
        /// </summary>
        public static string msgSurveyPoint {
            get {
                return ResourceManager.GetString("msgSurveyPoint", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на The document does not contain levels, please create levels and try again..
        /// </summary>
        public static string msgTheDocumentDoesNotContainLevels {
            get {
                return ResourceManager.GetString("msgTheDocumentDoesNotContainLevels", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Создать топографию.
        /// </summary>
        public static string rbCreateTopography {
            get {
                return ResourceManager.GetString("rbCreateTopography", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Разместить объекты.
        /// </summary>
        public static string rbLocateObjects {
            get {
                return ResourceManager.GetString("rbLocateObjects", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Внутреннее начало проекта.
        /// </summary>
        public static string rbProjectInternal {
            get {
                return ResourceManager.GetString("rbProjectInternal", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Начало координат.
        /// </summary>
        public static string rbShared {
            get {
                return ResourceManager.GetString("rbShared", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на {0}Number of ignored columns: {1}. To continue, assign a parameter to each column.{0}.
        /// </summary>
        public static string taskDialogDatabaseIgnoreColumns {
            get {
                return ResourceManager.GetString("taskDialogDatabaseIgnoreColumns", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на There are different names for parameters of the «Family and type» type.{0}.
        /// </summary>
        public static string taskDialogDifferentTypeNames {
            get {
                return ResourceManager.GetString("taskDialogDifferentTypeNames", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Параметры семейства и типа не могут иметь одинаковые имена.{0}.
        /// </summary>
        public static string taskDialogDuplicationDifferentTypeNames {
            get {
                return ResourceManager.GetString("taskDialogDuplicationDifferentTypeNames", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Параметр с именем «{0}» уже используется..
        /// </summary>
        public static string taskDialogParameterAlreadyInUse {
            get {
                return ResourceManager.GetString("taskDialogParameterAlreadyInUse", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Specify the family/type parameter name..
        /// </summary>
        public static string taskDialogSpecifyTypeNameParameter {
            get {
                return ResourceManager.GetString("taskDialogSpecifyTypeNameParameter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Warning.
        /// </summary>
        public static string taskDialogWarning {
            get {
                return ResourceManager.GetString("taskDialogWarning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Дублировать тип семейства.
        /// </summary>
        public static string tbDuplicateFamilyType {
            get {
                return ResourceManager.GetString("tbDuplicateFamilyType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Отметка от уровня.
        /// </summary>
        public static string tbElevationBase {
            get {
                return ResourceManager.GetString("tbElevationBase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Единицы перечня.
        /// </summary>
        public static string tbListUnits {
            get {
                return ResourceManager.GetString("tbListUnits", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на TextBehindDatabaseCheckAllColumns.
        /// </summary>
        public static string tBlockDatabaseCheckAllColumns {
            get {
                return ResourceManager.GetString("tBlockDatabaseCheckAllColumns", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на TextBehindDatabaseEnableFilters.
        /// </summary>
        public static string tBlockDatabaseEnableFilters {
            get {
                return ResourceManager.GetString("tBlockDatabaseEnableFilters", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на TextBehindDatabaseHideUncheckedColumns.
        /// </summary>
        public static string tBlockDatabaseHideUncheckedColumns {
            get {
                return ResourceManager.GetString("tBlockDatabaseHideUncheckedColumns", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на TextBehindDatabaseSearchInDatabase.
        /// </summary>
        public static string tBlockDatabaseSearchInDatabase {
            get {
                return ResourceManager.GetString("tBlockDatabaseSearchInDatabase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Выберите по два параметра с каждой стороны, если остались одни минусовые значения.
        ///Если всё равно не получается, воспользуйтесь функцией «Отобразить все квартиры»..
        /// </summary>
        public static string tBlockDatabaseUnitsPopup {
            get {
                return ResourceManager.GetString("tBlockDatabaseUnitsPopup", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Обработка параметров.
        /// </summary>
        public static string tbParametersProcessing {
            get {
                return ResourceManager.GetString("tbParametersProcessing", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Только пустые.
        /// </summary>
        public static string textBehindDatabaseFilterBlanks {
            get {
                return ResourceManager.GetString("textBehindDatabaseFilterBlanks", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Выбрать все.
        /// </summary>
        public static string textBehindDatabaseFilterSelectAll {
            get {
                return ResourceManager.GetString("textBehindDatabaseFilterSelectAll", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на выбрано строк: {0}.
        /// </summary>
        public static string textBehindDatabaseMultipleRowsSelected {
            get {
                return ResourceManager.GetString("textBehindDatabaseMultipleRowsSelected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не usedан.
        /// </summary>
        public static string textBehindDatabaseNone {
            get {
                return ResourceManager.GetString("textBehindDatabaseNone", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на выбрано строк: -.
        /// </summary>
        public static string textBehindDatabaseNoRowsSelected {
            get {
                return ResourceManager.GetString("textBehindDatabaseNoRowsSelected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на выбрано строк: 1.
        /// </summary>
        public static string textBehindDatabaseOneRowSelected {
            get {
                return ResourceManager.GetString("textBehindDatabaseOneRowSelected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Select a file to open.
        /// </summary>
        public static string textBehindDatabaseOpenFileDialogTitle {
            get {
                return ResourceManager.GetString("textBehindDatabaseOpenFileDialogTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Параметры типа.
        /// </summary>
        public static string typeParametersText {
            get {
                return ResourceManager.GetString("typeParametersText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Текущий документ не содержит подходящих семейств для импорта
        ///. Пожалуйста, добавьте необходимые семейства в документ и попробуйте еще раз.
        ///Подходят только загружаемые семейства фильтра и шкафа..
        /// </summary>
        public static string сurrentВocumentDoesNotContainMatchingFamiliesForImportMessage {
            get {
                return ResourceManager.GetString("сurrentВocumentDoesNotContainMatchingFamiliesForImportMessage", resourceCulture);
            }
        }
    }
}
