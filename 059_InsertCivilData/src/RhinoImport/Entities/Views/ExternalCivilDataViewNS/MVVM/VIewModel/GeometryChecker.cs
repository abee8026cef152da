/*
 * Rejects a Revit element whose geometry contains a mesh with more triangles than a shared limit,
 * and can tell the user through a Revit task dialog.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Windows.Controls;

namespace RhinoImport.Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel
{
    public static class GeometryChecker
    {
        /// <summary>
        /// The limit is public and mutable. A mesh with exactly this many triangles still passes,
        /// because only a larger count fails.
        /// </summary>
        public static int TRIANGLES_MAX_NUMBER = 60000;
        public static bool CheckTriangle(Element element, bool isShowMesage = true)
        {
            // A null element or absent geometry returns false, the same result as an oversized
            // mesh.
            if (element == null)
                return false;

            Document doc = element.Document;
            GeometryElement gElem = element.get_Geometry(new Options());
            if (gElem == null)
                return false;

            // Only top-level meshes are counted, and each is judged alone, so meshes of 40000 and
            // 30000 triangles return true despite their sum.
            foreach (GeometryObject obj in gElem)
            {
                if (obj is Mesh mesh)
                {
                    var meshTriangles = mesh.NumTriangles;
                    if (TRIANGLES_MAX_NUMBER < meshTriangles)
                    {
                        if (isShowMesage)
                        {
                            TaskDialog taskDialog = new TaskDialog("Ошибка при создании элемента");
                            taskDialog.MainInstruction = "Выбранная геометрия слишком большая для создания в ревите у нее " +
                                                         meshTriangles.ToString() +
                                                         " количество треугольников, когда этот максимум - " +
                                                         TRIANGLES_MAX_NUMBER.ToString();
                            taskDialog.MainContent = "Пожалуйста, выберите другую геометрию или разбейте эту геометрию на меньшие части перед ее выбором.";
                            taskDialog.Show();
                        }
                        return false;
                    }
                }
            }
            return true;
        }
    }
}
