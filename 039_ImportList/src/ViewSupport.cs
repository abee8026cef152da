/*
 * Extension helpers for Revit views and points. They decide which view types count as usable, pick
 * a fallback view when the active one is not usable, read the base point elevation and drop points
 * that share a rounded X/Y position.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using System;
using System.Linq;
using ImportList.Common;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB.Events;

internal static class ViewSupport
{
    /// <summary>
    /// View types accepted by IsSupportedView; any other type, such as schedules, is treated as
    /// unusable.
    /// </summary>
    private static readonly HashSet<ViewType> ValidViewTypes = new HashSet<ViewType>
    {
        ViewType.ThreeD, ViewType.FloorPlan, ViewType.Section, ViewType.CeilingPlan, ViewType.AreaPlan,
        ViewType.Elevation, ViewType.Legend, ViewType.DraftingView, ViewType.EngineeringPlan, ViewType.Detail,
        ViewType.Walkthrough
    };

    /// <summary>
    /// Maps each accepted type to its index in the set's enumeration, which GetDefaultView uses as
    /// a priority, lowest first.
    /// </summary>
    private static readonly Dictionary<ViewType, int> OrderNumberOfViewTypes =
        ValidViewTypes.Select((VT, VT_ID) => new { VT, VT_ID })
            .ToDictionary(ob => ob.VT, ob => ob.VT_ID);

    /// <summary>
    /// Убрать выделенные элементы на одинаковом расстоянии по X и Y
    /// </summary>
    /// <param name="coordinateArray"></param>
    /// <param name="accuracyNumber"></param>
    /// <returns></returns>
    public static List<XYZ> DistinctByPlanarPosition(this IEnumerable<XYZ> coordinateArray, int accuracyNumber)
    {
        // Sorted by X descending, then Y and Z ascending, and the first point for each rounded
        // (X,Y) pair is kept. With accuracy 2, (1.004,2,5) and (1.001,2,3) both round to
        // (1.0,2.0), and only the one with the larger X stays. The result follows the sorted
        // order, not the input order.
        var clearCoordinates = coordinateArray.OrderByDescending(item => item.X).ThenBy(item => item.Y).ThenBy(item => item.Z)
            .ToList();
        var expansVariability = new HashSet<(double, double)>();
        var result = new List<XYZ>();
        foreach (var item in clearCoordinates)
        {
            var tx = ((Math.Round(item.X, accuracyNumber), (Math.Round(item.Y, accuracyNumber))));
            var addResult = expansVariability.Add(tx);
            if (addResult)
            {
                result.Add(item);
            }
        }

        return result;
    }

    /// <summary>
    /// Получить высотную отметку базовой точки
    /// </summary>
    /// <param name="basePoint"></param>
    /// <returns></returns>
    public static double GetElevation(this BasePoint basePoint)
    {
        // Reads BASEPOINT_ELEVATION_PARAM as a double in internal units.
        return basePoint.get_Parameter(BuiltInParameter.BASEPOINT_ELEVATION_PARAM).AsDouble();
    }

    /// <summary>
    /// Определить, что переданное представление подходит для наших инструментов
    /// </summary>
    /// <param name="view"></param>
    /// <returns></returns>
    public static bool IsSupportedView(this View view)
    {
        if (view?.IsValidObject != true || view.IsTemplate ||view.IsTemplate)
        {
            return false;
        }

        return ValidViewTypes.Contains(view.ViewType);
    }

    public static View GetDefaultView(this UIDocument uiDocument)
    {
        if (uiDocument?.IsValidObject != true)
        {
            return null;
        }

        // Prefers the first open UI view that is supported. Only when none is found does it search
        // every view in the document, ordered by type priority. It can still return null.
        var temp  = uiDocument.GetOpenUIViews()
                 .Select(v => uiDocument.Document.GetElement(v.ViewId) as View)
                 .Where(v => v.IsSupportedView())
                 .FirstOrDefault() 
                 ?? new FilteredElementCollector(uiDocument.Document)
                 .OfClass(typeof(View)).Cast<View>()
                 .Where(v => v.IsSupportedView())
                 .OrderBy(v => OrderNumberOfViewTypes[v.ViewType])
                 .FirstOrDefault();
        return temp;
    }

    /// <summary>
    /// Сделать активным первый попавшийся вид, который мы можем использовать
    /// </summary>
    /// <param name="uiDoc"></param>
    public static void ResetActiveView(this UIDocument uiDoc)
    {
        try
        {
            if (uiDoc?.IsValidObject != true)
            {
                return;
            }

            // Switches only when the active graphical view is missing or unsupported, so a usable
            // active view is kept.
            if (uiDoc?.ActiveGraphicalView?.IsSupportedView() != true)
            {
                uiDoc.ActiveView = GetDefaultView(uiDoc);
            }
        }
        catch (Exception exception)
        {
            // метод проверяет состояние сущностей, ошибок быть тут не должно, потому перехватим любую
        }
    }
}
