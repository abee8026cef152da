using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Autodesk.Revit.DB;
using DisperseElementsNew.Common.Entities.Data.MultipleFamilies;
using g3;

/// <summary>
/// Класс для обработки случая при создании группы согласно режиму с плотностями. 
/// Учитывает плотности.
/// </summary>
internal sealed partial class PoissonScatterBuilder : ScatterCommandBase
{
    public PoissonScatterBuilder(Autodesk.Revit.DB.Document document, IList<Reference> references, DisperseSettings groupCreatorService) : base(
        document, references, groupCreatorService)
    {
    }

    /// <summary>
    /// Returns an empty list when there is no area to fill, when no family has a positive weight,
    /// or when triangulation yields no usable triangle.
    /// </summary>
    public override List<PlacementPoint> BuildOperations()
    {
        if (!CollectionUtils.jm(polygonSets))
        {
            return new List<PlacementPoint>();
        }

        var singleElement = new MultipleFamiliesElement(this.options.GetPlacementFamily().Id, -1, 1, null);
        IEnumerable<MultipleFamiliesElement> sourceElements = this.options.IsMultipleFamilies
            ? this.options.GetMultipleFamiliesElements().Where(x => x.Amount > 0)
            : new List<MultipleFamiliesElement> { singleElement }.Where(x => x.Amount > 0);
        // Record copies via "with" let the Amount and NoOverlap changes below stay off the
        // elements held by the options.
        var dataForCreatingGroup = sourceElements.Select(y => y.Clone()).ToList();

        if (!CollectionUtils.jm(dataForCreatingGroup))
        {
            return new List<PlacementPoint>();
        }

        var поканетриeлементаОбработать = dataForCreatingGroup.Count;

        // With a single family its weight is set to 1, so it gets the whole count, whatever weight
        // it had.
        if (поканетриeлементаОбработать.Equals(1))
        {
            dataForCreatingGroup.First().Amount = 1;
        }
        
        if (!this.options.IsMultipleFamilies)
        {
            // In single-family mode the spacing comes from the shared option and is raised to at
            // least UnitConstants.MinimumSize.
            dataForCreatingGroup.First().NoOverlap = options.NoOverlap < UnitConstants.MinimumSize ? UnitConstants.MinimumSize : options.NoOverlap;
        }

        foreach (var item in dataForCreatingGroup)
        {
            // The spacing is halved into a per-point radius, so two points must be at least the
            // sum of their radii apart (scaled by SpacingFactor). For example, NoOverlap 2 on both
            // gives radius 1 each, and they must be at least 0.9 + 0.9 = 1.8 apart.
            var noOverlap = item.NoOverlap * 0.5;
            
            if (noOverlap < UnitConstants.MinimumSize)
            {
                noOverlap = UnitConstants.MinimumSize;
            }
            item.NoOverlap = noOverlap;
        }

        if (!this.TryTriangulate(out var triangles, out var areas, out var cumulativeAreas, out var totalArea))
        {
            return new List<PlacementPoint>();
        }

        var minNoOverlap= dataForCreatingGroup.Min(x => x.NoOverlap); // размер ячейки для пространственной сетки
        var noOverlapMaxValue = dataForCreatingGroup.Max(x => x.NoOverlap);
        // The total to place is the same GetMaxAttempts value that caps the loop below.
        var targetCounts = this.ComputeTargetCounts(dataForCreatingGroup, options.GetMaxAttempts());

        var hashSince = new ScatterQueue(targetCounts);

        var d = new Dictionary<MultipleFamiliesElement, int>();
        dataForCreatingGroup.ForEach(x => d.Add(x, 0));

        var checkedPoints = new HashSet<ValueTuple<long, long>>();

        // Cells are half the smallest radius. CanPlacePoint widens its search by MaxRadius, so a
        // large neighbour in a distant cell is still checked.
        var data = new ScatterGrid
        {
            CellSize = minNoOverlap / 2,
            SpacingFactor = 0.9,
            MaxRadius = noOverlapMaxValue,
            Cells = new Dictionary<ValueTuple<int, int>, List<int>>(),
            Items = new List<PlacementPoint>(),
            ProcessedElements = new HashSet<MultipleFamiliesElement>(),
            Slots = targetCounts
        };

        // Sample points are rounded to 1/1000 of a unit, so two samples within that distance count
        // as the same spot and the second is rejected.
        var multiplyValueForUniqueMask = Math.Pow(10, 3);

        int iter=0;

        var maxAttempt = 200;
        // то, что ниже - основной алгоритм
        while (data.Items.Count < options.GetMaxAttempts() && iter < options.GetMaxAttempts() * 10)
        {
            iter++;
            var currentElement = hashSince.awg();
            // обработали все точки и мы выходим из цикла
            if (currentElement == null)
            {
                break;
            }
            // A family that was force-accepted is skipped even though the queue still hands it
            // out.
            if (data.ProcessedElements.Contains(currentElement))
            {
                continue;
            }
            if (data.Slots[currentElement].Placed >= data.Slots[currentElement].Target)
            {
                continue;
            }

            var randomPoint = this.GetRandomPoint(triangles, cumulativeAreas, totalArea);

            var key = new ValueTuple<long, long>((long)Math.Round(randomPoint.x * multiplyValueForUniqueMask), (long)Math.Round(randomPoint.y * multiplyValueForUniqueMask));
            if (!checkedPoints.Add(key))
            {
                // A repeated spot counts as a failed try, the same as a spacing conflict.
                d[currentElement]++;
                // After more than 200 failed tries in a row, the family is closed at the count it
                // has reached instead of looping on.
                if (d[currentElement] > maxAttempt)
                {
                    ForceAcceptElement(currentElement, ref data);
                }
                continue;
            }

            var d1 = currentElement.NoOverlap > 0 ? currentElement.NoOverlap : UnitConstants.MinimumSize;
            var isCheck = CanPlacePoint(randomPoint, d1, ref data);

            if (!isCheck)
            {
                d[currentElement]++;
                if (d[currentElement] > maxAttempt)
                {
                    ForceAcceptElement(currentElement, ref data);
                }
                continue;
            }

            var newInstance = new PlacementPoint(new Autodesk.Revit.DB.XYZ(randomPoint.x, randomPoint.y, 0), currentElement.FamilySymbolId, d1);

            // The index is taken before Add, so the grid cell refers to this point's position in
            // Items.
            var index = data.Items.Count;
            
            data.Items.Add(newInstance);
            AddPointToGrid(randomPoint, index, ref data);

            hashSince.awg(currentElement);
            // The failure counter tracks consecutive failures only, so it is reset after every
            // successful placement.
            d[currentElement] = 0;
        }

        return data.Items;
    }

