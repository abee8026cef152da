/*
 * A WPF multi-binding converter that decides whether a floor can be picked for a planting group. A
 * floor is disabled when another group already holds it.
 */
using PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities.Groups;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;

namespace PlantingFamilyManager.Views.PlantingFamilyManagerView.Converters
{
    public class IsFloorEnabledConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The binding must supply the floor, then all groups, then the current group, in that
            // order.
            var currentFloor = values[0] as EnvGroupFloor;
            var allGroups = values[1] as IEnumerable<EnvPlantingGroup>;
            var currentGroup = values[2] as EnvPlantingGroup;

            // Missing or wrongly typed input leaves the floor enabled rather than blocking the
            // choice.
            if (currentFloor == null || allGroups == null || currentGroup == null)
                return true;

            // Проверяем, не "<Нет Полов>"
            if (currentFloor.IsNone)
                return true;

            // Проверяем, не выбран ли этот пол в другой группе
            bool isFloorTaken = allGroups.Any(g =>
                g != currentGroup &&
                g.GroupFloor != null &&
                g.GroupFloor == currentFloor);

            // For example, if group B already holds floor 2, then floor 2 is disabled in every
            // group except B.
            return !isFloorTaken;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
