
using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace telreDex.PoinsWorks
{
    public static class isPointInsidePerimeter
    {
        // Метод проверяет если точка внутри perimeter
        public static bool Run(XYZ p, List<Curve> perimeter, double maxX)
        {
            if (System.Math.Round(maxX, 5) <= System.Math.Round(p.X, 5))
            {
                return false;
            }

            //Проводим линию справа вдело  
            Line liine = Line.CreateBound(p.Z00(), new XYZ(maxX + 10, p.Y, 0));
            //Дальше пересекаем все линии периметра, находим точки
            int o = 0;
            foreach (Curve item in perimeter)
            {
                int j = item.IntersectCurves(liine).Count;
                o += j;
            }
            //находим сумму точек все линий. Если количество точек четное - наша точка снаружи, 
            //нечетное -внутри       
            return !(o / 2 == (double)o / 2);
        }
    }
}