    /// <summary>
    /// Метод, который на основе принимаемых значений делит фигуру на определенное количество частей, чтобы в них разместить элементы.
    /// Также, она дополняет значение частей максимумом, если этого не было сделано.
    /// </summary>
    private Dictionary<MultipleFamiliesElement, PlacementSlot> ComputeTargetCounts(IList<MultipleFamiliesElement> elements, int totalCount)
    {
        // Сумма весов всех элементов многократного семейства.
        var weightSum = elements.Sum(x => x.Amount);

        // A zero or negative weight sum is replaced by 1 to avoid dividing by zero.
        if (weightSum <= 0)
        {
            weightSum = 1;
        }

        // Список, хранящий промежуточные данные для каждого элемента.
        // Каждый элемент представляет собой кортеж: исходные данные элемента, его точное значение для распределения,
        // округленное число для распределения, и остаток после округления (дробная часть).
        // ~ x = 0.6 
        // ~ roundCount = 0;
        // ~ remainder = 0.6;
        var entries = new List<ValueTuple<MultipleFamiliesElement, double, int, double>>();
        // Переменная для хранения общей суммы округленных чисел всех элементов.
        var roundedSum = 0;

        foreach (var multiple in elements)
        {
            // целевое точное количество элементов для конкретного многократного семейства.
            // Вычисляется как доля элемента в общей сумме всех элементов, умноженная на общее количество элементов.
            double targetCountDouble = totalCount * (multiple.Amount / weightSum);

            // округляем до целого в меньшую сторону
            var exactRoundCount = (int)Math.Floor(targetCountDouble);

            // Остаток после округления, представляющий дробную часть.
            var remainder = targetCountDouble - exactRoundCount;

            // Добавление записи в список entries: 
            // элемент MultipleFamiliesElement
            // targetCountDouble - точное целевое количество
            // exactRoundCount - округленное целое число
            // remainder - остаток (дробная часть)
            entries.Add((multiple, targetCountDouble, exactRoundCount, remainder));
            // Суммирование округленных чисел для всех элементов.
            roundedSum += exactRoundCount;
        }

        // result - это разница между фактическим количеством точек, которое требуется разместить, и тем,
        // что уже было выделено каждому элементу путём округления.
        var result = totalCount - roundedSum;

        // остатки сортируются от большего к меньшему, и Take берет столько наибольших остатков,
        // сколько точек осталось распределить.
        var remainders = entries.Select((x, i) => (Index: i, Remainder: x.Item4)).OrderByDescending(x => x.Remainder).Take(result).ToList();

        foreach (var t in remainders)
        {
            // добавляем по одной точке элементам с наибольшими остатками
            var dt = entries[t.Index];
            // The tuple is a value copy, so it must be written back into the list for the
            // increment to count.
            dt.Item3++;
            entries[t.Index] = dt;
        }

        var res = new Dictionary<MultipleFamiliesElement, PlacementSlot>(elements.Count);
        foreach (var y in entries)
        {
            res[y.Item1] = new PlacementSlot { Element = y.Item1, Target = y.Item3, Placed = 0 };
        }

        return res;
    }

