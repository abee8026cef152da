/*
 * Builds, once at construction, a catalog of the project document's system family types: walls,
 * floors, roofs, railings, curtain systems, ceilings from version 2022, toposolids from 2024,
 * ducts, flex ducts, pipes, flex pipes, cable trays and conduits. Each Get method collects one
 * Revit type class, groups it by FamilyName, and hands the resulting name-to-types map to
 * FillFamilyContainer. That method merges the map into typesByFamily and appends one Family
 * view-model per group to families. Both public collections are filled entirely by the constructor
 * and are complete when it returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using AfterRevit2020;
using Family = FamilyThumbnail.UI.ImageCreation.ViewModel.FamilyModels.Family;

internal sealed class FamilyTypeCatalog
{
    /// <summary>
    /// Set first in the constructor, before any Get method runs, because every collector queries
    /// it.
    /// </summary>
    private readonly Document doc = null;

    /// <summary>
    /// Major version as an integer, e.g. a VersionNumber of "2023" gives 2023, which includes
    /// ceilings but skips toposolids; int.Parse throws if the string is not a plain integer.
    /// </summary>
    private int appVersion = 0;

    /// <summary>
    /// Keyed by family name; lists accumulate across all Get calls, so a name returned by two type
    /// classes holds the types of both.
    /// </summary>
    public Dictionary<string, List<ElementType>> typesByFamily = new Dictionary<string, List<ElementType>>();

    /// <summary>
    /// Gets one entry per group per Get call, so unlike typesByFamily it is not merged by name.
    /// </summary>
    public List<Family> families = new List<Family>();

    /// <summary>
    /// Passed to the toposolid helper together with the document.
    /// </summary>
    public static readonly string ToposolidTypeKey = "Toposolid";
    public FamilyTypeCatalog(Document projectDoc)
    {
        doc = projectDoc;

        appVersion = int.Parse(projectDoc.Application.VersionNumber);

        GetWallTypes();

        GetFloorTypes();

        GetRoofTypes();

        GetRailingTypes();

        GetCurtainSystemTypes();

        // Ceiling types are gathered only for versions 2022 and later; earlier versions skip them.
        if (appVersion >= 2022)
        {
            GetCeilingTypes();
        }

        // Toposolid types are gathered only for 2024 and later, through a helper outside this
        // class instead of a collector.
        if (appVersion >= 2024)
        {
            GetToposolidTypes();
        }

        GetDuctTypes();

        GetFlexDuctTypes();

        GetPipeTypes();

        GetFlexPipeTypes();

        GetCableTrayTypes();

        GetConduitTypes();
    }
    /// <summary>
    /// Collects every WallType, groups by FamilyName and upcasts to ElementType; e.g. types W1 and
    /// W2 in family A plus W3 in family B give {A: [W1, W2], B: [W3]}. The other collector methods
    /// follow this same pattern for their own type class.
    /// </summary>
    private void GetWallTypes()
    {
        Dictionary<string, List<ElementType>> wallTypes = new FilteredElementCollector(doc)
                                                                    .OfClass(typeof(WallType))
                                                                    .Cast<WallType>()
                                                                    .GroupBy(x => x.FamilyName)
                                                                    .ToDictionary(x => x.Key, x => x.Select(y => y as ElementType).ToList());
        // The map is only a local snapshot; its contents survive through FillFamilyContainer.
        FillFamilyContainer(wallTypes);
    }
    private void GetFloorTypes()
    {
        Dictionary<string, List<ElementType>> floorTypes = new FilteredElementCollector(doc)
                                                                    .OfClass(typeof(FloorType))
                                                                    .Cast<FloorType>()
                                                                    .GroupBy(x => x.FamilyName)
                                                                    .ToDictionary(x => x.Key, x => x.Select(y => y as ElementType).ToList());

        FillFamilyContainer(floorTypes);
    }
    private void GetRoofTypes()
    {
        Dictionary<string, List<ElementType>> roofTypes = new FilteredElementCollector(doc)
                                                                   .OfClass(typeof(RoofType))
                                                                   .Cast<RoofType>()
                                                                   .GroupBy(x => x.FamilyName)
                                                                   .ToDictionary(x => x.Key, x => x.Select(y => y as ElementType).ToList());

        FillFamilyContainer(roofTypes);
    }
    private void GetRailingTypes()
    {
        Dictionary<string, List<ElementType>> railTypes = new FilteredElementCollector(doc)
                                                                   .OfClass(typeof(Autodesk.Revit.DB.Architecture.RailingType))
                                                                   .Cast<Autodesk.Revit.DB.Architecture.RailingType>()
                                                                   .GroupBy(x => x.FamilyName)
                                                                   .ToDictionary(x => x.Key, x => x.Select(y => y as ElementType).ToList());

        FillFamilyContainer(railTypes);
    }
    private void GetCurtainSystemTypes()
    {
        Dictionary<string, List<ElementType>> csTypes = new FilteredElementCollector(doc)
                                                                   .OfClass(typeof(CurtainSystemType))
                                                                   .Cast<CurtainSystemType>()
                                                                   .GroupBy(x => x.FamilyName)
                                                                   .ToDictionary(x => x.Key, x => x.Select(y => y as ElementType).ToList());

        FillFamilyContainer(csTypes);
    }
    /// <summary>
    /// Called only when appVersion is at least 2022.
    /// </summary>
    private void GetCeilingTypes()
    {
        Dictionary<string, List<ElementType>> ceilingTypes = new FilteredElementCollector(doc)
                                                                   .OfClass(typeof(CeilingType))
                                                                   .Cast<CeilingType>()
                                                                   .GroupBy(x => x.FamilyName)
                                                                   .ToDictionary(x => x.Key, x => x.Select(y => y as ElementType).ToList());

        FillFamilyContainer(ceilingTypes);
    }

    /// <summary>
    /// Receives an already grouped map in the same shape as the collector methods, so it can feed
    /// FillFamilyContainer directly.
    /// </summary>
    private void GetToposolidTypes()
    {
        Dictionary<string, List<ElementType>> csTypes = AfterRevit2020.RevitApiOverrideAfter2020.GetToposolidTypes(doc, ToposolidTypeKey);

        FillFamilyContainer(csTypes);
    }
    /// <summary>
    /// Mechanical duct types, grouped like the walls.
    /// </summary>
    private void GetDuctTypes()
    {
        Dictionary<string, List<ElementType>> DuctTypes = new FilteredElementCollector(doc)
                                                                   .OfClass(typeof(Autodesk.Revit.DB.Mechanical.DuctType))
                                                                   .Cast<Autodesk.Revit.DB.Mechanical.DuctType>()
                                                                   .GroupBy(x => x.FamilyName)
                                                                   .ToDictionary(x => x.Key, x => x.Select(y => y as ElementType).ToList());

        FillFamilyContainer(DuctTypes);
    }
    private void GetFlexDuctTypes()
    {
        Dictionary<string, List<ElementType>> flexDuctTypes = new FilteredElementCollector(doc)
                                                                   .OfClass(typeof(Autodesk.Revit.DB.Mechanical.FlexDuctType))
                                                                   .Cast<Autodesk.Revit.DB.Mechanical.FlexDuctType>()
                                                                   .GroupBy(x => x.FamilyName)
                                                                   .ToDictionary(x => x.Key, x => x.Select(y => y as ElementType).ToList());

        FillFamilyContainer(flexDuctTypes);
    }
    /// <summary>
    /// Plumbing pipe types, grouped the same way.
    /// </summary>
    private void GetPipeTypes()
    {
        Dictionary<string, List<ElementType>> pipeTypes = new FilteredElementCollector(doc)
                                                                   .OfClass(typeof(Autodesk.Revit.DB.Plumbing.PipeType))
                                                                   .Cast<Autodesk.Revit.DB.Plumbing.PipeType>()
                                                                   .GroupBy(x => x.FamilyName)
                                                                   .ToDictionary(x => x.Key, x => x.Select(y => y as ElementType).ToList());

        FillFamilyContainer(pipeTypes);
    }
    private void GetFlexPipeTypes()
    {
        Dictionary<string, List<ElementType>> flexPipeTypes = new FilteredElementCollector(doc)
                                                                   .OfClass(typeof(Autodesk.Revit.DB.Plumbing.FlexPipeType))
                                                                   .Cast<Autodesk.Revit.DB.Plumbing.FlexPipeType>()
                                                                   .GroupBy(x => x.FamilyName)
                                                                   .ToDictionary(x => x.Key, x => x.Select(y => y as ElementType).ToList());

        FillFamilyContainer(flexPipeTypes);
    }

    /// <summary>
    /// Electrical cable tray types; the local name is reused in GetConduitTypes with no shared
    /// state between them.
    /// </summary>
    private void GetCableTrayTypes()
    {
        Dictionary<string, List<ElementType>> ctTypes = new FilteredElementCollector(doc)
                                                                   .OfClass(typeof(Autodesk.Revit.DB.Electrical.CableTrayType))
                                                                   .Cast<Autodesk.Revit.DB.Electrical.CableTrayType>()
                                                                   .GroupBy(x => x.FamilyName)
                                                                   .ToDictionary(x => x.Key, x => x.Select(y => y as ElementType).ToList());

        FillFamilyContainer(ctTypes);
    }
    private void GetConduitTypes()
    {
        Dictionary<string, List<ElementType>> ctTypes = new FilteredElementCollector(doc)
                                                                   .OfClass(typeof(Autodesk.Revit.DB.Electrical.ConduitType))
                                                                   .Cast<Autodesk.Revit.DB.Electrical.ConduitType>()
                                                                   .GroupBy(x => x.FamilyName)
                                                                   .ToDictionary(x => x.Key, x => x.Select(y => y as ElementType).ToList());

        FillFamilyContainer(ctTypes);
    }

    /// <summary>
    /// Runs two passes over the same map: the first merges types into typesByFamily, the second
    /// creates Family view-models, so typesByFamily already holds the new types when families
    /// grows.
    /// </summary>
    private void FillFamilyContainer(Dictionary<string, List<ElementType>> keyValuePairs)
    {
        foreach (var key in keyValuePairs)
        {
            // Creates the list on first sight of a name so AddRange always has a target and later
            // calls extend it instead of replacing it.
            if (!typesByFamily.ContainsKey(key.Key))
            {
                typesByFamily[key.Key] = new List<ElementType>();
            }
            typesByFamily[key.Key].AddRange(key.Value);
        }

        foreach (var family in keyValuePairs)
        {
            // Name and category come from the first type of the group; groups built by GroupBy
            // always hold at least one type, so First() has an element. Id is the family name, and
            // every entry is marked as an editable adaptive system family with no FamilyDB.
            Family instance = new Family()
            {
                Name = family.Value.First().FamilyName,
                FamilyCategory = family.Value.First().Category,
                FamilyPlacementType = FamilyPlacementType.Adaptive,
                Id = family.Key,
                IsEditable = true,
                IsSystemFamily = true,
                FamilyDB = null,
            };

            // When the first type's category id equals this fixed id, the entry gets the Walls
            // category of that type's document instead.
            bool isMissingCategory = instance.FamilyCategory.Id
                    .Equals(new ElementId(-2003500));

            if (isMissingCategory)
            {
                instance.FamilyCategory = Category.GetCategory(
                    family.Value.First().Document,
                    BuiltInCategory.OST_Walls);
            }

            families.Add(instance);
        }
    }
}
