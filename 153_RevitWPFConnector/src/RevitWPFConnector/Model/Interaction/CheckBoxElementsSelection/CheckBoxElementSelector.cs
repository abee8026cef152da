using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Autodesk.Windows;
using RevitWPFConnector.IntermediateModel.UI.Windows;
using RevitWPFConnector.Common;
using RevitWPFConnector.Common.Extensions;
using RevitWPFConnector.Common.Hooks;

namespace RevitWPFConnector.Model.Interaction.CheckBoxElementsSelection
{
    /// <summary>
    /// Класс, содержащий функциональность и методы для расстановки чекбоксов выбора элементов
    /// </summary>
    public class CheckBoxElementSelector
    {
        private Document _doc;
        private UIDocument _uiDoc;
        private List<Element> _sourceElements = new List<Element>();
        private CheckBoxElementSelectorOptions _options;
        private IntermediateWindowViewport3DX _intermediateWindow;

        private CheckBoxPanelManager _logic;
        private KeyboardHookManager _hook;

        /// <summary>
        /// ctor
        /// </summary>
        /// <param name="intermediateWindow"></param>
        /// <param name="sourceElements"></param>
        /// <param name="options"></param>
        public CheckBoxElementSelector(
            IntermediateWindowViewport3DX intermediateWindow,
            IEnumerable<Element> sourceElements,
            CheckBoxElementSelectorOptions options = null
            )
        {
            // Needs at least one element: First() throws on an empty sequence and the document is
            // taken from it, before the null check on the next lines.
            _doc = sourceElements.First().Document;
            _uiDoc = new UIDocument(_doc);
            _intermediateWindow = intermediateWindow;
            _sourceElements = sourceElements?.ToList();
            _options = options == null ? new CheckBoxElementSelectorOptions() : options;
            _logic = new CheckBoxPanelManager(intermediateWindow, _sourceElements, _options);
            _hook = new KeyboardHookManager();
            _hook.SetTabAction(_logic.HandleTab);
        }

        /// <summary>
        /// Регистрация клавиши TAB
        /// </summary>
        public void RegisterTab()
        {
            // Hooks TAB both in the Revit main window and in the intermediate window, so either
            // one in focus sends TAB to the panel logic.
            _hook?.Register(new List<IntPtr> { ComponentManager.ApplicationWindow, new System.Windows.Interop.WindowInteropHelper(_intermediateWindow).Handle });
        }

        /// <summary>
        /// Отмена регистрации клавиши TAB
        /// </summary>
        public void UnregisterTab()
        {
            _hook?.Unregister();
        }

        /// <summary>
        /// Метод запуска выбора
        /// </summary>
        public void Start()
        {
            // Сначала регистрируем клавиатуру
            RegisterTab();
            try
            {
                // Blocks in a pick that accepts no object, keeping the check boxes up until the
                // user cancels; the cancel exception is swallowed and selection ends.
                var pickElement = _uiDoc.Selection.PickObject(ObjectType.Nothing);
            }
            catch (Exception) { }
            // Always runs after the pick returns or throws, so the hook is removed and the check
            // boxes are cleared.
            Stop();
        }

        /// <summary>
        /// GetCheckBoxes
        /// </summary>
        /// <returns></returns>
        public Dictionary<CheckBox, Element> GetCheckBoxes()
        {
            return _logic?.GetElementsByCheckBox();
        }

        /// <summary>
        /// Метод завершения выбора
        /// </summary>
        public void Stop()
        {
            // отменить регистрацию
            UnregisterTab();
            try
            {
                _logic?.ClearCheckBoxes();
            }
            catch { }
        }

        /// <summary>
        /// GetSelectedElements
        /// </summary>
        /// <returns></returns>
        public List<Element> GetSelectedElements()
        {
            try
            {
                // Any failure reading the check boxes gives an empty list, never an exception; a
                // null list comes back only when there is no panel logic.
                return _logic?.GetSelectedElements();
            }
            catch
            {
                return new List<Element>();
            }
        }

