using Autodesk.Revit.DB;

namespace CurveDrawerNS.Entities.Storages.InSketchModeMarkStorageNS
{
    /// <summary>
    /// Keeps a per-element mark that an element is being edited in sketch mode; IsMarked answers
    /// only for elements passed to Mark.
    /// </summary>
    public interface IInSketchModeMarkStorage
    {
        /// <summary>
        /// Пометить элемент как находящийся в режиме редактирования эскиза.
        /// </summary>
        /// <param name="element">Элемент для пометки.</param>
        void Mark(Element element);

        /// <summary>
        /// Проверить, помечен ли элемент как находящийся в режиме редактирования эскиза.
        /// </summary>
        /// <param name="element">Элемент для проверки.</param>
        bool IsMarked(Element element);
    }
}