    /// <summary>
    /// Метод, который извлекает все треугольники из многоугольника. Присутствует обработка ошибок. Также, он присваивает площадям их индексы, что используется методом для случайного выбора точки и генерации,
    /// из-за чего такая структура, как кортеж вполне подходит. 
    /// </summary>
    private bool TryTriangulate(out List<Triangle2d> triangles, out List<double> areaList, out double[] cumulativeAreas, out double totalArea)
    {
        cumulativeAreas = Array.Empty<double>();
        totalArea = 0;
        triangles = new List<Triangle2d>();
        areaList = new List<double>();

        foreach (var area in this.polygonSets)
        {
            // generalPolygon2d.Vertices - вершины прямых в контуре области
            // generalPolygon2d.Outer - их индексы
            // generalPolygon2d.Holes - отверстия
            foreach (var generalPolygon2d in area.GetPolygons())
            {
                try
                {
                    // Generate may return null, and a polygon that throws is skipped, so one bad
                    // outline does not stop the other polygons.
                    var mesh = new TriangulatedPolygonGenerator { Polygon = generalPolygon2d }.Generate()?.MakeDMesh();

                    if (mesh == null)
                    {
                        continue;
                    }

                    foreach (var index in mesh.TriangleIndices())
                    {
                        var vertexIndices = mesh.GetTriangle(index).array;

                        var vertices = vertexIndices.Select(x => mesh.GetVertex(x).xy).ToList();

                        if (vertices.Count != 3)
                        {
                            continue;
                        }

                        var triangle = new Triangle2d(vertices[0], vertices[1], vertices[2]);

                        var triangleArea = RevitExtensions.TriangleArea(triangle);

                        // Near-zero-area triangles are dropped so they add no weight and are never
                        // chosen.
                        if (triangleArea < 1e-9)
                        {
                            continue;
                        }

                        triangles.Add(triangle);
                        areaList.Add(triangleArea);
                    }
                }
                catch (Exception)
                {
                }

            }
        }

        if (triangles.Count == 0)
        {
            return false;
        }

        // cumulativeAreas rises strictly, because every kept area is positive. Areas 2, 3 and 5
        // give 2, 5 and 10, with totalArea 10.
        totalArea = areaList.Sum();
        cumulativeAreas = new double[areaList.Count];
        double runningTotal = 0;
        for (var i = 0; i < areaList.Count; i++)
        {
            runningTotal += areaList[i];
            cumulativeAreas[i] = runningTotal;
        }

        return true;
    }

    /// <summary>
    /// Метод, который выбирает одну случайную точку: треугольник выбирается с учётом его площади, точка - равномерно внутри треугольника.
    /// </summary>
    private Vector2d GetRandomPoint(List<Triangle2d> triangles, double[] cumulativeAreas, double totalArea)
    {
        var randomValue = this.random.NextDouble() * totalArea;
        // A missing value gives the complement of the first larger entry, which is the triangle
        // whose range contains the draw. In the 2, 5, 10 example, a draw of 4.2 maps to index 1.
        var index = Array.BinarySearch(cumulativeAreas, randomValue);

        if (index < 0)
        {
            index = ~index;
        }

        // Guards against floating-point rounding pushing the draw past the last entry.
        if (index >= triangles.Count)
        {
            index = triangles.Count - 1;
        }

        var triangle = triangles[index];

        var r1 = this.random.NextDouble();
        var r2 = this.random.NextDouble();
        // Reflecting r1 and r2 when their sum exceeds 1 folds the parallelogram back onto the
        // triangle, which keeps the point inside and uniformly spread.
        if (r1 + r2 > 1)
        {
            r1 = 1 - r1;
            r2 = 1 - r2;
        }

        Vector2d randomPoint = triangle.V0 + r1 * (triangle.V1 - triangle.V0) + r2 * (triangle.V2 - triangle.V0);

        return randomPoint;
    }

    /// <summary>
    /// Метод, который по значениям двух координат выбирает в какой ячейке он лежит. 
    /// </summary>
    private static ValueTuple<int, int> GetCellKey(Vector2d point, ref ScatterGrid grid)
    {
        return new ValueTuple<int, int>((int)Math.Floor(point.x / grid.CellSize), (int)Math.Floor(point.y / grid.CellSize));
    }

