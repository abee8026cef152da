/*
 * Limits an interactive pick to assemblies and groups that carry this tool's extensible-storage
 * data. The constructor builds an OR filter over three schema GUIDs. AllowElement first accepts
 * anything with valid data under the application schema, then reads the stored Type field from the
 * rule-layout or scatter schema. References are not restricted.
 */
using System;
using System.Collections.Generic;

using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
namespace LineScatterIoC; // the line scatter tool's own classes: other parts hold global classes of the same names

internal sealed class AssemblySelectionFilter : Autodesk.Revit.UI.Selection.ISelectionFilter
{
    private Guid scatterExtensibleStorageGuid = new Guid();
    private Guid RuleLayoutExtensibleStorageGuid = new Guid();
    private Guid rainExtensibleStorageGuid = new Guid();
    public Autodesk.Revit.DB.ElementFilter assemblyFilter;
    public AssemblySelectionFilter()
    {
        scatterExtensibleStorageGuid = SharedGuids.SecondGuid;
        RuleLayoutExtensibleStorageGuid = SharedGuids.FirstGuid;
        rainExtensibleStorageGuid = AppIdentity.ApplicationGuid;

        // Passes any element that has an entity under at least one of the three schemas.
        assemblyFilter = new LogicalOrFilter(new List<ElementFilter>{
                new Autodesk.Revit.DB.ExtensibleStorage.ExtensibleStorageFilter(scatterExtensibleStorageGuid),
            new Autodesk.Revit.DB.ExtensibleStorage.ExtensibleStorageFilter(RuleLayoutExtensibleStorageGuid),
            new Autodesk.Revit.DB.ExtensibleStorage.ExtensibleStorageFilter(rainExtensibleStorageGuid)
        });
    }
    public bool AllowElement(Element element)
    {
        return IsElementAcceptable(element);
    }

    public bool AllowReference(Reference refer, XYZ point)
    {
        return true;
    }
    private bool IsElementAcceptable(Element element)
    {
        try
        {
            // Any other kind of element falls through to false.
            if (element is Autodesk.Revit.DB.AssemblyInstance || element is Autodesk.Revit.DB.Group)
            {
                Autodesk.Revit.DB.ExtensibleStorage.Schema schema;
                // An assembly or group holding valid data under the application schema passes.
                if ((schema = Autodesk.Revit.DB.ExtensibleStorage.Schema.Lookup(rainExtensibleStorageGuid))?.IsValidObject == true
                    && RevitElementHelper.IsEntityValid(element.GetEntity(schema)))
                {
                    return true;
                }
                // The rule-layout schema is tried first; the scatter schema is read only when that
                // gives no valid entity.
                Autodesk.Revit.DB.ExtensibleStorage.Entity entityScatter = null;
                if ((schema = Autodesk.Revit.DB.ExtensibleStorage.Schema.Lookup(RuleLayoutExtensibleStorageGuid))?.IsValidObject == true)
                {
                    entityScatter = element.GetEntity(schema);
                }
                if (!RevitElementHelper.IsEntityValid(entityScatter))
                {
                    if ((schema = Autodesk.Revit.DB.ExtensibleStorage.Schema.Lookup(scatterExtensibleStorageGuid))?.IsValidObject == true)
                    {
                        entityScatter = element.GetEntity(schema);
                    }
                }
                if (!RevitElementHelper.IsEntityValid(entityScatter))
                {
                    return false;
                }
                // If the field holds null, Equals throws and the catch leads to false.
                string strValue = entityScatter.Get<string>("Type");
                // An entity whose Type is not "Assembly" is accepted only if the element also
                // passes assemblyFilter; a Type of exactly "Assembly" is rejected.
                if (strValue.Equals("Assembly") == false) 
                { 
                    return assemblyFilter?.PassesFilter(element) == true; 
                }
                return false;
            }
        }
        catch (Exception)
        {
        }
        // Reached for elements that are neither assemblies nor groups, and after any exception
        // during the lookups.
        return false;
    }
}
