/*
 * Represents a circle by its center and squared radius, built either through three points or as
 * the circle whose diameter joins two points, and tests whether a point lies strictly inside it.
 * The three-point form solves a 3x3 linear system using the matrix type's inversion.
 */
using AffineTransform = Matrix3; // 068's 3x3 matrix (row by row, TryInvert, times a point), the same matrix
using HomogeneousPoint = Point2; // 068's Point2 (X, Y, weight, break flag), the same point
/// <summary>
/// 外接圆结构（几何计算专用）
/// </summary>
internal readonly struct Circumcircle
{
    public readonly double centerX, centerY, radiusSquared; // 圆心坐标及半径平方

    public Circumcircle(double cx, double cy, double r2)
    {
        centerX = cx;
        centerY = cy;
        radiusSquared = r2;
    }

    /// <summary>
    /// Writes each point into 2x*u + 2y*v + w = -(x² + y²), whose solution gives center (-u, -v).
    /// For example, (0,0), (2,0), (0,2) give u = v = -1, so the center is (1,1) and radiusSquared
    /// is 2.
    /// </summary>
    public Circumcircle(HomogeneousPoint a, HomogeneousPoint b, HomogeneousPoint c)
    {
        // 解线性方程组求圆心
        (double ax, double ay) = (a.X, a.Y);
        (double bx, double by) = (b.X, b.Y);
        (double cx, double cy) = (c.X, c.Y);

        var matA = new AffineTransform(2 * ax, 2 * ay, 1, 2 * bx, 2 * by, 1, 2 * cx, 2 * cy, 1);
        if (!matA.TryInvert(out AffineTransform invA))
        {
            // Collinear or repeated points make the matrix singular. With NaN fields,
            // ContainsPoint returns false for every point, since comparisons with NaN are false.
            centerX = centerY = radiusSquared = double.NaN;
            return;
        }

        // X = inv(A) * (ax2y2, bx2y2, cx2y2)
        HomogeneousPoint solution = invA * new HomogeneousPoint(
            -(ax * ax + ay * ay),
            -(bx * bx + by * by),
            -(cx * cx + cy * cy), false);

        centerX = -solution.X;  // 取反转换为圆心
        centerY = -solution.Y;

        double dx = centerX - ax;
        double dy = centerY - ay;
        radiusSquared = dx * dx + dy * dy; // 半径平方
    }

    public Circumcircle(HomogeneousPoint start, HomogeneousPoint end)
    {
        (double x1, double y1) = (start.X, start.Y);
        (double x2, double y2) = (end.X, end.Y);

        // The two points span a diameter: (0,0) and (4,0) give center (2,0) and radiusSquared 0.25
        // * 16 = 4.
        centerX = (x1 + x2) * 0.5;
        centerY = (y1 + y2) * 0.5;

        double dx = x1 - x2;
        double dy = y1 - y2;
        radiusSquared = 0.25 * (dx * dx + dy * dy);
    }

    public bool ContainsPoint(double x, double y)
    {
        double dx = centerX - x;
        double dy = centerY - y;
        // The strict comparison keeps points exactly on the circle outside.
        return dx * dx + dy * dy < radiusSquared;
    }
}