    /// <summary>
    /// Метод, который высчитывает для точки, в какой ячейке она лежит, а также в соседних ячейках и проверяет по NoOverlap, можно ли её разместить в неё.
    /// </summary>
    private static bool CanPlacePoint(Vector2d point, double radius, ref ScatterGrid grid)
    {
        var searchRadius = radius * grid.SpacingFactor;
        // One extra ring of cells covers points that lie near a cell border. With radius 1,
        // MaxRadius 1 and cell size 0.5, this is ceil(1.9 / 0.5) + 1 = 5 cells each way.
        var radiusInCells = (int)Math.Ceiling((searchRadius + grid.MaxRadius) / grid.CellSize) + 1;

        ValueTuple<int, int> valueTuple1 = GetCellKey(point, ref grid);

        var x = valueTuple1.Item1;
        var valueTuple1Item2 = valueTuple1.Item2;


        for (var dx = -radiusInCells; dx <= radiusInCells; dx++)
        {
            for (var dy = -radiusInCells; dy <= radiusInCells; dy++)
            {
                var cellKey = new ValueTuple<int, int>(x + dx, valueTuple1Item2 + dy);

                if (!grid.Cells.TryGetValue(cellKey, out var list))
                {
                    continue;
                }

                foreach (var index in list)
                {
                    var existingPoint = grid.Items[index];

                    var sumRadius = searchRadius + existingPoint.Spacing * grid.SpacingFactor;
                    var checkRadius = point.x - existingPoint.Position.X;
                    var checkRadiusOther = point.y - existingPoint.Position.Y;

                    // Squared distances are compared, so no square root is needed.
                    var distance = (checkRadius * checkRadius) + (checkRadiusOther * checkRadiusOther);
                    if (distance < sumRadius * sumRadius)
                    {
                        return false;
                    }
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Метод, который добавляет ячейку точке. Чтобы мы всегда могли следить за: окрестностями, координатами соседей.
    /// </summary>
    private static void AddPointToGrid(Vector2d point, int index, ref ScatterGrid grid)
    {
        ValueTuple<int, int> valueTuple1 = GetCellKey(point, ref grid);
        if (!grid.Cells.TryGetValue(valueTuple1, out var valueTuple2))
        {
            valueTuple2 = new List<int>();
            grid.Cells[valueTuple1] = valueTuple2;
        }

        valueTuple2.Add(index);
    }

    /// <summary>
    /// Метод, который помечает элемент как обработанный и считает его целевое количество достигнутым.
    /// </summary>
    private static void ForceAcceptElement(MultipleFamiliesElement element, ref ScatterGrid grid)
    {
        
        // Add returns false for a family that is already processed, which makes a repeat call do
        // nothing.
        if (!grid.ProcessedElements.Add(element))
        {
            return;
        }

        if (!grid.Slots.TryGetValue(element, out var ElementTarget))
        {
            return;
        }

        ElementTarget.Target = ElementTarget.Placed;
    }


    /// <summary>
    /// Очередь элементов, из которой выбирается следующий элемент для размещения.
    /// </summary>
    private sealed partial class ScatterQueue
    {
        private readonly Dictionary<MultipleFamiliesElement, PlacementSlot> awf;

        public ScatterQueue(Dictionary<MultipleFamiliesElement, PlacementSlot> slots) => this.awf = slots;

        /// <summary>
        /// The family whose count is the least filled, or null when every family has its count.
        /// </summary>
        public MultipleFamiliesElement awg() => awf.Values.Where(s => s.Placed < s.Target).OrderBy(s => (double)s.Placed / s.Target).FirstOrDefault()?.Element;

        /// <summary>
        /// Counts one more point placed for the family.
        /// </summary>
        public void awg(MultipleFamiliesElement element)
        {
            if (awf.TryGetValue(element, out var slot))
                slot.Placed++;
        }
    }

    private sealed class PlacementSlot
    {
        // количество элементов, которое необходимо поставить
        public int Target;

        // количество уже поставленных элементов
        public int Placed;

        public MultipleFamiliesElement Element = null;
    }

    /// <summary>
    /// Данные пространственной сетки, используемой при размещении точек.
    /// </summary>
    [StructLayout(LayoutKind.Auto)]
    private struct ScatterGrid
    {
        // Размер ячейки сетки
        public double CellSize;
        public double SpacingFactor;
        public double MaxRadius;

        // Ячейки сетки с индексами точек
        public Dictionary<ValueTuple<int, int>, List<int>> Cells;

        // Список под сгенерированный результат
        public List<PlacementPoint> Items;

        // Элементы, для которых размещение завершено
        public HashSet<MultipleFamiliesElement> ProcessedElements;

        // Целевое и текущее количество для каждого элемента
        public Dictionary<MultipleFamiliesElement, PlacementSlot> Slots;
    }
}