        /// <summary>
        /// SelectAll
        /// </summary>
        public void SelectAll()
        {
            _logic?.ArrangeZOrder();
        }

        /// <summary>
        /// UpdateCheckBoxPositions
        /// </summary>
        public void UpdateCheckBoxPositions()
        {
            // Если нету активного вида, то смысл дальше что-либо делать - отсутствует
            if (_uiDoc?.ActiveGraphicalView?.IsValidObject != true) { HideCheckBox(); return; }

            // Если вид является видом электронной таблицы, либо 3D видом - скрываем чекбоксы
            if (_uiDoc.ActiveGraphicalView is ViewSheet || _uiDoc.ActiveGraphicalView is ViewSchedule || _uiDoc.ActiveGraphicalView is TableView ||
                _uiDoc.ActiveGraphicalView is View3D && ((View3D)_uiDoc.ActiveGraphicalView).IsPerspective) { HideCheckBox(); return; }

            // Получаем UIView активного вида
            var view = _uiDoc.GetOpenUIViews().FirstOrDefault(IsActiveView);
            if (view?.IsValidObject != true) { HideCheckBox(); return; }

            // view границы
            var windowRect = view.GetWindowRectangle().ToRect(true);

            // Углы окна для корректировки координат
            IList<XYZ> viewCorners = new List<XYZ>();
            try
            {
                viewCorners = view.GetZoomCorners();
            }
            catch { }

            // Если углы не получены - то вряд ли будет возможным определить 
            if (!viewCorners.Any()) { return; }

            // для сдвига чекбоксов
            int offset = 0;

            for (int i = 0; i < _sourceElements.Count; i++)
            {
                if (_sourceElements[i]?.IsValidObject != true) { continue; }

                BoundingBoxXYZ bbox = _sourceElements[i].get_BoundingBox(_uiDoc.ActiveGraphicalView);

                // если ничего не получилось - пробуем получить без указания вида
                if (bbox == null) { bbox = _sourceElements[i].get_BoundingBox(null); }

                // Если результат по прежнему не получен, прячем чекбокс
                if (bbox == null)
                {
                    _logic?.SetCheckBoxVisibility(_sourceElements[i].Id, false);
                    continue;
                }
                // координаты в пространстве модели Revit
                var revitPoint = bbox.Min.Add(bbox.Max).Multiply(0.5);
                // координаты пребывания в окне
                var windowPoint = CoordinationUtils.TransformToScreenPoint(viewCorners, windowRect, _uiDoc.ActiveGraphicalView, revitPoint);
                // если точка за окном - то прячем элемент
                if (!windowRect.SetOffsetInside(_logic.GetCheckBoxWidth(_sourceElements[i].Id), _logic.GetCheckBoxHeight(_sourceElements[i].Id)).IsInsideRectangle(windowPoint))
                {
                    _logic?.SetCheckBoxVisibility(_sourceElements[i].Id, false);
                    continue;
                }
                // Every element after the first is shifted by one pixel in X and Y, so boxes of
                // elements with the same centre do not sit exactly on top of each other.
                if (i >= 1) { offset = 1; windowPoint = new System.Windows.Point(windowPoint.X + offset, windowPoint.Y + offset); }
                _logic?.MoveCheckBox(_sourceElements[i].Id, windowPoint);
                _logic?.SetCheckBoxVisibility(_sourceElements[i].Id, true);
            }
            // Runs once after all boxes are placed and their visibility is set.
            _logic?.RegroupCheckBoxes();
        }

        private void HideCheckBox()
        {
            for (int i = 0; i < _sourceElements.Count; i++)
            {
                if (_sourceElements[i]?.IsValidObject != true) { continue; }

                _logic?.SetCheckBoxVisibility(_sourceElements[i].Id, false);
            }
        }

        // проверяет активный ли вид в окне
        private bool IsActiveView(UIView view) => view.ViewId.Equals(_uiDoc.ActiveGraphicalView.Id);
    }
}
