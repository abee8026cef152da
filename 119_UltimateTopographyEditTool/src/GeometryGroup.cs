using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using CurveDrawerNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// Группа геометрии постройки
/// </summary>
internal sealed class GeometryGroup
{
    /// <summary>
    /// Id постройки
    /// </summary>
    private readonly Autodesk.Revit.DB.ElementId id;
    /// <summary>
    /// Локальные поверхности
    /// </summary>
    private readonly IList<GeometryPreview> localServicePlanes;
    /// <summary>
    /// Формирует геометрию для центра постройки
    /// </summary>
    /// <param name="group">Геометрия</param>
    /// <param name="doc">Текущий проект</param>
    /// <param name="transform">Трансформация локальных координат в глобальные</param>
    public GeometryGroup(IGrouping<Autodesk.Revit.DB.ElementId, GeometryEntry> group, Autodesk.Revit.DB.Document doc, Transform transform)
    {
        // The group key is the element id, so each GeometryGroup holds the geometry of exactly one
        // element.
        id = group.Key;
        // Each reference is resolved, moved into global coordinates, then wrapped. Curves and
        // polylines are handled; any other geometry becomes null before it reaches
        // GeometryPreview.
        localServicePlanes = group
            .ToList()
            .Select(x => x.GetGeometryObjectFromReference())
            .Select(x => TransformGeometry(x, transform))
            .Select(x => new GeometryPreview(x, doc))
            .ToList();
    }
    /// <summary>
    /// Формирует геометрию для центра постройки
    /// </summary>
    /// <param name="group">Геометрия</param>
    /// <param name="doc">Текущий проект</param>
    /// <param name="transform">Трансформация локальных координат в глобальные</param>
    public GeometryGroup(IGrouping<Autodesk.Revit.DB.ElementId, SelectionContext> group, Autodesk.Revit.DB.Document doc, Transform transform)
    {
        id = group.Key;
    }
    /// <summary>
    /// Формирует геометрию для центра постройки
    /// </summary>
    /// <param name="group">Геометрия</param>
    /// <param name="unionOfServicePlanes">Сервисные поверхности</param>
    /// <param name="transform">Трансформация локальных координат в глобальные</param>
    /// <param name="doc">Текущий проект</param>
    public GeometryGroup(IGrouping<Autodesk.Revit.DB.ElementId, SelectionContext> group, IList<Autodesk.Revit.DB.GeometryObject> unionOfServicePlanes, Transform transform, Autodesk.Revit.DB.Document doc)
    {
        id = group.Key;
        // The id is looked up as a View. For any other element type, or a missing element, the
        // active view of the document is used instead.
        var view = doc.GetElement(GetElementId()) as Autodesk.Revit.DB.View ?? doc.ActiveView;
        // The shared planes are given unchanged. Each call here transforms its own copy, because
        // CreateTransformed and GetTransformed return new objects.
        localServicePlanes = unionOfServicePlanes
            .Select(x => TransformGeometry(x, transform))
            .Select(x => new GeometryPreview(x, doc, view))
            .ToList();
    }
    /// <summary>
    /// Id постройки Revit
    /// </summary>
    /// <returns>Id постройки Revit</returns>
    public Autodesk.Revit.DB.ElementId GetElementId()
    {
        return id;
    }
    /// <summary>
    /// Локальные сервисные поверхности постройки
    /// </summary>
    /// <returns>Список сервисных поверхностей</returns>
    public IList<GeometryPreview> GetItems()
    {
        return localServicePlanes;
    }
    /// <summary>
    /// Трансформация сервисных поверхностей изза трансформированных координат
    /// </summary>
    /// <param name="geometryObject">Сервисная поверхность</param>
    /// <param name="transform">Трансформация</param>
    /// <returns>Трансформированная сервисная поверхность</returns>
    private Autodesk.Revit.DB.GeometryObject TransformGeometry(Autodesk.Revit.DB.GeometryObject geometryObject, Autodesk.Revit.DB.Transform transform)
    {
        // Transformed copies leave the source geometry untouched, so the same geometry can feed
        // several groups.
        if(geometryObject is Autodesk.Revit.DB.Curve curve)
        {
            return curve.CreateTransformed(transform);
        }
        if (geometryObject is Autodesk.Revit.DB.PolyLine polyLine)
        {
            return polyLine.GetTransformed(transform);
        }
        // Types other than Curve and PolyLine fall through to null, and callers receive that null
        // inside the preview list.
        return null;
    }
    /// <summary>
    /// Применяет все сервисные поверхности
    /// </summary>
    public void ProcessItems()
    {
        foreach(var servicePlane in GetItems())
        {
            // Applies every preview in list order. An exception stops the loop, so the remaining
            // previews are not applied.
            servicePlane.Apply();
        }
    }
    /// <summary>
    /// Завершает обработку всех сервисных поверхностей
    /// </summary>
    public void FinalizeItems()
    {
        foreach (var servicePlane in GetItems())
        {
            // Call after ProcessItems. Each preview is finalized in the same order it was applied.
            servicePlane.ijf();
        }
    }
}
