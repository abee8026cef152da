using Autodesk.Revit.DB;
using ResultingSurfaceIoC.Entities.LineNS;
using System.Collections.Generic;
using System.Linq;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

/// <summary>
/// Класс для создания поверхностей на основе массива множеств контуров
/// </summary>
internal sealed class SurfaceLineBuilder2 : ILineFlattener
{
    /// <summary>
    /// Метод для создания поверхности на основе массива множеств контуров
    /// </summary>
    /// <returns></returns>
    public IList<EnvLine> CreateBufferContour(Document doc, IList<IList<IList<EnvLine>>> ListExtrusion)
    {
        //в случае пустой коллекции ничего не делаем
        if (!ListExtrusion.Any()) 
        {
            // With no input sets there is nothing to merge, so an empty contour is returned rather
            // than null.
            return  new List<EnvLine>();
        }
        //в случае когда коллекция содержит 1 элемент проекция резульатата не нужна
        // возвращаем коллекцию
        if (ListExtrusion.Count == 1)
        {
            // A single set needs no union: its contours are flattened into one line list with
            // their original coordinates, Z included, unlike the merged path below, which drops Z
            // to zero.
            List<EnvLine> Place = ListExtrusion.FirstOrDefault()?.SelectMany(x=>x).ToList();

            return Place ?? new List<EnvLine>();
        }
        //если больше одного элемента в коллекции, то 
        IList < Clipper2Lib.PathsD > ListPolygons = CreatePolygon(ListExtrusion);
        //выполняем операцию объединения элементов коллекции 
        Clipper2Lib.PathsD resultPolygon = UnionPolygonList(ListPolygons);
        //создаем окончательную проекцию
        return CreateProjection(resultPolygon);
    }
    /// <summary>
    /// Метод для преобразования полигона в множество линий
    /// </summary>
    /// <param name="resultPolygon"></param>
    /// <returns></returns>
    private IList<EnvLine> CreateProjection(Clipper2Lib.PathsD resultPolygon)
    {
        return resultPolygon.SelectMany(CreateListLine).ToList();
    }
    /// <summary>
    /// Метод для создания множества линий из одного полигон
    /// </summary>
    /// <param name="polygon"></param>
    /// <returns></returns>
    private IList<EnvLine> CreateListLine(Clipper2Lib.PathD polygon)
    {
        // Each polygon of N points yields N lines, the last one closing back to the first point; a
        // polygon of 4 points gives edges 0-1, 1-2, 2-3 and 3-0.
        List<EnvLine> ListCurveByPoints = new List<EnvLine>();
        for (int i = 0; i < polygon.Count; i++)
        {
            int next_number = i == polygon.Count - 1 ? 0 : i + 1; ;
            ListCurveByPoints.Add(new EnvLine(CreatePoint(polygon[i]), CreatePoint(polygon[next_number])));
        }
        return ListCurveByPoints;
    }
    /// <summary>
    /// Метод для преобразования точки Clipper2Lib в точку пространства
    /// </summary>
    /// <param name="point"></param>
    /// <returns></returns>
    private ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils.EnvPoint CreatePoint(Clipper2Lib.PointD point)
    {
        // Clipper works in the XY plane only, so every merged point is placed at Z = 0.
        return new ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils.EnvPoint(point.x, point.y, 0);
    }
    /// <summary>
    /// Метод для объединения элементов коллекции
    /// </summary>
    /// <param name="listPolygons"></param>
    /// <returns></returns>
    private Clipper2Lib.PathsD UnionPolygonList(IList<Clipper2Lib.PathsD> listPolygons)
    {
        // Sets are merged one at a time into a running result, so the output is the union of all
        // of them in input order.
        Clipper2Lib.PathsD res = listPolygons.FirstOrDefault();
        for (int i = 1; i < listPolygons.Count; i++)
        {
            Clipper2Lib.PathsD next = listPolygons[i];
            // With the EvenOdd rule, areas covered by an odd number of paths count as inside; the
            // final argument is the decimal precision Clipper keeps for coordinates, here 8
            // digits.
            res = Clipper2Lib.Clipper.Union(res, next,Clipper2Lib.FillRule.EvenOdd,8);
        }
        return res;
    }
    /// <summary>
    /// Метод для создания множества полигонов на основе множества контуров
    /// </summary>
    /// <param name="listExtrusion"></param>
    /// <returns></returns>
    private IList<Clipper2Lib.PathsD> CreatePolygon(IList<IList<IList<EnvLine>>> listExtrusion)
    {
        return listExtrusion.Select(CreatePolygon).ToList();
    }
    /// <summary>
    /// Метод для создания полигона из одного множества контуров
    /// </summary>
    /// <param name="listExtrusion"></param>
    /// <returns></returns>
    private Clipper2Lib.PathsD CreatePolygon(IList<IList<EnvLine>> listExtrusion)
    {
        List<Clipper2Lib.PathD> listPathD = listExtrusion.Select(CreatePolygon).ToList();
        return new Clipper2Lib.PathsD(listPathD);
    }
    /// <summary>
    /// Метод для создания одного полигона из одного контура
    /// </summary>
    /// <param name="listExtrusion"></param>
    /// <returns></returns>
    private Clipper2Lib.PathD CreatePolygon(IList<EnvLine> listExtrusion)
    {
        // Only the EnvPoint of each line is used as a polygon vertex, so every line must carry one
        // vertex and the lines must come in contour order.
        return new Clipper2Lib.PathD (listExtrusion.Select(x=>x.StartPoint).Select(CreatePoint).ToList());
    }
    /// <summary>
    /// Метод для преобразования точки пространства в точку плоскости для Clipper2Lib
    /// </summary>
    /// <param name="point"></param>
    /// <returns></returns>
    private Clipper2Lib.PointD CreatePoint(ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils.EnvPoint point)
    {
        // Z is dropped here; the merge is a purely planar operation.
        return new Clipper2Lib.PointD(point.X, point.Y);
    }
}
