/*
 * Multi-binding converter that decides whether a floor can be chosen for a planting group. It
 * returns true (enabled) unless some group in the supplied collection already refers to that floor
 * by Id.
 */
using PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities.Groups;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace PlantingFamilyManager.Views.PlantingFamilyManagerView.Converters
{
    /// <summary>
    /// Конвертер для определения доступности этажа
    /// </summary>
    public class IsFloorEnabledConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Bindings must supply three values in this order: the floor, the collection of
            // planting groups and the current group. A value of the wrong type becomes null here.
            var floor = values[0] as EnvGroupFloor;
            var plantingGroups = values[1] as IEnumerable<EnvPlantingGroup>;
            var plantingGroup = values[2] as EnvPlantingGroup;
            if (floor == null ||
                plantingGroups == null ||
                plantingGroup == null)
            {
                // Any missing or mistyped input leaves the floor enabled.
                return true;
            }

            // Проверяет, является ли этаж "None" или не существуют ли записи для этажа
            if (floor.IsNone)
            {
                return true;
            }
            else
            {
                // Groups with no floor representation are skipped. The current group is not
                // excluded: a floor with Id 5 is disabled as soon as any group in the collection
                // has a floor representation with Id 5.
                bool hasPlantingGroups = plantingGroups.Any(pr => pr.FloorRepresentation != null && pr.FloorRepresentation.Id == floor.Id);
                return !hasPlantingGroups;
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
