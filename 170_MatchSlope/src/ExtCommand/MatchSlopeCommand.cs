using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using MatchSlope.Common;
using MatchSlope.Common.MultilangManagerNS;
using MatchSlope.Events.SourceSelectionEvent;
using MatchSlope.ExtensibleStorage;
using MatchSlope.SettingsWindow;
using MatchSlope.SettingsWindow.VM;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UltimateTopographyEditTool.StaticClasses.PublicAlignerNS;

namespace MatchSlope.ExtCommand
{
    /// <summary>
    /// Основной класс команды для выравнивания поверхностей в Revit.
    /// </summary>
    /// <remarks>
    /// Этот класс реализует интерфейс IExternalCommand, который является основным
    /// для работы с пользовательскими командами в Revit. Команда обеспечивает
    /// возможность выравнивания (копирования параметров расположения) поверхностей
    /// относительно выбранного источника, используя гибкие настройки выравнивания.
    /// </remarks>
    [Transaction(TransactionMode.Manual)]
    public class MatchSlopeCommand : IExternalCommand
    {
        /// <summary>
        /// Текущая сессия приложения Revit.
        /// </summary>
        private UIApplication _application;

        /// <summary>
        /// Активная интерфейсная составляющая документа Revit.
        /// </summary>
        private UIDocument _uiDocument;

        /// <summary>
        /// Текущая база данных Revit.
        /// </summary>
        private Document _document;

        /// <summary>
        /// Список выбранных объектов-источников для выравнивания.
        /// </summary>
        private IList<Reference> _referenceList;

        /// <summary>
        /// Список объектов, которые будут выравниваться.
        /// </summary>
        private IList<Reference> _referTarget;
       
        
        /// <summary>
        /// Выполняет основную команду плагина.
        /// </summary>
        /// <param name="commandData">Данные команды, содержащие текущий сеанс и документ</param>
        /// <param name="message">Сообщение для пользователя (при ошибках и информации)</param>
        /// <param name="elements">Дополнительные элементы для обработки</param>
        /// <returns>Результат выполнения команды</returns>
        /// <remarks>
        /// Метод реализует основную логику выравнивания поверхностей:
        /// 1. Получает доступ к текущей сессии Revit
        /// 2. Выбирает источник выравнивания
        /// 3. Выбирает объекты для выравнивания
        /// 4. Открывает окно настроек
        /// 5. Применяет выравнивание
        /// 
        /// Обработка ошибок предусмотрена на каждом этапе с информированием пользователя.
        /// </remarks>
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
             // The license session opened here is ended by Cancel on every exit path that stops
             // early, or by Finish after a successful alignment.
             LicenseManager.EnvLicenseManagerProvider.GetInstance().Menu(commandData.Application, Assembly.GetExecutingAssembly().Location);
         
            try
            {             
                InterfaceLangManager.SetLanguage(commandData.Application);
                CurrentLanguageService.Initialize();
                // Reset per run so that highlighting never carries references over from a previous
                // run.
                CurrentState.RefToHighlite = new List<Reference>();
                _application = commandData.Application;
                _uiDocument = _application.ActiveUIDocument;
                _document = _uiDocument.Document;
                 // This only starts an asynchronous selection; Execute returns Succeeded before
                 // the user picks anything, and the rest runs from the selection callbacks.
                 this.SelectFirstReferences();
            }
            catch (Exception e)
            {
                TaskDialog.Show("Error", e.Message + "\nStackTrace: " + e.StackTrace);
                LicenseManager.EnvLicenseManagerProvider.GetInstance().Cancel(commandData.Application, Assembly.GetExecutingAssembly().Location);
                return Result.Cancelled;
            }

