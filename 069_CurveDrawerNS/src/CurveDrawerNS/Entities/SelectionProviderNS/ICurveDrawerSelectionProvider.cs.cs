using System;
using System.Collections.Generic;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

using CurveDrawerNS.Entities.CurveElementManagerNS;
using CurveDrawerNS.Entities.PreviewNS.SequencesManagerNS.Entities.Data;
using CurveDrawerNS.PublicClassesNS;

namespace CurveDrawerNS.Entities.SelectionProviderNS
{
    /// <summary>
    /// Contract for letting the user draw and edit curves on a plane, with undo/redo, alignment
    /// data, and events for preview, add, remove, change and selection.
    /// </summary>
    public interface ICurveDrawerSelectionProvider
    {
        /// <summary>
        /// Запускает процесс рисования пользователем кривых линий.
        /// </summary>
        /// <param name="uiApp">Текущий экземпляр Revit UIApplication.</param>
        /// <param name="initialCurves">Начальные кривые для отрисовки.</param>
        /// <param name="plane">Плоскость, в которой будет производиться рисование.</param>
        /// <returns>Результат отрисовку линии пользователем.</returns>
        CurveDrawingResult Start(UIApplication uiApp, IList<Curve> initialCurves, global::Autodesk.Revit.DB.Plane plane);

        /// <summary>
        /// Завершает процесс рисования пользователем.
        /// </summary>
        void StopDrawing();

        /// <summary>
        /// Последнее действие отменяется.
        /// </summary>
        void UndoLast();

        /// <summary>
        /// Возврат последнего отменённого действия.
        /// </summary>
        void RedoLast();

        /// <summary>
        /// Инициализация рисовщика.
        /// </summary>
        /// <param name="uiApp">Для доступа к данным документа.</param>
        /// <param name="options">Настройки рисовщика.</param>
        void InitDrawer(UIApplication uiApp, CurveDrawerManagerOptions options = null);

        /// <summary>
        /// Добавляет свои методы для стека отмены и возврата для дополнительной обработки.
        /// </summary>
        /// <param name="addToUndoMethod">Добавление текущей позиции (точки).</param>
        /// <param name="undo">Отмена последней операции.</param>
        /// <param name="redo">Возврат последней операции.</param>
        /// <param name="getCurrentPositionFunc">Получить текущую позицию</param>
        /// <param name="returnToPositionAction">Вернуться на заданную позицию</param>
        /// <param name="getPossibleUndoCount">Узнать число шагов, доступных для отмены</param>
        /// <param name="getPossibleRedoCount">Узнать число шагов, доступных для возврата</param>
        void SetUndoRedoActions(Action addToUndoMethod, Action undo, Action redo, Func<int> getCurrentPositionFunc, Action<int> returnToPositionAction, Func<int> getPossibleUndoCount, Func<int> getPossibleRedoCount);

        /// <summary>
        /// Возвращает, находится ли рисовщик в режиме редактирования эскиза.
        /// </summary>
        /// <returns>Находится ли рисовщик в режиме редактирования эскиза.</returns>
        bool IsInEditSketchMode();

        /// <summary>
        /// Событие возникает, когда транзакция подтверждается или возвращается.
        /// </summary>
        event Action TransactionCommittedRollbacked;

        /// <summary>
        /// Остановить рисовщик после завершения.
        /// </summary>
        void StopAfterFinish();

        /// <summary>
        /// Событие вызывается при изменении предварительных линий.
        /// </summary>
        event Action<IList<Curve>> PreviewCurveChanged;

        /// <summary>
        /// Событие вызывается при добавлении одной или нескольких линий.
        /// </summary>
        event Action<IList<EnvCurveElement>> CurveAdded;

        /// <summary>
        /// Событие вызывается при удалении одной или нескольких линий.
        /// </summary>
        event Action<IList<EnvCurveElement>> CurveRemoving;

        /// <summary>
        /// Событие вызывается при изменении одной или нескольких линий.
        /// </summary>
        event Action<IList<CurvesChangedArgs>> CurvesChanged;

        /// <summary>
        /// Событие вызывается при изменении выделенных пользователем линий.
        /// </summary>
        event Action<IList<EnvCurveElement>> SelectionChanged;

        /// <summary>
        /// Получить данные для выравнивания объектов
        /// </summary>
        /// <returns>Данные для выравнивания объектов</returns>
        List<ControlPointData> GetAlignmentToolsResult( );
    
        /// <summary>
        /// Установить данные для выравнивания объектов
        /// </summary>
        /// <param name="controlPointsData">Данные для выравнивания</param>
        void SetAlignmentToolsData( List<ControlPointData> controlPointsData );
    
        /// <summary>
        /// Отменить последнее действие выравнивания
        /// </summary>
        void AlignmentToolsUndo( );
    
        /// <summary>
        /// Вернуть последнее отменённое действие выравнивания
        /// </summary>
        void AlignmentToolsRedo( );
    }
}
