using MeshProcessing.Common.PolyTriangulation;

/// <summary>
/// Класс, содержащий вспомогательные функции для выполнения геометрических действий триангуляции
/// </summary>
internal static class TriangleGeometry
{
    /// <summary>
    /// Вычисляет ориентацию треугольника (порядок обхода вершин)
    /// </summary>
    /// <param name="a">Первая вершина треугольника</param>
    /// <param name="b">Вторая вершина треугольника</param>
    /// <param name="c">Третья вершина треугольника</param>
    /// <returns>Ориентация (CW - по часовой, CCW - против часовой)</returns>
    public static Winding GetOrientation(TriPoint a, TriPoint b, TriPoint c)
    {
        // area is the cross product of (a - c) and (b - c), twice the signed triangle area. For
        // a=(1,0), b=(0,1), c=(0,0): 1 - 0 = 1, so CCW.
        double val1 = ((a.X - c.X) * (b.Y - c.Y));
        double val2 = ((a.Y - c.Y) * (b.X - c.X));
        double area = val1 - val2;
        // Exact test with no tolerance, so nearly collinear points still get CW or CCW. In IEEE
        // doubles -.0 == .0 already holds.
        if (area == .0 || area == -.0)
            return Winding.Collinear;
        if (area > .0)
            return Winding.CCW;
        return Winding.CW;
    }

    /// <summary>
    /// Определяет, находится ли заданная точка внутри треугольника
    /// </summary>
    /// <param name="a">Первая вершина треугольника</param>
    /// <param name="b">Вторая вершина треугольника</param>
    /// <param name="c">Третья вершина треугольника</param>
    /// <param name="p">Точка для проверки</param>
    /// <returns>True - если точка внутри, False  - иначе</returns>

    public static bool IsInsideTriangle(TriPoint a, TriPoint b, TriPoint c, TriPoint p)
    {
        // p must lie more than 1e-12 to one side of line b-a and, below, more than 1e-12 to the
        // other side of line c-a. Points on or near those lines return false. For a=(0,1),
        // b=(0,0), c=(1,0), p=(0.2,0.2) the values are -0.2 and 0.6, so true. Swapping b and c
        // flips both signs and gives false.
        if ((a.X - b.X) * (p.Y - b.Y) - (p.X - b.X) * (a.Y - b.Y) >= -1e-12)
            return false;
        if ((a.X - c.X) * (p.Y - c.Y) - (p.X - c.X) * (a.Y - c.Y) <= 1e-12)
            return false;
        return true;
    }
}
