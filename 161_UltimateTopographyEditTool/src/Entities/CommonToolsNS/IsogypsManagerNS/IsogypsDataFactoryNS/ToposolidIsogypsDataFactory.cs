/*
 * Builds contour data for a toposolid type from its contour settings, with one entry per enabled
 * settings item. Each entry holds the item's start, stop, step, contour kind and subcategory. The
 * contour kind and the enabled state are read through reflection. When ContourType or IsEnabled is
 * absent from the Revit API in use, the code falls back to a default.
 */
namespace UltimateTopographyEditTool.Entities.CommonToolsNS.IsogypsManagerNS.IsogypsDataFactoryNS;

using System.Collections.Generic;
using System.Reflection;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.VisualisationManagerNS;
using UltimateTopographyEditTool.Tools;

/// <inheritdoc />
internal class ToposolidIsogypsDataFactory : IIsogypsDataFactory
{
    /// <inheritdoc />
    public IList<IsogypsData> IsogypsData(Document document, ElementId typeId, int minElevation, int maxElevation)
    {
        var isogypsData = new List<IsogypsData>();
        var toposolidType = document.GetElement(typeId) as ToposolidType;
        // An id that does not resolve to a ToposolidType yields an empty list.
        if (toposolidType == null) return new List<IsogypsData>();

        var contourSetting = toposolidType.GetContourSetting();

        foreach (var contourSettingItem in contourSetting.GetContourSettingItems())
        {
            if (!GetIsEnabled(contourSetting, contourSettingItem)) continue;

            var contourItemtype = GetContourItemtype(contourSettingItem);

            // The subcategory id's numeric value is reinterpreted directly as a BuiltInCategory
            // member.
            var subCategoryId = (BuiltInCategory)contourSettingItem.SubCategoryId.Value;

            var data = new IsogypsData(contourSettingItem.Start, contourSettingItem.Stop, contourSettingItem.Step,
                contourItemtype, subCategoryId);

            isogypsData.Add(data);
        }

        return isogypsData;
    }

    private IsogypsType GetContourItemtype(ContourSettingItem contourSettingItem)
    {
        // Without a public ContourType property, every item is treated as a secondary contour.
        var propertyInfo = typeof(ContourSettingItem).GetProperty("ContourType", BindingFlags.Public | BindingFlags.Instance);
        if (propertyInfo == null) return IsogypsType.SecondaryContour;

        // The property value is read as an int: 0 maps to base, 1 to main, 2 to secondary, and any
        // other value to base.
        switch ((int) propertyInfo.GetValue(contourSettingItem))
        {
            case 0:
                return IsogypsType.BaseContour;
            case 1:
                return IsogypsType.MainContour;
            case 2:
                return IsogypsType.SecondaryContour;
            default:
                return IsogypsType.BaseContour;
        }
    }

    private bool GetIsEnabled(ContourSetting contourSetting, ContourSettingItem contourSettingItem)
    {
        // Without a public IsEnabled method, every item counts as enabled; otherwise the method is
        // invoked with the item as its single argument.
        var methodInfo = typeof(ContourSetting).GetMethod("IsEnabled", BindingFlags.Public | BindingFlags.Instance);
        if (methodInfo == null) return true;

        return (bool) methodInfo.Invoke(contourSetting, new object[] {contourSettingItem});
    }
}
