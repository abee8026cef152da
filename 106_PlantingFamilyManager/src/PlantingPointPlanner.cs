namespace PlantingFamilyManager; // the tool's own global classes: other parts hold global classes of the same names
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using g3;
using PlantingFamilyManager.Main;
using PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities.Groups;

/// <summary>
/// Работает с размещениями растительности
/// </summary>
internal static class PlantingPointPlanner
{
    /// <summary>
    /// Возвращет точки для размещения по каждому из семейств для заполнения
    /// Сделано для снижения нагрузки - одновременно обрабатываются все элементы
    /// </summary>
    /// <param name="distribution">Размещение по типам</param>
    /// <param name="doc">Документ Revit</param>
    /// <returns>Набор типоразмеров и точек для их вставки в проект</returns>
    public static Dictionary<ElementId, List<XYZ>> PlanPlantingPoints(
            IEnumerable<EnvTypeRatio> distribution, Document doc)
    {
        var types = distribution
            .Where(t => t.Type != null)
            .ToList();
        if (!types.Any())
            return new Dictionary<ElementId, List<XYZ>>();

        // Summed as long so large ratios cannot overflow.
        var sumRatios = types.Sum(t => (long)t.RatioAmount);
        var elementsCount = new Dictionary<EnvTypeRatio, int>();
        // Если сумма не больше 100, количества берутся как есть
        if (sumRatios <= 100)
        {
            foreach (var type in types)
            {
                elementsCount[type] = type.RatioAmount;
            }
        }
        else
        {
            foreach (var type in types)
            {
                // Larger totals are scaled to about 100 elements. Example: 150 and 50 give 75 and
                // 25.
                var percents = (double)type.RatioAmount / sumRatios;
                var count = (int)Math.Round(percents * 100);
                // Ненулевая доля дает хотя бы один элемент
                if (count == 0 && type.RatioAmount > 0)
                {
                    count = 1;
                }
                elementsCount[type] = count;
            }
        }

        var radiusParams = new List<PointData>();
        var radiuses = new Dictionary<double, ElementId>();
        var usedRadiusKeys = new HashSet<double>();
        foreach (var type in types)
        {
            var count = elementsCount[type];
            double rad = Math.Round(type.Spacing / 2, 3);
            // Radii serve as dictionary keys, so equal spacings get bumped by 0.001 until each
            // type has a unique key. Example: two types with radius 0.5 get 0.5 and 0.501.
            while (usedRadiusKeys.Contains(rad))
            {
                rad += 0.001;
                rad = Math.Round(rad, 3);
            }
            usedRadiusKeys.Add(rad);
            radiuses[rad] = type.Type.Id;
            radiusParams.Add(new PointData
            {
                X = rad,
                Y = count,
                Z = 0.001
            });
        }
        if (!radiusParams.Any())
            return new Dictionary<ElementId, List<XYZ>>();
        // Twice the total count is passed to the generator as the number of points.
        var elemsCount = elementsCount.Values.Sum() * 2;

        // Выбор самой дальней точки
        var point = FamilesBL.GetFarPoint(doc);
        g3.Vector2d posistion = new g3.Vector2d(point.X, point.Y);

        // Размещение точек
        var spotSpiral = new PolygonPointGenerator();
        var spiralPoints = spotSpiral.Generate(radiusParams, elemsCount, posistion);

        // Распределение размещения точек по вставляемым элементам
        var result = new Dictionary<ElementId, List<XYZ>>();
        foreach (var point3 in spiralPoints)
        {
            var radKey = point3.z;
            // The point's z carries the radius key; points whose key matches no type are dropped.
            if (!radiuses.TryGetValue(radKey, out var typeId))
                continue;
            // All points take the height of the far point, not their own z.
            var pointRes = new XYZ(point3.x, point3.y, point.Z);
            if (!result.ContainsKey(typeId))
            {
                result[typeId] = new List<XYZ>();
            }
            result[typeId].Add(pointRes);
        }

        return result;
    }
}
