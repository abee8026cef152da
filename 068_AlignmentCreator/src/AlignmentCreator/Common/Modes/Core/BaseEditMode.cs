using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using AlignmentCreator.Common.Data.Enums;
using AlignmentCreator.Common.Modes;
using AlignmentCreator.Common.UIController;
using AlignmentCreator.Common.Modes.Core.Handles;
using AlignmentCreator.Common;
using AlignmentCreator.Common.Data.Entities.AlignmentData;
using System.Windows.Controls;

namespace AlignmentCreator.Common.Modes.Core
{
    /// <summary>
    /// Базовый класс для режимов: EditMode, ModificationMode, ReconstructionMode
    /// </summary>
    public class BaseEditMode : IAlignmentMode
    {
        /// <summary>
        /// Документ <see cref="Document"/>.
        /// </summary>
        internal Document ModeDocument;
        /// <summary>
        /// UI документ <see cref="UIDocument"/>.
        /// </summary>
        internal UIDocument ModeUiDocument;
        /// <summary>
        /// НК <see cref="EnvAlignment"/>.
        /// </summary>
        internal EnvAlignment Alignment;
        /// <summary>
        /// Управляющие ручки (гизмо стрелочки) <see cref="GizmoArrows"/>.
        /// </summary>
        internal GizmoArrows Arrows;
        /// <summary>
        /// Вершины <see cref="VertexHandles"/>.
        /// </summary>
        internal VertexHandles Vertices;

        /// <summary>
        /// Режим UI <see cref="UIAlignmentModes"/>.
        /// </summary>
        private UIAlignmentModes _uiAlignmentMode = UIAlignmentModes.EditMode;

        /// <summary>
        /// Базовый конструктор класса.
        /// </summary>
        /// <param name="doc">Документ.</param>
        /// <param name="uiAlignmentMode">Режим UI <see cref="UIAlignmentModes"/>.</param>
        public BaseEditMode(Document doc, UIAlignmentModes uiAlignmentMode)
        {
            // The UI document, alignment, arrows and vertices are not set here. They stay null
            // until a derived mode assigns them, so the getters may return null.
            ModeDocument = doc;
            _uiAlignmentMode = uiAlignmentMode;
        }

        /// <summary>
        /// Возвращает режим UI <see cref="UIAlignmentModes"/>.
        /// </summary>
        /// <returns></returns>
        public UIAlignmentModes GetUIModeDefinition()
        {
            // The value is fixed at construction, and the field initializer is always overwritten
            // by the constructor.
            return _uiAlignmentMode;
        }

        /// <summary>
        /// Возвращает управляющие ручки (гизмо стрелочки) <see cref="GizmoArrows"/>.
        /// </summary>
        /// <returns>Управляющие ручки (гизмо стрелочки).</returns>
        public GizmoArrows GetGizmoArrows()
        {
            return Arrows;
        }

        /// <summary>
        /// Возвращает вершины <see cref="VertexHandles"/>.
        /// </summary>
        /// <returns>Вершины.</returns>
        public VertexHandles GetVertexHandles()
        {
            return Vertices;
        }

        /// <summary>
        /// Возвращает НК <see cref="EnvAlignment"/>.
        /// </summary>
        /// <returns>НК.</returns>
        public EnvAlignment GetEnvAlignment()
        {
            return Alignment;
        }

        /// <summary>
        /// Устанавливает UserControl панель.
        /// </summary>
        /// <param name="panel">UserControl панель. Также есть возможность выбора пустой UserControl панели</param>
        public void SetUIPanel(UserControl panel)
        {
            // If the ViewModel is null, the call is skipped silently and the panel is not shown.
            // The false argument is passed through unchanged.
            UIControlHandler.ViewModel?.SetModePanel(panel, false);
        }

        /// <summary>
        /// Старт работы данного режима.
        /// </summary>
        public virtual void Start()
        {
        }

        /// <summary>
        /// Останов работы данного режима.
        /// </summary>
        public virtual void Stop()
        {
            // Do nothing by default
        }
    }
}
