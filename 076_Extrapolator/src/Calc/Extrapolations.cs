using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Extrapolator.Calc
{
    /// <summary>
    /// Height estimators over point arrays laid out as rows of (x, y, z); every method reads
    /// columns 0 and 1 as plan coordinates and column 2 as height.
    /// </summary>
    internal class Extrapolations
    {
        /// <summary>
        /// Сохраняет заданную строку в файл.
        /// </summary>
        /// <param name="line">Строка, которую нужно сохранить в файл.</param>
        /// <returns>Возвращает переданную строку.</returns>
        private static string Save(string line)
        {
            // Appends to the log file, so earlier entries are kept; each call opens and closes the
            // file, which fixes the order of entries across calls.
            try
            {
                using (StreamWriter sw = new StreamWriter("f:\\logs.txt", true, Encoding.Default))
                {
                    sw.WriteLine("Save ");
                    sw.WriteLine(line);
                }
            }
            catch (IOException)
            {
            }

            return line;
        }

        /// <summary>
        /// Выполняет интерполяцию взвешенных поверхностей для расчета высоты в заданной точке.
        /// </summary>
        /// <param name="pointList">Список точек поверхности с координатами (x, y) и высотой (z).</param>
        /// <param name="x">Координата x точки, для которой нужно рассчитать высоту.</param>
        /// <param name="y">Координата y точки, для которой нужно рассчитать высоту.</param>
        /// <returns>Итоговая оценка высоты в точке (x, y).</returns>
        public static double surfaceWeightsInterpolation(double[,] pointList, double x, double y)
        {
            // Inverse distance weighting with power 1; row count is taken from dimension 0, so
            // each row is one surface point.
            int n = pointList.GetLength(0);
            double[] distance = new double[n];
            double[] weights = new double[n];

            double time = 0f;
            double sum_weights = 0f;

            for (int i = 0; i < n; i++)
            {
                distance[i] = Math.Sqrt(Math.Pow(x - pointList[i, 0], 2) + Math.Pow(y - pointList[i, 1], 2));
                // A query point that coincides with a sample gives distance 0, so that sample's
                // height is returned directly.
                if (distance[i] == 0) return pointList[i, 2];
                weights[i] = 1.0 / distance[i];
            }

            time = 0.0;
            for (int i = 0; i < n; i++)
            {
                time += weights[i];
            }

            for (int i = 0; i < n; i++)
            {
                // Weights are normalised by their total, so for two points at distances 1 and 3
                // with heights 10 and 20 the result is 10·0.75 + 20·0.25 = 12.5.
                sum_weights += pointList[i, 2] * (weights[i] / time);
            }

            return sum_weights;
        }


        /// <summary>
        /// Выполняет интерполяцию поверхности с использованием метода Лагранжа для расчета высоты в заданной точке.
        /// </summary>
        /// <param name="pointList">Список точек поверхности с координатами (x, y) и высотой (z) в трехмерном пространстве.</param>
        /// <param name="n">Количество точек в списке pointList.</param>
        /// <param name="x">Координата x точки, для которой нужно рассчитать высоту.</param>
        /// <param name="y">Координата y точки, для которой нужно рассчитать высоту.</param>
        /// <returns>Рассчитанная высота точки (x, y) с использованием интерполяции Лагранжа.</returns>
        public static double surfaceLagrangePolynomialInterpolation(double[,] pointList, double n, double x, double y)
        {
            // Separate one-dimensional Lagrange bases in x and in y are multiplied together; n is
            // compared as a double, so a fractional n rounds the loop count up.
            double result = 0;
            for (int i = 0; i < n; i++)
            {
                double term = 1;
                for (int j = 0; j < n; j++)
                {
                    if (j != i)
                    {
                        // Two samples with equal x, or in the loop below equal y, divide by zero,
                        // so sample coordinates must be distinct on each axis.
                        term *= (x - pointList[j, 0]) / (pointList[i, 0] - pointList[j, 0]);
                    }
                }
                double termY = 1;
                for (int j = 0; j < n; j++)
                {
                    if (j != i)
                    {
                        termY *= (y - pointList[j, 1]) / (pointList[i, 1] - pointList[j, 1]);
                    }
                }
                result += term * termY * pointList[i, 2];
            }
            return result;
        }


        /// <summary>
        /// Выполняет интерполяцию поверхности с использованием метода полиномиальной интерполяции для расчета высоты в заданной точке.
        /// </summary>
        /// <param name="pointList">Список точек поверхности с координатами (x, y) и высотой (z) в трехмерном пространстве.</param>
        /// <param name="x">Координата x точки, для которой нужно рассчитать высоту.</param>
        /// <param name="y">Координата y точки, для которой нужно рассчитать высоту.</param>
        /// <returns>Рассчитанная высота точки (x, y) с использованием полиномиальной интерполяции.</returns>
        public static double surfacePolynomialInterpolation(double[,] pointList, double x, double y)
        {
            double[] z;
            double[] t;
            double[] p;
            // Each sample starts with its height and the derived values x+y and x·y, which the
            // loop below updates in place.
            int n = pointList.GetLength(0);

            z = new double[n];
            t = new double[n];
            p = new double[n];

            for(int i = 0; i < n; i++)
            {
                z[i] = pointList[i, 2];
                t[i] = pointList[i, 0] + pointList[i, 1];
                p[i] = pointList[i, 0] * pointList[i, 1];
            }

            // Every k is updated against all other samples in turn, so the order of rows affects
            // intermediate values; the result is the plain sum of the final z entries.
            for (int k = 0; k < n; k++)
            {
                for(int i = 0; i < n; i++)
                {
                    if (i != k)
                    {
                        t[k] = t[k] * (y - pointList[i, 1]) - (x - pointList[i, 0]) * p[k];
                        p[k] = p[k] * (y - pointList[i, 1]);
                        z[k] = z[k] * (y - pointList[i, 1]) + t[k] * (x - pointList[i, 0]) + p[k] * (x * y - pointList[i, 0] * pointList[i, 1]);
                    }
                }
            }

            double SUM = 0;
            for(int i = 0; i < n; i++)
            {
                SUM += z[i];
            }

            return SUM;
        }


        /// <summary>
        /// Выполняет экстраполяцию значения функции, используя двумерную билинейную интерполяцию по заданным точкам.
        /// </summary>
        /// <param name="pointsData">Двумерный массив, содержащий данные точек.</param>
        /// <param name="x">X-координата точки для расчета экстраполяции.</param>
        /// <param name="y">Y-координата точки для расчета экстраполяции.</param>
        /// <returns>Экстраполированное значение функции в заданной точке (x, y).</returns>
        public static double surfaceBilinearExtrapolate(double[,] pointsData, double x, double y)
        {
            // Columns are read as a grid: column 0 of every row gives the x axis, row 0 gives the
            // y axis, and the whole array is the z matrix, so the input must be square with both
            // axes sorted ascending for BinarySearch.
            int n = pointsData.GetLength(0);
            int values = n;
            double[] xValues = new double[n];
            double[] zValues = new double[n]; // Массив одномерных значений
            double[,] zMatrix = new double[n, n]; // Новый массив для матрицы z

            //Замена, тк в Array.BinarySearch первым аргументом должен быть массив !!!
            for (int i = 0; i < n; i++)
            {
                xValues[i] = pointsData[i, 0];
                for (int j = 0; j < values; j++)
                {
                    if (i == 0)
                    {
                        zValues[j] = pointsData[i, j]; // Заполнение массива одномерных значений
                    }
                    zMatrix[i, j] = pointsData[i, j]; // Заполнение матрицы z
                }
            }

            // A negative result is the complement of the insertion index, turned back into an
            // index of the first larger value.
            int X = Array.BinarySearch(xValues, x);
            int Y = Array.BinarySearch(zValues, y);

            if (X < 0) { X = ~X; }
            if (Y < 0) { Y = ~Y; }

            // An index of 0, for a value at or below the first axis entry, makes X - 1 or Y - 1
            // equal to -1 and throws; a value above the last entry gives an index past the end and
            // also throws.
            double x1 = xValues[X - (1)]; //x1
            double x2 = xValues[X]; //x2
            double y2 = zValues[Y]; //y2
            double y1 = zValues[Y - (1)]; //y1
            double z11 = zMatrix[X - (1), Y - (1)];
            double z12 = zMatrix[X - (1), Y];
            double z21 = zMatrix[X, Y - (1)];
            double z22 = zMatrix[X, Y];

            return InterpolateBilinear(x, y, x1, x2, y1, y2, z11, z12, z21, z22);
        }

        /// <summary>
        /// Выполняет двумерную билинейную интерполяцию значения функции в заданных точках.
        /// </summary>
        /// <param name="x">Координата x целевой точки для интерполяции.</param>
        /// <param name="y">Координата y целевой точки для интерполяции.</param>
        /// <param name="x1">Координата x левой границы интерполяции.</param>
        /// <param name="x2">Координата x правой границы интерполяции.</param>
        /// <param name="y1">Координата y нижней границы интерполяции.</param>
        /// <param name="y2">Координата y верхней границы интерполяции.</param>
        /// <param name="z11">Значение функции в точке (x1, y1).</param>
        /// <param name="z12">Значение функции в точке (x1, y2).</param>
        /// <param name="z21">Значение функции в точке (x2, y1).</param>
        /// <param name="z22">Значение функции в точке (x2, y2).</param>
        /// <returns>Значение функции в заданной точке (x, y) после билинейной интерполяции.</returns>
        private static double InterpolateBilinear(double x, double y, double x1, double x2, double y1, double y2, double z11, double z12, double z21, double z22)
        {
            // Standard bilinear weights over the cell; equal x1 and x2, or equal y1 and y2, divide
            // by zero.
            return z11 * (x2 - x) * (y2 - y) / ((x2 - x1) * (y2 - y1)) + z21 * (x - x1) * (y2 - y) / ((x2 - x1) * (y2 - y1)) + z12 * (x2 - x) * (y - y1) / ((x2 - x1) * (y2 - y1)) + z22 * (x - x1) * (y - y1) / ((x2 - x1) * (y2 - y1));
        }


        /// <summary>
        /// Выполняет интерполяцию бикубического типа для расчета значения функции в заданной точке (x, y).
        /// </summary>
        /// <param name="points">Двумерный массив, содержащий данные точек, используемых для интерполяции.</param>
        /// <param name="x">Координата x точки, для которой нужно рассчитать значение функции.</param>
        /// <param name="y">Координата y точки, для которой нужно рассчитать значение функции.</param>
        /// <returns>Значение функции, полученное через бикубическую интерполяцию в точке (x, y).</returns>
        public static double BicubicInterpolation(double[,] points, double x, double y)
        {
            // The 4×4 neighbourhood is indexed by the integer part of x and y, so both must be at
            // least 1 and at most two less than the array's last index on each side.
            double[,] p = new double[4, 4];

            for (int i = 0; i < 4; i++)
            {
                for (int j = 0; j < 4; j++)
                {
                    p[i, j] = points[(int)x - 1 + i, (int)y - 1 + j];
                }
            }

            double[] pArrayX = new double[4];

            for (int i = 0; i < 4; i++)
            {
                // The fractional part of x is the offset between p[1] and p[2] on the first axis;
                // the result is then interpolated along the second axis with the fractional part
                // of y.
                pArrayX[i] = CubicInterpolation(p[0, i], p[1, i], p[2, i], p[3, i], x - (int)x);
            }

            return CubicInterpolation(pArrayX[0], pArrayX[1], pArrayX[2], pArrayX[3], y - (int)y);
        }

        /// <summary>
        /// Catmull-Rom cubic: x = 0 returns p1 and x = 1 returns p2.
        /// </summary>
        public static double CubicInterpolation(double p0, double p1, double p2, double p3, double x) => p1 + 0.5f * x * (p2 - p0 + x * (2.0f * p0 - 5.0f * p1 + 4.0f * p2 - p3 + x * (3.0f * (p1 - p2) + p3 - p0)));



        /// <summary>
        /// Выполняет интерполяцию с использованием метода Кригинга для оценки высоты в заданной точке (x, y).
        /// </summary>
        /// <param name="pointList">Двумерный массив, содержащий данные точек, используемых для интерполяции.</param>
        /// <param name="x">Координата x точки, для которой нужно рассчитать высоту.</param>
        /// <param name="y">Координата y точки, для которой нужно рассчитать высоту.</param>
        /// <returns>Оценка высоты в точке (x, y), полученная методом Кригинга.</returns>
        public static double KrigingInterpolation(double[,] pointList, double x, double y)
        {
            int n = pointList.GetLength(0);

            // Weights fall with the square of distance; nugget is zero, so the estimate reduces to
            // plain inverse-distance weighting, and a sample at the query point gives its height.
            double expRange = 2.0;
            double[] weight = new double[n];
            double nugget = 0.0;

            for (int i = 0; i < n; i++)
            {
                double distance = Math.Sqrt(Math.Pow(x - pointList[i, 0], 2) + Math.Pow(y - pointList[i, 1], 2));
                if (distance == 0) return pointList[i, 2];
                weight[i] = 1.0 / Math.Pow(distance, expRange);
            }

            double weightSum = 0.0;
            double weightZSum = 0.0;
            for (int i = 0; i < n; i++)
            {
                weightSum += weight[i];
                weightZSum += weight[i] * pointList[i, 2];
            }

            double z_int = ((weightZSum) + (nugget * weightSum)) / weightSum;

            return z_int;
        }

        /// <summary>
        /// Only the nearest neighbours samples are used, with weight 1/d^funcDegree.
        /// </summary>
        public static double KrigingIDW(double[,] pointList, double x, double y, int neighbours, double funcDegree)
        {
            int n = pointList.GetLength(0);
            double[] distance = new double[n];
            double[] z = new double[n];

            for (int i = 0; i < n; i++)
            {
                double dx = pointList[i, 0] - x;
                double dy = pointList[i, 1] - y;
                distance[i] = Math.Sqrt(dx * dx + dy * dy);
                z[i] = pointList[i, 2];
            }
            // Indices are ordered by distance, nearest first, so the first neighbours entries pick
            // the closest samples.
            int[] sortedIndices = distance.Select((val, idx) => new KeyValuePair<double, int>(val, idx))
                .OrderBy(pair => pair.Key).Select(pair => pair.Value).ToArray();

            double predictedValue = 0.0;
            double totalWeight = 0.0;

            try
            {
                // If neighbours exceeds the row count, the index goes out of range; the partial
                // sums are logged and still divided below.
                for (int i = 0; i < neighbours; i++)
                {
                    if (distance[sortedIndices[i]] == 0) return z[sortedIndices[i]];
                    double weight = 1.0 / Math.Pow(distance[sortedIndices[i]], funcDegree);
                    totalWeight += weight;
                    predictedValue += weight * z[sortedIndices[i]];
                }
            }
            catch (Exception ex)
            {
                Save("Kriging IDW Exception:\n" + ex + "\nKriging IDW End\n");
            }

            // A zero-distance sample's height is returned above; neighbours of 0 gives 0/0.
            return predictedValue / totalWeight;
        }

        /// <summary>
        /// Создает экстраполяцию точек на поверхности через выровненные плоскости.
        /// </summary>
        /// <param name="surfacePointsList">Список точек на поверхности.</param>
        /// <param name="predictedPoints">Прогнозируемые точки.</param>
        /// <returns>Список точек, полученных после экстраполяции.</returns>
        public static List<XYZ> SimpleExtendExtrapolation(double[,] surfacePointsList, double[,] predictedPoints)
        {
            List<XYZ> points = new List<XYZ>();
            IList<XYZ> surfacePointList = FromArrayToList(surfacePointsList);
            RTreeXYZComparer aligningAxisPlane = new RTreeXYZComparer();

            // The surface points are passed with 5.0 and true; the flat rectangle points read
            // afterwards depend on this call coming first.
            aligningAxisPlane.InitialiseAndDistinct(surfacePointList, 5.0, true);
            IList<XYZ> surfacePointFlatList = aligningAxisPlane.GetFlatRectanglePoints();

            for (int i = 0; i < predictedPoints.GetLength(0); i++)
            {
                double[] nearestPointInPlane = GetNearestPoint.FindNearestPointInPlane(predictedPoints[i, 0], predictedPoints[i, 1], aligningAxisPlane, surfacePointFlatList);

                double[] secondPoint = new double[3];
                double z = 0;
                secondPoint[0] = predictedPoints[i, 0];
                secondPoint[1] = predictedPoints[i, 1];
                secondPoint[2] = predictedPoints[i, 2];
                // Takes a point slightly past the nearest surface point, beyond it on the line
                // from the requested point, so the height estimate is drawn from inside the
                // surface.
                double[] shortPoint = FindShortPointOnLine(secondPoint, nearestPointInPlane, 0.1);
                // Height at that inner point uses the six nearest samples with power 3.
                z = KrigingIDW(surfacePointsList, shortPoint[0], shortPoint[1], 6, 3.0);

                double[] srcPoint = new double[]
                {
                shortPoint[0],
                shortPoint[1],
                z
                };

                double[] secondPollPoint = new double[]
                {
                    predictedPoints[i, 0],
                    predictedPoints[i, 1],
                    0
                };

                // The requested point is passed with z set to 0, so only its plan offset from the
                // inner point feeds the projection.
                z = linearInterpolation(srcPoint, nearestPointInPlane, secondPollPoint);

                XYZ xyzPoint = new XYZ(secondPoint[0], secondPoint[1], z);
                points.Add(xyzPoint);
            }

            return points;
        }

        /// <summary>
        /// Преобразует массив точек в список точек.
        /// </summary>
        /// <param name="surfacePointsList">Массив точек на поверхности.</param>
        /// <returns>Список точек.</returns>
        private static IList<XYZ> FromArrayToList(double[,] surfacePointsList)
        {
            // The row count is the element count divided by 3, which assumes exactly three
            // columns.
            XYZ[] surface = new XYZ[surfacePointsList.Length / 3];

            for (int i = 0; i < surfacePointsList.GetLength(0); i++)
            {
                surface[i] = new XYZ(surfacePointsList[i, 0], surfacePointsList[i, 1], surfacePointsList[i, 2]);
            }

            return surface.ToList();
        }

        /// <summary>
        /// Выполняет линейную интерполяцию между тремя точками.
        /// </summary>
        /// <param name="A">Первая точка.</param>
        /// <param name="B">Вторая точка.</param>
        /// <param name="C">Третья точка для интерполяции.</param>
        /// <returns>Значение Z-координаты третьей точки после интерполяции.</returns>
        private static double linearInterpolation(double[] A, double[] B, double[] C)
        {
            double directionX = B[0] - A[0];
            double directionY = B[1] - A[1];
            double directionZ = B[2] - A[2];

            double AC_x = C[0] - A[0];
            double AC_y = C[1] - A[1];

            // The z term multiplies the direction's z by C's own z, not by an offset from A; with
            // C[2] = 0 it drops out.
            double dotProduct = directionX * AC_x + directionY * AC_y + directionZ * C[2];

            double directionSquared = directionX * directionX + directionY * directionY;

            // Projection factor along AB times the rise of AB gives the height change from A; A
            // and B at the same position divide by zero.
            double z = A[2] + (dotProduct / directionSquared) * directionZ;

            return z;
        }

        /// <summary>
        /// Вычисляет точку на линии, соединяющей две заданные точки, на определенном расстоянии от второй точки.
        /// </summary>
        /// <param name="A">Первая точка.</param>
        /// <param name="C">Вторая точка.</param>
        /// <returns>Точка, находящаяся на линии, на заданном расстоянии от второй заданной точки.</returns>
        private static double[] FindPointOnLine(double[] A, double[] C)
        {
            double[] U = new double[3];
            double[] R;

            for (int i = 0; i < 3; i++)
            {
                U[i] = A[i] - C[i];
            }

            R = new double[3];

            for (int i = 0; i < 3; i++)
            {
                // Returns C minus (A minus C), the reflection of A through C.
                R[i] = C[i] - U[i];
            }

            return R;
        }
        private static double[] FindShortPointOnLine(double[] A, double[] C, double extender)
        {
            double[] dirVector = new double[3];
            double length;
            double[] intCoords;

            intCoords = new double[3];

            for (int i = 0; i < 3; i++)
            {
                intCoords[i] = 0;
                dirVector[i] = C[i] - A[i];
            }

            length = Math.Sqrt(dirVector[0] * dirVector[0] + dirVector[1] * dirVector[1] + dirVector[2] * dirVector[2]);

            // Offset is extender times the full length, so the result lies extender·|AC| past C
            // along the direction from A; for A = (0,0,0), C = (10,0,0) and 0.1 it is (11,0,0).
            double distance = extender * length;

            for (int i = 0; i < 3; i++)
            {

                // Identical A and C give length 0 and NaN coordinates.
                intCoords[i] = C[i] + distance * dirVector[i] / length;

            }
            return intCoords;
        }
    }
}