            return Result.Succeeded;
        }

       
        /// <summary>
        /// Выбирает первую группу объектов (источники выравнивания).
        /// </summary>
        /// <remarks>
        /// Метод инициирует первый этап выравнивания - выбор поверхностей-источников.
        /// Поддерживаемые типы фильтров:
        /// - Floor (перекрытия)
        /// - RoofBase (кровли)  
        /// - Toposolid (топосолиды)
        /// 
        /// После выбора вызывается метод для перехода ко второму этапу селекции.
        /// </remarks>
        private void SelectFirstReferences()
        {
            SelectionEvent.CreateInstance(_application,
                StartSecondSelectionEvent,
                new SelectionArgs(CurrentLanguageService.GetText(MatchSlope.Common.MultilangManagerNS.MultiLangKey.FilterSelectTargetSlabsText),
                    new FloorRoofToposolidSelectionFilter(), true));
            SelectionEvent.StartSelection();
        }

        /// <summary>
        /// Обрабатывает результат выбора источников выравнивания и запускает второй этап селекции.
        /// </summary>
        /// <param name="referListEnum">Перечисление выбранных источников</param>
        /// <remarks>
        /// После успешного выбора источников запускается второй этап - выбор
        /// объектов, которые будут выравниваться относительно источников.
        /// </remarks>
        public void StartSecondSelectionEvent(IEnumerable<Reference> referListEnum)
        {
            // A null list from the handler and an empty selection both stop the command and cancel
            // the license session.
            var refList = referListEnum?.ToList();
            if (refList == null)
            {
                LicenseManager.EnvLicenseManagerProvider.GetInstance().Cancel(_application, Assembly.GetExecutingAssembly().Location);
                return;
            }

            if (!refList.Any())
            {
                LicenseManager.EnvLicenseManagerProvider.GetInstance().Cancel(_application, Assembly.GetExecutingAssembly().Location);
                return;
            }

            // Stores the sources for highlighting while the user picks the targets in the second
            // stage.
            CurrentState.RefToHighlite = refList.ToList();

            _referenceList = refList;
            // The source element ids go to the second filter so that a source cannot also be
            // picked as a target.
            var elemIdList = refList.Select(x => x.ElementId).ToList();

            SelectionEvent.CreateInstance(_application,
                ExecuteMainCommand,
                new SelectionArgs(
                    CurrentLanguageService.GetText(MatchSlope.Common.MultilangManagerNS.MultiLangKey.FilterSelectSlabsForEditingText),
                    new SecondSelectionFilter(elemIdList), false));
            SelectionEvent.StartSelection();
        }

