namespace LineScatterIoC.Properties {
    /// <summary>
    ///   Класс ресурса со строготипизированным поиском и т.д.
    /// </summary>
    // Этот класс создан автоматически классом StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл .ResX и снова запустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class LanguageResources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal LanguageResources() {
        }
        
        /// <summary>
        ///   Возвращает кэшированный экземпляр ResourceManager, использованный этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("LineScatterIoC.Properties.lang", typeof(LanguageResources).Assembly);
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
        ///   Ищет локализованную строку, похожую на Путь .
        /// </summary>
        public static string ApplyPathText {
            get {
                return ResourceManager.GetString("ApplyPathText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Предварительный просмотр.
        /// </summary>
        public static string btnCalculatePreview {
            get {
                return ResourceManager.GetString("btnCalculatePreview", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Создать новый.
        /// </summary>
        public static string btnCreateNew {
            get {
                return ResourceManager.GetString("btnCreateNew", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Редактировать узел.
        /// </summary>
        public static string btnEditAssembly {
            get {
                return ResourceManager.GetString("btnEditAssembly", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Редактировать контур.
        /// </summary>
        public static string btnEditSketch {
            get {
                return ResourceManager.GetString("btnEditSketch", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Сбросить.
        /// </summary>
        public static string btnReset {
            get {
                return ResourceManager.GetString("btnReset", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Подсветить существующую группу.
        /// </summary>
        public static string cbHighlight {
            get {
                return ResourceManager.GetString("cbHighlight", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Случайный поворот.
        /// </summary>
        public static string cbRandom {
            get {
                return ResourceManager.GetString("cbRandom", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на В зависимости от угла линии.
        /// </summary>
        public static string cbRegular {
            get {
                return ResourceManager.GetString("cbRegular", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Изменить путь .
        /// </summary>
        public static string ChangePathText {
            get {
                return ResourceManager.GetString("ChangePathText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Копировать настройки
        ///     .
        /// </summary>
        public static string CopySettingsText {
            get {
                return ResourceManager.GetString("CopySettingsText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Нарисуйте путь .
        /// </summary>
        public static string DrawPathText {
            get {
                return ResourceManager.GetString("DrawPathText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Создание сборки невозможно для элементов, которые не являются обобщенными моделями, элементами с сеткой или текстами. Они будут установлены без создания сборки. При желании можете добавить-их вручную к этой сборке.
        /// </summary>
        public static string fdCantCreateAssembly {
            get {
                return ResourceManager.GetString("fdCantCreateAssembly", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на объединить в сборку.
        /// </summary>
        public static string fdCombineAnyway {
            get {
                return ResourceManager.GetString("fdCombineAnyway", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Укажите размещение с помощью следующих параметров.
        /// </summary>
        public static string filterSelectElement {
            get {
                return ResourceManager.GetString("filterSelectElement", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Выделите существующую группу Line Scatter .
        /// </summary>
        public static string filterSelectLineScatterGroup {
            get {
                return ResourceManager.GetString("filterSelectLineScatterGroup", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на СУЩЕСТВУЮЩИЙ VOLUMETRIC PATH РЯДА (БАЛКИ/СВАИ/ПОТОЛОК обобщенных моделей).
        /// </summary>
        public static string fdLineScatterPath {
            get {
                return ResourceManager.GetString("fdLineScatterPath", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Уровень .
        /// </summary>
        public static string gbLevel {
            get {
                return ResourceManager.GetString("gbLevel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Настройки пути .
        /// </summary>
        public static string gbPathSettings {
            get {
                return ResourceManager.GetString("gbPathSettings", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Выбор / Размещение .
        /// </summary>
        public static string gbScatterSelection {
            get {
                return ResourceManager.GetString("gbScatterSelection", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Параметры расположения .
        /// </summary>
        public static string gbScatterSettings {
            get {
                return ResourceManager.GetString("gbScatterSettings", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Масштаб по длине пути .
        /// </summary>
        public static string lbAdaptToPathLength {
            get {
                return ResourceManager.GetString("lbAdaptToPathLength", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Дополнительный угол .
        /// </summary>
        public static string lbAdditionalAngle {
            get {
                return ResourceManager.GetString("lbAdditionalAngle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на РАСШИРЕННЫЙ ВЫБОР (ПЛОЩАДИ / ОБОБЩЕННЫЕ МОДЕЛИ) .
        /// </summary>
        public static string lbAdvancedSelection {
            get {
                return ResourceManager.GetString("lbAdvancedSelection", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Применить .
        /// </summary>
        public static string lbApply {
            get {
                return ResourceManager.GetString("lbApply", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Отменить .
        /// </summary>
        public static string lbCancel {
            get {
                return ResourceManager.GetString("lbCancel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на объединить расположенные элементы в сборку.
        /// </summary>
        public static string lbCombineElements {
            get {
                return ResourceManager.GetString("lbCombineElements", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Distance between items .
        /// </summary>
        public static string lbDistanceBetweenItems {
            get {
                return ResourceManager.GetString("lbDistanceBetweenItems", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Найдите мой хост .
        /// </summary>
        public static string lbFindMyHost {
            get {
                return ResourceManager.GetString("lbFindMyHost", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Завершить расстановку.
        /// </summary>
        public static string lbFinishScatter {
            get {
                return ResourceManager.GetString("lbFinishScatter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Minimum distance definition method  .
        /// </summary>
        public static string lbIrregularMethod {
            get {
                return ResourceManager.GetString("lbIrregularMethod", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Сохранить относительное положение  .
        /// </summary>
        public static string lbKeepRelatedPosition {
            get {
                return ResourceManager.GetString("lbKeepRelatedPosition", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Minimum distance  .
        /// </summary>
        public static string lbMinimalDistance {
            get {
                return ResourceManager.GetString("lbMinimalDistance", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Number of elements  .
        /// </summary>
        public static string lbNumberOfElements {
            get {
                return ResourceManager.GetString("lbNumberOfElements", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Offset from level  .
        /// </summary>
        public static string lbOffsetFromLevel {
            get {
                return ResourceManager.GetString("lbOffsetFromLevel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Выбрать в окне.
        /// </summary>
        public static string lbPickOnScreen {
            get {
                return ResourceManager.GetString("lbPickOnScreen", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Placement level  .
        /// </summary>
        public static string lbPlacementLevel {
            get {
                return ResourceManager.GetString("lbPlacementLevel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на После / до контура области  .
        /// </summary>
        public static string lbPlaceOnBoundary {
            get {
                return ResourceManager.GetString("lbPlaceOnBoundary", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Повторяемость элементов  .
        /// </summary>
        public static string lbRandomizing {
            get {
                return ResourceManager.GetString("lbRandomizing", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Поверните в соответствии с линией после размещения  .
        /// </summary>
        public static string lbRotateAfterPlacement {
            get {
                return ResourceManager.GetString("lbRotateAfterPlacement", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Total Number of Elements  .
        /// </summary>
        public static string lbTotalNumberOfElements {
            get {
                return ResourceManager.GetString("lbTotalNumberOfElements", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Диапазон значений Elevation  .
        /// </summary>
        public static string lbViewRangeElevation {
            get {
                return ResourceManager.GetString("lbViewRangeElevation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на  В текущем документе отсутствуют семейства, подходящие для LineScatter.
        /// </summary>
        public static string msgCurrentDocumentDoesNotContainMatchingFamiliesForLineScatter {
            get {
                return ResourceManager.GetString("msgCurrentDocumentDoesNotContainMatchingFamiliesForLineScatter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Невозможно использовать сохранение расстояния при выбранной опции: ««разместить элементы по контуру».
        /// </summary>
        public static string msgItIsNotPossibleToUseKeepRelatedPosition {
            get {
                return ResourceManager.GetString("msgItIsNotPossibleToUseKeepRelatedPosition", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Хост для каждого элемента на пути не найден.
        /// </summary>
        public static string msgNotAllElementsFoundHost {
            get {
                return ResourceManager.GetString("msgNotAllElementsFoundHost", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на В текущем документе отсутствуют уровни.
        /// </summary>
        public static string msgTheDocumentDoesNotContainLevels {
            get {
                return ResourceManager.GetString("msgTheDocumentDoesNotContainLevels", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на В текущем документе отсутствуют групы LineScatter.
        /// </summary>
        public static string msgTheDocumentDoesNotContainLineScatterGroups {
            get {
                return ResourceManager.GetString("msgTheDocumentDoesNotContainLineScatterGroups", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Исходный элемент уже входит в другую сборку или группу.
        /// </summary>
        public static string msgTheSourceElementIsAlreadyInAnotherAssemblyOrGroup {
            get {
                return ResourceManager.GetString("msgTheSourceElementIsAlreadyInAnotherAssemblyOrGroup", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на путь выбран на экране.
        /// </summary>
        public static string PickedOnScreenText {
            get {
                return ResourceManager.GetString("PickedOnScreenText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Случайный поворот .
        /// </summary>
        public static string RandomRotationText {
            get {
                return ResourceManager.GetString("RandomRotationText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Поворот вдоль линии .
        /// </summary>
        public static string RotateWithLineText {
            get {
                return ResourceManager.GetString("RotateWithLineText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Использование начального угла .
        /// </summary>
        public static string SaveStartAngleText {
            get {
                return ResourceManager.GetString("SaveStartAngleText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Выберите существующий .
        /// </summary>
        public static string SelectExistingText {
            get {
                return ResourceManager.GetString("SelectExistingText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Пропустить отрисовку .
        /// </summary>
        public static string SkipDrawingText {
            get {
                return ResourceManager.GetString("SkipDrawingText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Указать Elevations .
        /// </summary>
        public static string SurfaceElevationText {
            get {
                return ResourceManager.GetString("SurfaceElevationText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Элементов .
        /// </summary>
        public static string tbItems {
            get {
                return ResourceManager.GetString("tbItems", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Выберите семейство .
        /// </summary>
        public static string tbMainText {
            get {
                return ResourceManager.GetString("tbMainText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Метод размещения .
        /// </summary>
        public static string tbPlacementMethod {
            get {
                return ResourceManager.GetString("tbPlacementMethod", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Пожалуйста, укажите путь из точек или выберите опцию «выберите существующий».
        /// </summary>
        public static string tbPleaseDrawPath {
            get {
                return ResourceManager.GetString("tbPleaseDrawPath", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Предварительный просмотр .
        /// </summary>
        public static string tbPreview {
            get {
                return ResourceManager.GetString("tbPreview", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на История предварительного просмотра .
        /// </summary>
        public static string tbPreviewHistory {
            get {
                return ResourceManager.GetString("tbPreviewHistory", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка .
        /// </summary>
        public static string tdCaptionError {
            get {
                return ResourceManager.GetString("tdCaptionError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на подробности ошибки .
        /// </summary>
        public static string tdException {
            get {
                return ResourceManager.GetString("tdException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на что-то пошло не так с записью памяти элемента .
        /// </summary>
        public static string tdSomethingWentWrong {
            get {
                return ResourceManager.GetString("tdSomethingWentWrong", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на невозможно построить .
        /// </summary>
        public static string tdUnableToBuild {
            get {
                return ResourceManager.GetString("tdUnableToBuild", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на расстояние слишком маленькое или расположенные элементы имеют слишком высокую проекцию, поэтому невозможно построить .
        ///
        ///.
        /// </summary>
        public static string tdUnableToBuildText {
            get {
                return ResourceManager.GetString("tdUnableToBuildText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Окружающая среда .
        /// </summary>
        public static string titleEnvironment {
            get {
                return ResourceManager.GetString("titleEnvironment", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Line Scatter .
        /// </summary>
        public static string titleLineScatter {
            get {
                return ResourceManager.GetString("titleLineScatter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Изменить направление.
        /// </summary>
        public static string tooltipFlipDirection {
            get {
                return ResourceManager.GetString("tooltipFlipDirection", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Выровняйте по поверхности .
        /// </summary>
        public static string transactAlignToSurface {
            get {
                return ResourceManager.GetString("transactAlignToSurface", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Удаление линий моделей LineScatter .
        /// </summary>
        public static string transactGrDeleteModelLines {
            get {
                return ResourceManager.GetString("transactGrDeleteModelLines", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Выделите существующую группу Line Scatter .
        /// </summary>
        public static string transactGrHighlightExistingGroup {
            get {
                return ResourceManager.GetString("transactGrHighlightExistingGroup", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Создание расставленных по линии (Line Scatter) элементов .
        /// </summary>
        public static string transactGrLineScatter {
            get {
                return ResourceManager.GetString("transactGrLineScatter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Сохрание настроек количества расставленных, минимальной дистанции и повторяемости (Line Scatter) .
        /// </summary>
        public static string transactGrLineScatterIniSettings {
            get {
                return ResourceManager.GetString("transactGrLineScatterIniSettings", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Запоминание настроек формата выборки (элемент Line Scatterpack) .
        /// </summary>
        public static string transactGrLineScatterSelection {
            get {
                return ResourceManager.GetString("transactGrLineScatterSelection", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Сборка Line Scatter создана .
        /// </summary>
        public static string transactGrPostMessageGroup {
            get {
                return ResourceManager.GetString("transactGrPostMessageGroup", resourceCulture);
            }
        }
    }
}
