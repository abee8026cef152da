/*
 * Turns a toposolid type's contour settings into contour data, with one entry per enabled setting
 * item carrying its start, stop, step, kind and subcategory. Both the enabled check and the kind
 * are read through reflection by member name. Each falls back to a fixed answer when that member
 * is not found on the Revit types at run time.
 */
using System.Collections.Generic;
using System.Reflection;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.DevTools;
using UltimateTopographyEditTool.Entities.CommonToolsNS.VisualisationManagerNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.IsogypsManagerNS.IsogypsDataFactoryNS
{
    internal class ToposolidIsogypsDataFactory : IIsogypsDataFactory
    {
        public IList<IsogypsData> IsogypsData(Document document, ElementId typeId, int minElevation, int maxElevation)
        {
            var result = new List<IsogypsData>();
            // Any id that does not resolve to a toposolid type, including one for another kind of
            // element, yields an empty list.
            if (document.GetElement(typeId) is not ToposolidType selectedType)
                return new List<IsogypsData>();
            var contourSettings = selectedType.GetContourSetting();
            foreach (var contourSettingItem in contourSettings.GetContourSettingItems())
            {
                if(!GetIsEnabled(contourSettings,contourSettingItem)) continue;
                var isogypsType = GetContourItemtype(contourSettingItem);
                var isoPoint = new IsogypsData(contourSettingItem.Start,contourSettingItem.Stop,contourSettingItem.Step,
                    isogypsType,(BuiltInCategory)contourSettingItem.SubCategoryId.Value);
                var color = Category.GetCategory(document, contourSettingItem.SubCategoryId)?.LineColor;
                result.Add(isoPoint);
            }

            return result;
        }

        private IsogypsType GetContourItemtype(ContourSettingItem contourSettingItem)
        {
            // Without a public ContourType property every item counts as auxiliary. With one, 0, 1
            // and 2 map to main, intermediate and auxiliary, and any other value maps to main.
            var property = typeof(ContourSettingItem).GetProperty("ContourType", BindingFlags.Instance | BindingFlags.Public);
            if (property== null)
                return IsogypsType.Auxiliary;
            var value = (int)property.GetValue(contourSettingItem);
            switch (value)
            {
                case 0:
                    return IsogypsType.Main;
                case 1:
                    return IsogypsType.Intermediate;
                case 2:
                    return IsogypsType.Auxiliary;
                default:
                    return IsogypsType.Main;
            }
        }

        private bool GetIsEnabled(ContourSetting contourSetting, ContourSettingItem contourSettingItem)
        {
            // When IsCategoryOnAtLevel is not found, every item is treated as enabled; otherwise
            // its boolean result for this item decides.
            var method = typeof(ContourSetting).GetMethod("IsCategoryOnAtLevel", BindingFlags.Instance | BindingFlags.Public);
            if (method== null)
                return true;
            return (bool)method.Invoke(contourSetting, new object[] { contourSettingItem});
        }
    }
}
