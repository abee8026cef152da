/*
 * Supplies the add-in's user-facing text. GetValue looks a MultiLangKey up by its enum name in a
 * translation set loaded by Init, and falls back to a built-in table of default strings when the
 * translation is missing or blank. Init finds the translation folder by walking up from the
 * running assembly to a directory named Environment. The class also builds the add-in icon from
 * the translation resource settings and can dump the default table to a text file. Until Init
 * runs, GetValue returns defaults only.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Media.Imaging;


namespace UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS
{
    internal class MultiLangManager
        : IMultiLangManager
    {
        /// <summary>
        /// Null until Init runs. GetValue tolerates that through a null-conditional call and uses
        /// the default table instead.
        /// </summary>
        private MultiLan _multiLang;

        /// <summary>
        /// Base name of the translation file; Init combines it with the language folder path before
        /// passing it to the MultiLan constructor.
        /// </summary>
        private const string FileName = "Ultima";
        /// <summary>
        /// GetLangFolderPath compares each folder name with this value using ordinal,
        /// case-sensitive equality, so a folder spelled with different casing is not matched.
        /// </summary>
        private const string EnvironmentDirectoryName = "Environment";
        /// <summary>
        /// Subfolder of the matched Environment directory that holds the translation file.
        /// </summary>
        private const string LangDirectoryName = "Lang";


        /// <summary>
        /// Builds a new BitmapImage from the UriSource of the static
        /// MultiLan.ResourceConfigurator.Icon. Any exception, whether from reading that icon or
        /// from loading the image, makes the method return null, so callers must handle a missing
        /// icon.
        /// </summary>
        public System.Windows.Media.ImageSource GetIconImageSource()
        {
            try
            {
                var uriSourceImage = MultiLan.ResourceConfigurator.Icon;

                // Properties set between BeginInit and EndInit take effect at EndInit, so loading
                // problems with the URI surface there and are caught below.
                var imageSource = new BitmapImage();
                imageSource.BeginInit();
                // Only the URI is taken from the configured icon; none of its other settings are
                // carried over.
                imageSource.UriSource = uriSourceImage.UriSource;
                imageSource.EndInit();

                return imageSource;
            }
            catch
            {
                // The bare catch swallows every exception type, including failures of the icon
                // lookup itself.
                return null;
            }
        }

        /// <summary>
        /// Starts at the folder holding the executing assembly and checks at most ten levels. It
        /// moves to the parent each time the current folder's name is not Environment. Example: for
        /// an assembly in D:\Tool\Environment\bin\Release, i=0 sees Release and moves up, i=1 sees
        /// bin and moves up, and i=2 sees Environment and returns D:\Tool\Environment\Lang. An
        /// empty result means no match: a drive root was reached, a parent lookup failed, or ten
        /// folders were checked without success.
        /// </summary>
        private string GetLangFolderPath()
        {
            // Location is the full path of the DLL, so its directory is the first folder tested.
            var assemblyPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

            for (int i = 0; i < 10; i++)
            {
                // For a drive root such as C:\ this yields an empty string, and the next check
                // ends the search there.
                var directoryName = Path.GetFileName(assemblyPath);

                if (string.IsNullOrWhiteSpace(directoryName))
                {
                    return string.Empty;
                }

                // Any folder name other than exactly Environment means one more step up the tree.
                if (!directoryName.Equals(EnvironmentDirectoryName))
                {
                    // The null-conditional turns a missing parent into null, which the following
                    // check treats as the end of the search.
                    assemblyPath = Directory.GetParent(assemblyPath)?.FullName;

                    if (string.IsNullOrWhiteSpace(assemblyPath))
                    {
                        return string.Empty;
                    }
                }
                else
                {
                    // The Lang subfolder is returned without checking that it exists; Init uses it
                    // as given.
                    return Path.Combine(assemblyPath, LangDirectoryName);
                }
            }

            // Reached after ten folder names in a row were not Environment.
            return string.Empty;
        }

        /// <summary>
        /// Must run before GetValue can return translations. Calling it again replaces _multiLang
        /// with a newly built instance.
        /// </summary>
        public void Init()
        {
            var langFolderPath = GetLangFolderPath();
            // When no Environment folder was found, the path is empty and Path.Combine returns
            // just the file name, a relative path.
            _multiLang = new MultiLan(Path.Combine(langFolderPath, FileName));
        }

        /// <summary>
        /// Keys are looked up by their enum name, so renaming an enum member changes the key sought
        /// in the translation set. Example:
        /// MultiLangKey.Message220SplitIntersectedSplitLinesBeforeProceeding is requested as the
        /// string "Message220SplitIntersectedSplitLinesBeforeProceeding".
        /// </summary>
        public string GetValue(MultiLangKey multiLangKey)
        {
            // When Init has not run, _multiLang is null and this yields null, which sends the call
            // to the default table.
            var value = _multiLang?.Translate(multiLangKey.ToString());

            // Null, empty and whitespace-only translations all count as missing, so a blank
            // translation entry never hides a default text.
            if (!string.IsNullOrWhiteSpace(value))
            {
                return value;
            }

            return GetDefaultValue(multiLangKey);
        }

        /// <summary>
        /// Returns the built-in text, or an empty string for a key that is not in _defaultDict; an
        /// unknown key does not throw.
        /// </summary>
        private string GetDefaultValue(MultiLangKey multiLangKey)
        {
            if (_defaultDict.ContainsKey(multiLangKey))
            {
                return _defaultDict[multiLangKey];
            }

            // Callers cannot tell an absent key from one whose default is empty, because both give
            // an empty string.
            return string.Empty;
        }

        /// <summary>
        /// Writes every default entry as one "Key=Value" line, with Key being the enum name, to a
        /// fixed file path and replaces any file already there. Translations loaded by Init are not
        /// included. Example: the entry for Message049ToolWasNotSelected becomes
        /// "Message049ToolWasNotSelected=" followed by its default text.
        /// </summary>
        public void Export()
        {
            var stringBuilder = new StringBuilder();
            foreach (var pair in _defaultDict)
            {
                // Entries with empty defaults produce lines that end right after the '=' sign.
                stringBuilder.AppendLine($"{pair.Key.ToString()}={pair.Value}");
            }

            // File.WriteAllText creates or overwrites the file and throws if the folder is missing
            // or not writable; nothing here catches that.
            File.WriteAllText(@"C:\Users\jdoe\Desktop\NoLangsValues.txt", stringBuilder.ToString());
        }


        /// <summary>
        /// Default texts, in Russian, used when the translation set has no usable value. Keys
        /// Message092 to Message142 and Message214 to Message234 map to empty strings. For those
        /// keys, including Message214 to Message221 read by the message dialogs, GetValue returns
        /// an empty string unless a translation exists. Message070NoNamedViewsFound holds a {0}
        /// placeholder that GetValue does not fill, so the caller has to format it. Several keys
        /// share identical text.
        /// </summary>
        private Dictionary<MultiLangKey, string> _defaultDict = new()
        {
            { MultiLangKey.Message001BothPointerFirstValidationFirst, "Два предыдущих контура не могут быть использованы для выполнения операции в связи с различиями уровней дорог. Порекомендуется создать контура вручную." },
            { MultiLangKey.Message002FirstPointerFirstValidationFirst, "Первый контур не может быть использован для выполнения операции в связи с различием уровней дорог. Порекомендуется создать контура вручную." },
            { MultiLangKey.Message003FirstUnionFailed_SecondUnionFailed_FirstValidationSecond, "После объединении превдущих двух контуров и их обновления - произошла ошибка. Вероятно - объединение контуров прошло некорректно. Попробуйте зайти в технолог и убедиться, что контура сохранены верно" },
            { MultiLangKey.Message004FirstUnionFailed_SecondUnionFailed_SecondValidationSecond, "После объединении превдущего и нового контуров и их обновления - произошла ошибка. Вероятно - объединение контуров прошло некорректно. Попробуйте зайти в технолог и убедиться, что контура сохранены верно" },
            { MultiLangKey.Message005BothIsolineUnion, "Произошла внутренняя ошибка. Объединение контуров не произошло. Попробуйте созать контура вручную" },
            { MultiLangKey.Message006SelectFailedByExternalReason, "Внешняя ошибка выделения контуров. Убедитесь, что после срабатывания команды технолог - выделены именно два контура." },
            { MultiLangKey.Message007SelectCancelledByUser, "Отмена выполнения команды. Контура не выделены. Порекомендуется выполнить команду снова." },
            { MultiLangKey.Message008RevitApiExceptionOnSelect, "ARCHICAD - ошибка выделенния контуров - можно попробовать запустить плагин еще раз. Если это не помогает - лучше сохранить проект RVT, закрыть Revit и Archicad, заново открыть их и попробовать запустить плагин снова." },
            { MultiLangKey.Message009NoTopographyWillBeSelected, "ARCHICAD - ошибка выделенния контуров - можно попробовать запустить плагин еще раз. Если это не помогает - лучше сохранить проект RVT, закрыть Revit и Archicad, заново открыть их и попробовать запустить плагин снова." },
            { MultiLangKey.Message010FirstTopographyHasNoMeshFailed, "ARCHICAD - ошибка выделенния контуров - можно попробовать запустить плагин еще раз. Если это не помогает - лучше сохранить проект RVT, закрыть Revit и Archicad, заново открыть их и попробовать запустить плагин снова." },
            { MultiLangKey.Message011SecondTopographyHasNoMesh, "ARCHICAD В выделении контуров была сделана попытка использования подложки, которая существует только в Revit. Повторите выделение снова." },
            { MultiLangKey.Message012SelectSUcceded, "Выделение завершено. Выделено два контура." },
            { MultiLangKey.Message013ExceptionOnSelect, "ARCHICAD - ошибка выделенния контуров - можно попробовать запустить плагин еще раз. Если это не помогает - лучше сохранить проект RVT, закрыть Revit и Archicad, заново открыть их и попробовать запустить плагин снова." },
            { MultiLangKey.Message014ExceptionOnSelect_AC, "ARCHICAD - Возможно, Вы пытались выполнить выделение контуров до начала роботы Вкладки 'Стыковка' в Техлоге. Сначала запустите вкладку 'Стыковка' - выделите контура и нажимайте кнопку 'Стыковка' - плагин и 'Выделение' - контура." },
            { MultiLangKey.Message015RevitApiExceptionOnSelect_AC, "ARCHICAD - ошибка выделенния контуров - можно попробовать запустить плагин еще раз. Если это не помогает - лучше сохранить проект RVT, закрыть Revit и Archicad, заново открыть их и попробовать запустить плагин снова." },
            { MultiLangKey.Message016SelectCancelledByUser, "Операция отменена. Значения 'Выемки' и 'Насыпи' не были пересчитаны. Порекомендуется выделить абсолютно все контура на площадке и выполнить команду 'Пересчет выемок' снова с выбором всех контуров." },
            { MultiLangKey.Message017LevelFindFailedDueToCaught, "Внешняя ошибка выделения контуров. Убедитесь, что точно выделены именно черные контура. Убедитесь, что контура вокруг делящего контура (например стены) в одном слое. Если слои разные - требуется в Техлоге установить смещение по высоте 0мм (выделить только незамкнутые контура, зайти в редактирование, ввести 0, нажать 'Применить ко всем')" },
            { MultiLangKey.Message018UnionFailed, "Ошибка объединения. Попробуйте запустить команду 'Разбить замкнутые контура снова и убедитесь в том, что они разделились." },
            { MultiLangKey.Message019NoLevelWasFoundForContours, "Контура не были найдены в слоях. Убедитесь, что функция напрямую связанных файлов работает и они доступны в модели."},
            { MultiLangKey.Message020OperatationCancelled, "Операция отменена"},
            { MultiLangKey.Message021FinalUnionAndConversionFailed, "Контуры не объединены. Вероятно, могут быть какие-то внутренние проблемы. Попробуйте запустить команду разбиения контиуров, архикад, revit заново, если не поможет - выделите все контура снова и выберите 'Интерактивно' " },
            { MultiLangKey.Message022NoAliveNotJoinedIsolines, "RVT проект был закрыт. Вернитесь в проект и сохраните его." },
            { MultiLangKey.Message023TopographyHasNoJoinedIsoline, "RVT проект был закрыт. Вернитесь в проект и сохраните его." },
            { MultiLangKey.Message024ExceptionOnSelectionM2, "Внешняя ошибка выделения контуров. Убедитесь, что точно выделены именно черные контура. Убедитесь, что контура вокруг делящего контура (например стены) в одном слое. Если слои разные - требуется в Техлоге установить смещение по высоте 0мм (выделить только незамкнутые контура, зайти в редактирование, ввести 0, нажать 'Применить ко всем')" },
            { MultiLangKey.Message025TopographyHasNoJoinesIsoline, "RVT проект был закрыт. Вернитесь в проект и сохраните его." },
            { MultiLangKey.Message026UnionFailedM2, "Ошибка объединения. Попробуйте запустить команду 'Разбить замкнутые контура снова и убедитесь в том, что они разделились." },
            { MultiLangKey.Message027ContoursMightBeNotUnited, "Контура не объединены. Вероятно, могут быть какие-то внутренние проблемы. Попробуйте запустить команду разбиения контиуров, архикад, revit заново, если не поможет - выделите все контура снова и выберите 'Интерактивно' " },
            { MultiLangKey.Message028ContoursWasNotJoined, "Контура не объединены. Вероятно, могут быть какие-то внутренние проблемы. Попробуйте запустить команду разбиения контиуров, архикад, revit заново, если не поможет - выделите все контура снова и выберите 'Интерактивно' " },
            { MultiLangKey.Message029MeshHasLessThenZeroVertexCount, "Сбой редактора. Повторите команду заново." },
            { MultiLangKey.Message030Title, "Сбой редактора" },
            { MultiLangKey.Message031Title, "Сбой редактора" },
            { MultiLangKey.Message032SelectionWillCancelOperation, "Сбой редактора. Измененный холст (один из участков подложки) был передвинут так, что выделения мешает выполнению работы редактора. Запустите команду Технолог (этот плагин) заново. Удалить все измененные холсты, которые могли отделиться вручную не требуется. Просто запустите команду технолог снова. Холст будет найден снова автоматически." },
            { MultiLangKey.Message033SelectionWillCancelOperationTitle, "Сбой редактора" },
            { MultiLangKey.Message034SurfaceCanNotBeCleared, "Удалите пользовательские отметки на слоях." },
            { MultiLangKey.Message035MultipleSketchesDetected, "Были обнаружены необычные ошибки при проверке эскизов. Эскиза + топоподложка должны содержать по одному элементу. Отмените текущую транзакцию полностью. Запустите команду редактирования заново." },
            { MultiLangKey.Message036FailureReprocessorIsNotActiveAnymore, "Операция была прервана. Запустите команду технологов с редактором заново." },
            { MultiLangKey.Message037Title, "Внутренняя ошибка" },
            { MultiLangKey.Message038Title, "Внутренняя ошибка" },
            { MultiLangKey.Message039CeilingWithOffsetMarker, "Измененный холст должен быть помечен, как созданный автоматически, но маркер смещения не найден. Отмените текущую транзакцию. И создайте холст заново. Если все равно не работает - попробуйте запустить команду" },
            { MultiLangKey.Message040NoLevelWasFound, "Для MEP мест сопоставление с уровнями отсутствует при запуске команды 'Сопоставить элементам уровни' - сопоставьте их. Или попробуйте ссылку без этих элементов " },
            { MultiLangKey.Message041CeilingIsNoLongerHere, "Внутренние изменения модели были обнаружены в виде удаления. Изменения модели привели в негодность функции сохранения данных - действия отменены. Удалите загруженныые русунки, все измененые холсты (отметку по идентификатору, измениете высоту 0мм, метки по высоте смещения). Выделите все контура, нажмите кнопку - проверить, что все нормально и начните процесс заново " },
            { MultiLangKey.Message042CouldNotAddOffset, "При пересырке подложки на минусовое значение команда 'автоматического вычисления выемки и насыпи' выделяет все контура и холст окружает элементы начинает их пересекать. Пересчитывайте выемки и насыпи - выделяя контура подложки вручную. А холст выделяйте из последних автоматически созданных или созданных вручную после первых (допустим холст без учета насыпи). Обратите внимание, что команда видит великое множество контуров и подложек. Следите, не пересчитайте выемки те места, которые уже пересчитаны - сравнивайте картинки одну с другой до и после пересчета (Любая команда пересчета их меняет)" },
            { MultiLangKey.Message043ViewFamilyTypeIsNotFound, "При перестроении холста не найдены стили. Создайте стили, либо повторите перестроение новый раз (стили временные). Если все равно не работает - воспользуйтесь инструкцией " },
            { MultiLangKey.Message044FormMultiMaterialDoesNotContainPoints, "При построении регистрации плоток не было найдено достаточного количества контуров. Вероятнее всего - работа функции 'разбиения замкнутых контуров и объединения незамкнутых в мультиматериал' сложилась неудачно - эта функция должна была провестись верным образом, в рабочей копии архикад был выбран слой с контурами? Сначала поработайте с функцией 'Разбить все замкнутые контура' и проверьте результаты - нет ли ошибок, потом функцию 'сформировать контура'" },
            { MultiLangKey.Message045FailedToDeleteBuiltInParameter, "Скрипт OpeningToProperLevel не может переместить элемент со встроенным параметром" },
            { MultiLangKey.Message046EditMeasurementPointsOperationsWerePerformedOutsideThePlugin, "Манипуляции с точактми измерения были выполнены за пределами плагина. Пересчитывать площади недоступно." },
            { MultiLangKey.Message047CommandWasNotFinished, "Команда не была завершена. Ошибка внутреннего механизма меню. Нажмите пункт меню команды снова. Либо перезапустите Архикад. " },
            { MultiLangKey.Message048CommandWasNotFinishedCorrectly, "Команда не была завершена корректно. Вероятно, была нажата кнопка 'x' в открывшимся окне, вместо 'завершить меню' (верхняя кнопка) или нажата клавиша Esc. Запустите команду снова" },
            { MultiLangKey.Message049ToolWasNotSelected, "Инструмент не был выбран" },
            { MultiLangKey.Message050CurveWasNotSelected, "Контур(ы) не был выбран(ы)" },
            { MultiLangKey.Message051FamilySymbolWasNotSelected, "Семейство и тип семейства не выбраны." },
            { MultiLangKey.Message052FamilyWasNotSelected, "Семейство не выбрано." },
            { MultiLangKey.Message053OpeningFamilyWithHostNotFound, "Семейство, подлежащее корректировке с учетом смещения не найдено. Возможно, команда запущена до выполнения команды стыковка моделей." },
            { MultiLangKey.Message054CoulNotCreateFamilyInstanceWthHost, "Ошибка внутренних механизмов плагина - семейство не создано. Повторите команду." },
            { MultiLangKey.Message055CouldNotGetPointsHere, "Получение высотных отметок не было выполнено - множество ошибок внутри системы сканирования " },
            { MultiLangKey.Message056PointsInSelectedContoursCoincide, "Команда не может совершить операцию. Точки в выделенных контурах совпадают. Попробуйте запустить команду заново или используйте ручное заполнение текстовых полей окна." },
            { MultiLangKey.Message057SelectThreeCurvesAndOneLine, "Необходимо выделить три замкнутых или незамкнутых контура и одну прямую линию." },
            { MultiLangKey.Message058SelectFiveCurvesAndOneLine, "Необходимо выделить пять замкнутых или незамкнутых контуров и одну прямую линию." },
            { MultiLangKey.Message059AutomaticAlignmentFailed, "Автоматическое совмещение привязки к двум точкам не было выполнено." },
            { MultiLangKey.Message060FamilyMultiMaterialDoesNotContainPoints, "Семейство скорректированное под новый мультиматериал не содержит высотных отметок. Проверьте выделенные 3 замкнутых контура. Возможно промежуточный контур, который формируют для скорректированного семейства имеет проблемы. " },
            { MultiLangKey.Message061FailureReprocessorIsNotActiveAnymore, "Операция была прервана. Запустите команду технологов с редактором заново." },
            { MultiLangKey.Message062AddInIsNotActive, "Надстройка не активна." },
            { MultiLangKey.Message063CurveWasNotSelected, "Контур не был выбран." },
            { MultiLangKey.Message064SketchWasNotCreateFromCurves, "Эскиз не может быть создан из текущих контуров." },
            { MultiLangKey.Message065DataPortProblem, "Что-то не так с данными. Перезапустите Revit и попробуйте снова." },
            { MultiLangKey.Message066YesOrNo, "Перезапустить команду заново?" },
            { MultiLangKey.Message067Title, "Сбой архикада." },
            { MultiLangKey.Message068Unknown, "Неизвестная ошибка" },
            { MultiLangKey.Message069SolidSplit, "Батоп находился в режиме редактирования. РАСКЛАД. Пересчитайте защитные слои зон." },
            { MultiLangKey.Message070NoNamedViewsFound, "Не найдено ни одного плана с именем {0}" },
            { MultiLangKey.Message071Title, "Ошибка выбора позиции заливки" },
            { MultiLangKey.Message072LayerIsNotJoined, "Укажите слой объединения комнат в настройках" },
            { MultiLangKey.Message073SpaceIsNotInFilledRegion, "Помещения отсутствуют в контуре заливки. Заливка не была обновлена." },
            { MultiLangKey.Message074DataContextMissmatch, "Скрипт не может быть выполнен с текущими параметрами (не совпадает контекст данных с предыдущим запуском)" },
            { MultiLangKey.Message075CurveMissing, "Контур(ы) не обнаружены" },
            { MultiLangKey.Message076Title, "Минимум 3 точки" },
            { MultiLangKey.Message077MustCloseTheClosedCurve, "Замкнутый контур должен оставаться замкнутым." },
            { MultiLangKey.Message078OrientationIsNotProper, "Ориентация замкнутого контура не была сбережена" },
            { MultiLangKey.Message079ScriptExecutionIsFailed, "Не удалось построить элемент с правильным контуром. Выполнение скрипта остановлено." },
            { MultiLangKey.Message080ToolWasNotFound, "Инструмент не найден" },
            { MultiLangKey.Message081CantSelect3dView, "Не возможно выделить 3Д вид" },
            { MultiLangKey.Message082NoMeshDetected, "Не возможно перестроить холст. Не найден контур подложки" },
            { MultiLangKey.Message083TwoPointsWasNotSelected, "Две точки вне холста не найдены." },
            { MultiLangKey.Message084WrongWorkPlaneSelected, "Выбранная точка не найдена на рабочей плоскости текущего вида. Выполните команду снова" },
            { MultiLangKey.Message085OperationCancelled, "Операция отменена" },
            { MultiLangKey.Message086OperationCancelled, "Операция отменена" },
            { MultiLangKey.Message087ExceptionOnInitialization, "При стыковке двух контуров путем объединения произошла вспомогательная ошибка. Функция сохранения проекта сделана так, что при ошибке добавления элементов - можно запустить команду снова и по результиату объединения - удалить или остаивить добавленные элементы (объединенный контур с помощью кнопки кнопок)" },
            { MultiLangKey.Message088UnexpectedFailure, "Неожиданный сбой при выполнении команды. Результирующая же функция сработала штатно" },
            { MultiLangKey.Message089Ceiling, "Пересечение с холстом!" },
            { MultiLangKey.Message090Reference, "Пересечение с холстом!" },
            { MultiLangKey.Message091TopographyIntersectionCalculationFailed, "Сбой вычисления пересечений подложки с контуром." },
            { MultiLangKey.Message092, string.Empty },
            { MultiLangKey.Message093, string.Empty },
            { MultiLangKey.Message094, string.Empty },
            { MultiLangKey.Message095, string.Empty },
            { MultiLangKey.Message096, string.Empty },
            { MultiLangKey.Message097, string.Empty },
            { MultiLangKey.Message098, string.Empty },
            { MultiLangKey.Message099, string.Empty },
            { MultiLangKey.Message100, string.Empty },
            { MultiLangKey.Message101, string.Empty },
            { MultiLangKey.Message102, string.Empty },
            { MultiLangKey.Message103, string.Empty },
            { MultiLangKey.Message104, string.Empty },
            { MultiLangKey.Message105, string.Empty },
            { MultiLangKey.Message106, string.Empty },
            { MultiLangKey.Message107, string.Empty },
            { MultiLangKey.Message108, string.Empty },
            { MultiLangKey.Message109, string.Empty },
            { MultiLangKey.Message110, string.Empty },
            { MultiLangKey.Message111, string.Empty },
            { MultiLangKey.Message112, string.Empty },
            { MultiLangKey.Message113, string.Empty },
            { MultiLangKey.Message114, string.Empty },
            { MultiLangKey.Message115, string.Empty },
            { MultiLangKey.Message116, string.Empty },
            { MultiLangKey.Message117, string.Empty },
            { MultiLangKey.Message118, string.Empty },
            { MultiLangKey.Message119, string.Empty },
            { MultiLangKey.Message120, string.Empty },
            { MultiLangKey.Message121, string.Empty },
            { MultiLangKey.Message122, string.Empty },
            { MultiLangKey.Message123, string.Empty },
            { MultiLangKey.Message124, string.Empty },
            { MultiLangKey.Message125, string.Empty },
            { MultiLangKey.Message126, string.Empty },
            { MultiLangKey.Message127, string.Empty },
            { MultiLangKey.Message128, string.Empty },
            { MultiLangKey.Message129, string.Empty },
            { MultiLangKey.Message130, string.Empty },
            { MultiLangKey.Message131, string.Empty },
            { MultiLangKey.Message132, string.Empty },
            { MultiLangKey.Message133, string.Empty },
            { MultiLangKey.Message134, string.Empty },
            { MultiLangKey.Message135, string.Empty },
            { MultiLangKey.Message136, string.Empty },
            { MultiLangKey.Message137, string.Empty },
            { MultiLangKey.Message138, string.Empty },
            { MultiLangKey.Message139, string.Empty },
            { MultiLangKey.Message140, string.Empty },
            { MultiLangKey.Message141, string.Empty },
            { MultiLangKey.Message142, string.Empty },
            { MultiLangKey.Message214NewIsolineSketchIsNotValid, string.Empty },
            { MultiLangKey.Message215WithoutTemplate, string.Empty },
            { MultiLangKey.Message216NoButtonText, string.Empty },
            { MultiLangKey.Message217YesButtonText, string.Empty },
            { MultiLangKey.Message218SlabShapeEditorFailed, string.Empty },
            { MultiLangKey.Message219NewIsolineSketchIsNotValid, string.Empty },
            { MultiLangKey.Message220SplitIntersectedSplitLinesBeforeProceeding, string.Empty },
            { MultiLangKey.Message221NewPointsInTopoSolidWillBeAddedFirst, string.Empty },
            { MultiLangKey.Message222, string.Empty },
            { MultiLangKey.Message223, string.Empty },
            { MultiLangKey.Message224, string.Empty },
            { MultiLangKey.Message225, string.Empty },
            { MultiLangKey.Message226, string.Empty },
            { MultiLangKey.Message227, string.Empty },
            { MultiLangKey.Message228, string.Empty },
            { MultiLangKey.Message229, string.Empty },
            { MultiLangKey.Message230, string.Empty },
            { MultiLangKey.Message231, string.Empty },
            { MultiLangKey.Message232, string.Empty },
            { MultiLangKey.Message233, string.Empty },
            { MultiLangKey.Message234, string.Empty }
        };
    }
}
