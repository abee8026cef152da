using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using AssemblyContentParameterSettings.AssemblyContentParameterWPF;

namespace AssemblyContentParameterSettings.MainBL
{
    /// <summary>
    /// Класс, представляющий собой выбор, который производит пользователь, чтобы запустить один из режимов работы настроек
    /// </summary>
    public static class Modes
    {
        /// <summary>Старт работы основного окна для назначения параметров текстовым маркам</summary>
        /// <param name="uiapp">Объект верхнего уровня для взаимодействия с пользовательским интерфейсом Revit</param>
        /// <param name="isСontinuation">Признак, был ли запущен главный режим после использования режима настройки семейства с элементами аннотации</param>
        public static void MainFormMode(UIApplication uiapp, bool isСontinuation)
        {
            UIDocument activeUiDoc = uiapp.ActiveUIDocument;
            Document activeDoc = activeUiDoc.Document;
            // The window gets the UI document and the document separately; isСontinuation tells it
            // the run follows a family loaded back from the annotation family mode.
            AssemblyContentWindow window = new AssemblyContentWindow(activeUiDoc, activeDoc, isСontinuation);
            // Modal: this call returns only after the user closes the settings window.
            window.ShowDialog();
        }

        /// <summary>Старт работы режима настроек семейства с элементами аннотации</summary>
        /// <param name="uiapp">Объект верхнего уровня для взаимодействия с пользовательским интерфейсом Revit</param>
        public static void CreateAndEditFamily(UIApplication uiapp)
        {
            Document doc = uiapp.ActiveUIDocument.Document;

            // The family file path comes from the shared application settings, so it must be set
            // before this mode is started.
            TagEditorBL.EditFamilyMode(doc, Handlers.ApplicationSettings.PathForFamily);
        }
    }
}
