/*
 * Decides which elements the line scatter tool accepts. The constructor builds one combined filter
 * that matches topography surfaces, ceilings, roofs, floors and stairs by class, or ramps by
 * category. PassesMarkerFilter applies that filter only after checking extensible-storage schemas,
 * and both selection-filter getters return null.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
namespace LineScatterIoC; // the line scatter tool's own classes: other parts hold global classes of the same names

internal sealed class ElementSelectionFilter : ExportFilterSource
{
    private ElementFilter m_elementFilter;
    Guid m_guid = new Guid("1a3019d0-d20e-11e7-9296-82b2251de623");
    public ElementSelectionFilter()
    {
        // Built once per instance and reused by every PassesMarkerFilter call.
        m_elementFilter = GetElementFilter();
    }

    private static IList<System.Type> typeList = new List<Type>
    { typeof(Autodesk.Revit.DB.Architecture.TopographySurface),
        typeof(Ceiling),
        typeof(RoofBase),
        typeof(Floor),
        typeof(Autodesk.Revit.DB.Architecture.Stairs)
    };

    private static IList<BuiltInCategory> catelist = new List<BuiltInCategory>
    {
        BuiltInCategory.OST_Ramps
    };

    public ElementFilter GetElementFilter()
    {
        // Each list becomes a LogicalOrFilter, and the two results are OR-ed again. For example, a
        // Floor passes through the class branch and a ramp through the category branch.
        ElementFilter typeFilter = new LogicalOrFilter(typeList.Select(x => new ElementClassFilter(x)).Cast<ElementFilter>().ToList());
        ElementFilter categoryFilter = new LogicalOrFilter(catelist.Select(x => new ElementCategoryFilter(x)).Cast<ElementFilter>().ToList());
        return new LogicalOrFilter(typeFilter,categoryFilter);
    }
    public ISelectionFilter GetSelectionFilter()
    {
        return null;
    }
    /// <summary>
    /// True only for groups and assembly instances, whatever they contain.
    /// </summary>
    public bool AllowsGroupOrAssembly(Element element)
    { 
        return element is Group || element is AssemblyInstance;
    }
    public ISelectionFilter GetReferenceFilter()
    {
        return null;
    }
    /// <summary>
    /// Returns true for every element as soon as a schema with the application GUID is loaded.
    /// Otherwise the element needs a valid entity of the SharedGuids.FirstGuid schema whose
    /// ABS_ANGLE_PARAM is not "TargetLine", and must then pass the combined filter. Any exception
    /// yields false.
    /// </summary>
    public bool PassesMarkerFilter(Element element)
    {
        var result = false;
        try
        {
            var schema = Schema.Lookup(AppIdentity.ApplicationGuid);
            if (schema != null) return true;
            var schema2 = Schema.Lookup(SharedGuids.FirstGuid);
            if (schema2 != null)
            {
                var elementEntity = element.GetEntity(schema2);
                if (RevitElementHelper.IsEntityValid(elementEntity))
                {
                    var param = elementEntity.Get<string>("ABS_ANGLE_PARAM");
                    if (!param.Equals("TargetLine")) result = m_elementFilter.PassesFilter(element);
                }
            }
        }
        catch (Exception) { }
        return result;
    }

    public bool IsPlanOrThreeDView(Document doc)
    {
        var view = doc.ActiveView;
        // ViewPlan covers every plan view type, not just floor plans.
        return (view is View3D || view is ViewPlan);
    }
}