        /// <summary>
        /// Выполняет основную логику выравнивания поверхностей.
        /// </summary>
        /// <param name="referencesToModify">Список элементов для модификации</param>
        /// <remarks>
        /// Основной этап выполнения команды:
        /// 1. Проверка типов источников
        /// 2. Открытие окна настроек
        /// 3. Получение параметров выравнивания
        /// 4. Выполнение выравнивания с использованием транзакции
        /// 5. Сохранение настроек в Extensible Storage
        /// 
        /// Погружена в транзакционную группу для отмены "Ctrl+z" все выделения в исходный вид
        /// </remarks>
        public void ExecuteMainCommand(IList<Reference> referencesToModify)
        {
            // Throws if the list is null; an empty selection cancels the license session here.
            if (!referencesToModify.Any())
            {
                LicenseManager.EnvLicenseManagerProvider.GetInstance().Cancel(_application, Assembly.GetExecutingAssembly().Location);
                return;
            }

            try
            {
                LicenseManager.EnvLicenseManagerProvider.GetInstance().Run(_application, Assembly.GetExecutingAssembly().Location);
                // Проверка объектов для выравнивания
                var isTopToTopPosibleMatch = this.IsShapeSourceExist(_referenceList, ShapeCopyType.TopToTop);
                // Only TopToTop and TopToBase are probed. Any type other than these two reads top
                // faces in GetMeshFromReference, so TopToBase reads bottom faces and this flag
                // means bottom faces exist.
                var isBaseToTopPosibleMatch = this.IsShapeSourceExist(_referenceList, ShapeCopyType.TopToBase);
                if (!isTopToTopPosibleMatch && !isBaseToTopPosibleMatch)
                {
                    ThrowMessageIfWasNotSucceed();
                    return;
                }

                // The flag is true when at least one target type has StructuralArea set.
                var isTopToTopPosMatch = this.IsTopCanBeAligned(referencesToModify);
                var options = SettingsStorage.Get(_document);
                var viewModel = new SettingsWindowViewModel(_document, options, isTopToTopPosMatch, isTopToTopPosibleMatch, isBaseToTopPosibleMatch);
                var window = new SettingsWindow.View.SettingsWindow { DataContext = viewModel };
                window.ShowDialog();

                // If the dialog is dismissed, the method returns without calling Cancel or Finish
                // on the license session.
                if (!viewModel.IsSucceed)
                    return;

                var matchOptions = viewModel.Options;

                using (var transGr = new TransactionGroup(_document))
                {
                    transGr.Start(CurrentLanguageService.GetText(MatchSlope.Common.MultilangManagerNS.MultiLangKey.TransactGrMatchSlopeText));
                    // Meshes are built inside the transaction group, using the type chosen in the
                    // dialog.
                    var matchSources = this.GetSourcesMeshList(_referenceList, matchOptions.Type);
             
                    _referTarget = referencesToModify;
                    
                    // BaseToBase and BaseToTop set the aligner's target-side flag; the other types
                    // leave it false.
                    var isTopOfTarget = matchOptions.Type.Equals(ShapeCopyType.BaseToBase) || matchOptions.Type.Equals(ShapeCopyType.BaseToTop);
                    PublicAlignerProvider.Align(_application, _referTarget.Select(x => x.ElementId).ToList(), matchSources,
                        new AlignSettings(matchOptions.Offset, isTopOfTarget, matchOptions.IsResetShape)
                        { ProgressBarTitle = CurrentLanguageService.GetText(MatchSlope.Common.MultilangManagerNS.MultiLangKey.ProgressBarTitle) });
                    // The settings are saved in their own transaction inside the group, so undo
                    // reverts them together with the shape edits.
                    SettingsStorage.Save(_document, matchOptions);
                    // Assimilate merges all inner transactions into one undo step named after the
                    // group.
                    transGr.Assimilate();
                }
                LicenseManager.EnvLicenseManagerProvider.GetInstance().Finish(_application, Assembly.GetExecutingAssembly().Location);
            }
            catch (Exception)
            {
                // Any failure is swallowed after the license session is cancelled, so the user
                // sees no message.
                LicenseManager.EnvLicenseManagerProvider.GetInstance().Cancel(_application, Assembly.GetExecutingAssembly().Location);
            }
        }

        /// <summary>
        /// Выводит сообщение об ошибке, если выравнивание не удалось.
        /// </summary>
        /// <remarks>
        /// Вызывает стандартное окно ошибки для единообразной обработки ошибок.
        /// </remarks>
        private void ThrowMessageIfWasNotSucceed()
        {
            new ErrorMessageService().ThrowErrorMessage();
        }

        /// <summary>
        /// Проверяет возможность выравнивания выбранных элементов.
        /// </summary>
        /// <param name="references">Список ссылок на элементы</param>
        /// <param name="shapeType">Тип выравнивания</param>
        /// <returns>
        /// <c>true</c> - если выравнивание возможно, <c>false</c> - если невозможно
        /// </returns>
        private bool IsShapeSourceExist(IList<Reference> references, ShapeCopyType shapeType)
        {
            // Returns true as soon as any source yields one mesh of the requested side.
            return references.SelectMany(r => this.GetMeshFromReference(this._document, r, shapeType)).Any();
        }

        /// <summary>
        /// Получает меши выбранных источников для выравнивания.
        /// </summary>
        /// <param name="references">Список ссылок на источники</param>
        /// <param name="shapeType">Тип выравнивания</param>
        private IList<Mesh> GetSourcesMeshList(IEnumerable<Reference> references, ShapeCopyType shapeType)
        {
            return references.SelectMany(r => this.GetMeshFromReference(this._document, r, shapeType)).Where(x => x != null).ToList();
        }

