/*
 * Maps the fixed keys 1 to 100 onto planting-area shared parameter GUIDs and resolves each to the
 * id of the matching shared parameter element in one document. Resolution happens once, in the
 * constructor, so the registry is a snapshot: a parameter added to the document afterwards stays
 * invalid here. AreParametersAvailable reports whether a leading run of keys all resolved, and
 * GetParameterId returns the stored id, which is InvalidElementId for any parameter that was not
 * found.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using PlantingAreaSchedule.Common;
using PlantingAreaSchedule.Enums;
using Line = Autodesk.Revit.DB.Line;

namespace PlantingAreaSchedule; // the planting area schedule's own classes: other parts hold global classes of the same names

internal sealed class SharedParameterRegistry
{
    /// <summary>
    /// Relies on m_parameterGuidsById being filled already; its field initializer runs before this
    /// constructor body, so the lookups below can read it.
    /// </summary>
    public SharedParameterRegistry( Document document )
    {
        // Range(1, 100) yields keys 1 through 100, exactly the keys of m_parameterGuidsById; a key
        // outside that set would make GetElementId throw KeyNotFoundException.
        m_ParameterIds = Enumerable.Range( 1, 100 )
            .ToDictionary( sub => sub, sub => GetElementId( document, sub ) );
    }

    private ElementId GetElementId( Document document, int index )
    {
        // Lookup gives null when the document holds no shared parameter with this GUID, and the
        // null-conditional turns that into InvalidElementId instead of throwing; new Guid throws
        // FormatException for a string that is not a valid GUID, which would fail the whole
        // constructor.
        return (SharedParameterElement.Lookup( document, new Guid( m_parameterGuidsById[ index ] ) ) as Element)?.Id ??
               ElementId.InvalidElementId;
    }

    /// <summary>
    /// Checks keys 1 through index, not index alone: AreParametersAvailable(5) is true only if the
    /// first five GUIDs, ComponentCode to HeightStart, all resolved. An index of 0 gives an empty
    /// range and so returns true, a negative index makes Enumerable.Range throw, and an index above
    /// 100 throws KeyNotFoundException on key 101 unless an earlier key already failed and All
    /// stopped.
    /// </summary>
    public bool AreParametersAvailable( int index )
    {
        return Enumerable.Range( 1, index ).All( IsIndexValid );
    }

    public ElementId GetParameterId( int index )
    {
        // Returns the cached id unchecked; it is InvalidElementId for an unresolved parameter, and
        // a key outside 1 to 100 throws KeyNotFoundException.
        return m_ParameterIds[ index ];
    }

    private bool IsIndexValid( int arg )
    {
        // A key counts as valid only when its lookup found an element.
        return !m_ParameterIds[ arg ].Equals( ElementId.InvalidElementId );
    }

    /// <summary>
    /// Keyed 1 to 100, filled once by the constructor and not changed afterwards.
    /// </summary>
    private Dictionary<int, ElementId> m_ParameterIds;

    /// <summary>
    /// Key order matters because AreParametersAvailable checks a prefix: the plant descriptors take
    /// keys 1 to 28, Note1 to Note68 take 29 to 96, and the mix and plant numbers and stock fields
    /// take 97 to 100. Inserting a parameter in the middle renumbers every later key and shifts
    /// what each prefix covers.
    /// </summary>
    private Dictionary<int, string> m_parameterGuidsById = new Dictionary<int, string>()
    {
        { 1, EnvPlantingAreaSharedParameterGuids.ComponentCode },
        { 2, EnvPlantingAreaSharedParameterGuids.PlantMixName },
        { 3, EnvPlantingAreaSharedParameterGuids.BotanicalName },
        { 4, EnvPlantingAreaSharedParameterGuids.CommonName },
        { 5, EnvPlantingAreaSharedParameterGuids.HeightStart },
        { 6, EnvPlantingAreaSharedParameterGuids.HeightEnd },
        { 7, EnvPlantingAreaSharedParameterGuids.SpacingStart },
        { 8, EnvPlantingAreaSharedParameterGuids.SpacingEnd },
        { 9, EnvPlantingAreaSharedParameterGuids.PlantType },
        { 10, EnvPlantingAreaSharedParameterGuids.Gradings },
        { 11, EnvPlantingAreaSharedParameterGuids.FormLiner },
        { 12, EnvPlantingAreaSharedParameterGuids.TrunksMin },
        { 13, EnvPlantingAreaSharedParameterGuids.TrunksMax },
        { 14, EnvPlantingAreaSharedParameterGuids.SpreadStart },
        { 15, EnvPlantingAreaSharedParameterGuids.SpreadEnd },
        { 16, EnvPlantingAreaSharedParameterGuids.RootStockStart },
        { 17, EnvPlantingAreaSharedParameterGuids.RootStockEnd },
        { 18, EnvPlantingAreaSharedParameterGuids.NumberSides },
        { 19, EnvPlantingAreaSharedParameterGuids.Variations },
        { 20, EnvPlantingAreaSharedParameterGuids.Mature },
        { 21, EnvPlantingAreaSharedParameterGuids.OutlineFill },
        { 22, EnvPlantingAreaSharedParameterGuids.OutlineColour },
        { 23, EnvPlantingAreaSharedParameterGuids.LineColours },
        { 24, EnvPlantingAreaSharedParameterGuids.MixPattern },
        { 25, EnvPlantingAreaSharedParameterGuids.KeyPlan },
        { 26, EnvPlantingAreaSharedParameterGuids.ThumbNailFamily },
        { 27, EnvPlantingAreaSharedParameterGuids.ThumbnailType },
        { 28, EnvPlantingAreaSharedParameterGuids.ExtraNote },
        { 29, EnvPlantingAreaSharedParameterGuids.Note1 },
        { 30, EnvPlantingAreaSharedParameterGuids.Note2 },
        { 31, EnvPlantingAreaSharedParameterGuids.Note3 },
        { 32, EnvPlantingAreaSharedParameterGuids.Note4 },
        { 33, EnvPlantingAreaSharedParameterGuids.Note5 },
        { 34, EnvPlantingAreaSharedParameterGuids.Note6 },
        { 35, EnvPlantingAreaSharedParameterGuids.Note7 },
        { 36, EnvPlantingAreaSharedParameterGuids.Note8 },
        { 37, EnvPlantingAreaSharedParameterGuids.Note9 },
        { 38, EnvPlantingAreaSharedParameterGuids.Note10 },
        { 39, EnvPlantingAreaSharedParameterGuids.Note11 },
        { 40, EnvPlantingAreaSharedParameterGuids.Note12 },
        { 41, EnvPlantingAreaSharedParameterGuids.Note13 },
        { 42, EnvPlantingAreaSharedParameterGuids.Note14 },
        { 43, EnvPlantingAreaSharedParameterGuids.Note15 },
        { 44, EnvPlantingAreaSharedParameterGuids.Note16 },
        { 45, EnvPlantingAreaSharedParameterGuids.Note17 },
        { 46, EnvPlantingAreaSharedParameterGuids.Note18 },
        { 47, EnvPlantingAreaSharedParameterGuids.Note19 },
        { 48, EnvPlantingAreaSharedParameterGuids.Note20 },
        { 49, EnvPlantingAreaSharedParameterGuids.Note21 },
        { 50, EnvPlantingAreaSharedParameterGuids.Note22 },
        { 51, EnvPlantingAreaSharedParameterGuids.Note23 },
        { 52, EnvPlantingAreaSharedParameterGuids.Note24 },
        { 53, EnvPlantingAreaSharedParameterGuids.Note25 },
        { 54, EnvPlantingAreaSharedParameterGuids.Note26 },
        { 55, EnvPlantingAreaSharedParameterGuids.Note27 },
        { 56, EnvPlantingAreaSharedParameterGuids.Note28 },
        { 57, EnvPlantingAreaSharedParameterGuids.Note29 },
        { 58, EnvPlantingAreaSharedParameterGuids.Note30 },
        { 59, EnvPlantingAreaSharedParameterGuids.Note31 },
        { 60, EnvPlantingAreaSharedParameterGuids.Note32 },
        { 61, EnvPlantingAreaSharedParameterGuids.Note33 },
        { 62, EnvPlantingAreaSharedParameterGuids.Note34 },
        { 63, EnvPlantingAreaSharedParameterGuids.Note35 },
        { 64, EnvPlantingAreaSharedParameterGuids.Note36 },
        { 65, EnvPlantingAreaSharedParameterGuids.Note37 },
        { 66, EnvPlantingAreaSharedParameterGuids.Note38 },
        { 67, EnvPlantingAreaSharedParameterGuids.Note39 },
        { 68, EnvPlantingAreaSharedParameterGuids.Note40 },
        { 69, EnvPlantingAreaSharedParameterGuids.Note41 },
        { 70, EnvPlantingAreaSharedParameterGuids.Note42 },
        { 71, EnvPlantingAreaSharedParameterGuids.Note43 },
        { 72, EnvPlantingAreaSharedParameterGuids.Note44 },
        { 73, EnvPlantingAreaSharedParameterGuids.Note45 },
        { 74, EnvPlantingAreaSharedParameterGuids.Note46 },
        { 75, EnvPlantingAreaSharedParameterGuids.Note47 },
        { 76, EnvPlantingAreaSharedParameterGuids.Note48 },
        { 77, EnvPlantingAreaSharedParameterGuids.Note49 },
        { 78, EnvPlantingAreaSharedParameterGuids.Note50 },
        { 79, EnvPlantingAreaSharedParameterGuids.Note51 },
        { 80, EnvPlantingAreaSharedParameterGuids.Note52 },
        { 81, EnvPlantingAreaSharedParameterGuids.Note53 },
        { 82, EnvPlantingAreaSharedParameterGuids.Note54 },
        { 83, EnvPlantingAreaSharedParameterGuids.Note55 },
        { 84, EnvPlantingAreaSharedParameterGuids.Note56 },
        { 85, EnvPlantingAreaSharedParameterGuids.Note57 },
        { 86, EnvPlantingAreaSharedParameterGuids.Note58 },
        { 87, EnvPlantingAreaSharedParameterGuids.Note59 },
        { 88, EnvPlantingAreaSharedParameterGuids.Note60 },
        { 89, EnvPlantingAreaSharedParameterGuids.Note61 },
        { 90, EnvPlantingAreaSharedParameterGuids.Note62 },
        { 91, EnvPlantingAreaSharedParameterGuids.Note63 },
        { 92, EnvPlantingAreaSharedParameterGuids.Note64 },
        { 93, EnvPlantingAreaSharedParameterGuids.Note65 },
        { 94, EnvPlantingAreaSharedParameterGuids.Note66 },
        { 95, EnvPlantingAreaSharedParameterGuids.Note67 },
        { 96, EnvPlantingAreaSharedParameterGuids.Note68 },
        { 97, EnvPlantingAreaSharedParameterGuids.PlantMixNum },
        { 98, EnvPlantingAreaSharedParameterGuids.PlantNum },
        { 99, EnvPlantingAreaSharedParameterGuids.StockContainer },
        { 100, EnvPlantingAreaSharedParameterGuids.StockOptions }
    };
}