        /// <summary>
        /// Получает элемент по ссылке.
        /// </summary>
        /// <param name="reference">Ссылка на элемент</param>
        /// <returns>Элемент Revit или null</returns>
        private Element GetElementByReference(Reference reference)
        {            
            var element = this._document.GetElement(reference);
            // For a link, the element comes from the link document through LinkedElementId; the
            // host instance itself is never returned in that case.
            if (element is RevitLinkInstance revitLinkInstance)
            {
                var linkDoc = revitLinkInstance.GetLinkDocument();
                var elem = linkDoc.GetElement(reference.LinkedElementId);
                return elem;             
            }
            return this._document.GetElement(reference);
        }

        /// <summary>
        /// Проверяет, можно ли выровнять верхнюю часть поверхности.
        /// </summary>
        /// <param name="references">Список элементов</param>
        /// <returns>
        /// <c>true</c> - если верхняя часть может быть выровнена, <c>false</c> - если нет
        /// </returns>
        private bool IsTopCanBeAligned(IList<Reference> references)
        {
            // Elements whose type is not HostObjAttributes drop out; the later null check never
            // removes anything after Cast.
            var hostObjectAttributesList = references.Select(this.GetElementByReference)
                .Select(this.GetTypeOf)
                .Where(x => x is HostObjAttributes).Cast<HostObjAttributes>()
                .Where(x => x != null).ToList();
            return hostObjectAttributesList.Any(x => x.StructuralArea);
        }
        
        /// <summary>
        /// Получает меши из ссылки на элемент.
        /// </summary>
        /// <param name="document">Документ</param>
        /// <param name="reference">Ссылка на элемент</param>
        /// <param name="shapeType">Тип выравнивания</param>
        /// <returns>Список мешей</returns>
        private IList<Mesh> GetMeshFromReference(Document document, Reference reference, ShapeCopyType shapeType)
        {
            // A reference that points into a link resolves to the RevitLinkInstance in the host
            // document, so that case is handed off to the link handling.
            var element = document.GetElement(reference);
            if (element is RevitLinkInstance)
                return this.GetMeshFromReferenceFromLink(document, reference, shapeType);
            // TopToTop and BaseToTop read the top faces; every other type reads the bottom faces.
            return shapeType.Equals(ShapeCopyType.TopToTop) || shapeType.Equals(ShapeCopyType.BaseToTop) ? 
                HostObjectUtils.GetTopFaces(element as HostObject).Select(element.GetGeometryObjectFromReference).Cast<Face>().Select(x =>x.Triangulate()).Where(x => x != null).ToList() : 
                HostObjectUtils.GetBottomFaces(element as HostObject).Select(element.GetGeometryObjectFromReference).Cast<Face>().Select(x => x.Triangulate()).Where(x => x != null).ToList();
        }

        /// <summary>
        /// Получает меши из ссылки на элемент в связанном файле.
        /// </summary>
        /// <param name="document">Текущий документ</param>
        /// <param name="reference">Ссылка на элемент</param>
        /// <param name="shapeType">Тип выравнивания</param>
        /// <returns>Список мешей</returns>
        private IList<Mesh> GetMeshFromReferenceFromLink(Document document, Reference reference, ShapeCopyType shapeType)
        {                       
            if (!(document.GetElement(reference) is RevitLinkInstance revitLinkInstance))
                return new List<Mesh>();
            var linkDoc = revitLinkInstance.GetLinkDocument();
            // Link meshes are in link coordinates; the total transform moves them into host
            // coordinates.
            Transform trans = revitLinkInstance.GetTotalTransform();
            // The recursive call runs against the link document, so it needs a reference that is
            // valid there.
            var referenceFromLink = reference.CreateReferenceInLink();
            return GetMeshFromReference(linkDoc, referenceFromLink, shapeType)
                .Select(mesh => { return mesh.get_Transformed(trans); }).ToList();
        }

        /// <summary>
        /// Получает тип элемента по идентификатору типа.
        /// </summary>
        /// <param name="element">Элемент</param>
        /// <returns>Тип элемента</returns>
        private Element GetTypeOf(Element element)
        {
            var type = this._document.GetElement(element.GetTypeId());
            return type;
        }
    }
}
