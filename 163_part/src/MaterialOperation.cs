/*
 * Prepares a set of element types whose materials may carry names already used in a parameter
 * definition document. Initialize must run first: it caches the distinct materials of each host
 * type's first compound-structure layer, the definition document's material names, and two flags
 * that IsUpdateRequired combines. RenameConflictingElements gives each clashing material the next
 * free name, and AssignDefaultMaterials fills an invalid first-layer material with the category
 * material or a shared grey stock material. Both methods change the document, and the flags are
 * not recomputed after them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Microsoft.Practices.Unity;
using Color = Autodesk.Revit.DB.Color;

namespace PlantingAreaSchedule; // the planting area schedule's own classes: other parts hold global classes of the same names

internal sealed class MaterialOperation : ITypeCopier
{
    public MaterialOperation()
    {
    }

    /// <summary>
    /// Every other member reads the fields set here, so this call comes first; the name set it
    /// builds is mutable and grows as conflicts are renamed.
    /// </summary>
    public void Initialize( Document document, ElementType[] elementTypes,
        Document projectParameterDefinitionDocument )
    {
        m_document = document;
        m_elementTypes = elementTypes;

        m_elements = GetElements( document, elementTypes );
        m_internalUsedDefinitionNames = GetNames( projectParameterDefinitionDocument );
        m_needUpdateMaterialForCompoundStructure = IsNeedToUpdateMaterialForCompoundStructure();
        m_needUpdateMaterialForElement = IsNeedUpdateMaterialForElementType( elementTypes );
    }

    private bool IsNeedToUpdateMaterialForCompoundStructure()
    {
        // True when any collected first-layer material has a name already present in the
        // definition document.
        return m_elements.Where( sub => sub is Material ).Any( IsNeedToUpdateMaterial );
    }

    private bool IsNeedUpdateMaterialForElementType( ElementType[] elementTypes )
    {
        // Looks only at layer 0, the layer AssignDefaultMaterials fills; a type whose first layer
        // has no material requires an update even if its category could supply one.
        return elementTypes
            .Where( sub => sub is HostObjAttributes )
            .Select( sub => sub as HostObjAttributes )
            .Select( sub => sub.GetCompoundStructure() )
            .Select( sub => sub.GetMaterialId( 0 ) )
            .Any( sub => sub.Equals( ElementId.InvalidElementId ) );
    }

    private Element[] GetElements( Document document, ElementType[] elementTypes )
    {
        // Distinct collapses a material shared by several types into one entry, and ids that
        // resolve to no element, such as the invalid id from GetMaterialId, are dropped.
        return elementTypes.Where( sub => sub != null )
            .SelectMany( GetElementIds )
            .Distinct()
            .Select( document.GetElement )
            .Where( sub => sub != null )
            .ToArray();
    }

    private ElementId[] GetElementIds( ElementType elementType )
    {
        if ( elementType == null )
            return Array.Empty<ElementId>();

        var hostObject = elementType as HostObjAttributes;

        if ( hostObject == null )
            return Array.Empty<ElementId>();

        var compoundStructure = hostObject.GetCompoundStructure();

        // Take(1) limits collection to the first layer, matching index 0 as checked and set
        // elsewhere in this class.
        return compoundStructure.GetLayers()
            .Take( 1 )
            .Select( sub => GetMaterialId( elementType, sub ) )
            .ToArray();
    }

    private ElementId GetMaterialId( ElementType elementType, CompoundStructureLayer layer )
    {
        var materialId = layer.MaterialId;

        if ( !materialId.Equals( ElementId.InvalidElementId ) )
            return materialId;

        // Falls back to the category's material; with none there either, yields the invalid id,
        // which GetElements then discards.
        return ( elementType.Category.Material as Element )?.Id ?? ElementId.InvalidElementId;
    }

    private HashSet<string> GetNames( Document document )
    {
        return new FilteredElementCollector( document )
            .OfClass( typeof( Material ) )
            .Select( sub => sub.Name )
            .ToHashSet();
    }

    public bool IsUpdateRequired()
    {
        return m_needUpdateMaterialForElement || m_needUpdateMaterialForCompoundStructure;
    }

    public void RenameConflictingElements()
    {
        foreach ( var element in m_elements )
        {
            if ( !m_internalUsedDefinitionNames.Contains( element.Name ) )
                continue;

            // The candidate is checked against the same set that detected the clash, e.g. with
            // "Grass" in the set a material named "Grass" becomes "Grass (0)".
            var nextAvaliableName = GetNextAvailableName( element.Name, m_internalUsedDefinitionNames );

            // Null means no free suffix was found, so the material keeps its clashing name.
            if ( nextAvaliableName == null )
                continue;

            // Adding the new name stops any later rename in this loop from being handed the same
            // candidate.
            m_internalUsedDefinitionNames.Add( nextAvaliableName );
            element.Name = nextAvaliableName;
        }
    }

    public void AssignDefaultMaterials()
    {
        foreach ( var elementType in m_elementTypes )
        {
            if ( elementType == null )
                continue;

            var hostObject = elementType as HostObjAttributes;

            if ( hostObject == null )
                continue;

            var compoundStructure = hostObject.GetCompoundStructure();

            // Only layer 0 is filled; types whose first layer already has a material are left
            // untouched.
            var materialId = compoundStructure.GetMaterialId( 0 );

            if ( !materialId.Equals( ElementId.InvalidElementId ) )
                continue;

            var material = elementType.Category.Material;

            if ( material != null )
            {
                compoundStructure.SetMaterialId( 0, material.Id );
                hostObject.SetCompoundStructure( compoundStructure );
                continue;
            }

            // Created at most once per instance and reused for every type lacking both a layer and
            // a category material.
            var extisngStockStockMaterial = GetExtisngStockStockMaterial();

            compoundStructure.SetMaterialId( 0, extisngStockStockMaterial.Id );
            hostObject.SetCompoundStructure( compoundStructure );
        }
    }

    private Material GetExtisngStockStockMaterial()
    {
        return m_stockStockMaterial ?? ( m_stockStockMaterial = CreateStockMaterial() );
    }

    private Material CreateStockMaterial()
    {
        const string stockStockMaterialName = "Existing Stock - Default Material";

        var materialNames = GetNames( m_document );
        // The name must be free in the target document and in the definition-name set, so it is
        // made unique against each in turn; if the document already holds the base name the result
        // is "Existing Stock - Default Material (0)".
        var nextName = GetNextAvailableName( stockStockMaterialName, materialNames );
        var uniqueName = GetNextAvailableName( nextName, m_internalUsedDefinitionNames );

        // Material.Create adds an element, so a transaction must be open on m_document when
        // AssignDefaultMaterials reaches this.
        var newConstructionMaterialId = Material.Create( m_document, uniqueName );
        var newConstructionMaterial = m_document.GetElement( newConstructionMaterialId ) as Material;

        // Mid grey, with the same value on all three channels.
        newConstructionMaterial.Color = new Color( 127, 127, 127 );

        return newConstructionMaterial;
    }

    private HashSet<string> GetNames()
    {
        return new FilteredElementCollector( m_document )
            .OfClass( typeof( Material ) )
            .Select( sub => sub.Name )
            .ToHashSet();
    }


    /// <summary>
    /// A fresh generator per call; it holds no state, so the result depends only on the two
    /// arguments.
    /// </summary>
    private string GetNextAvailableName( string baseName, HashSet<string> existingNames )
    {
        var uniqueNameGenerator = new UniqueNameGenerator();
        return uniqueNameGenerator.GenerateUniqueName( baseName, existingNames );
    }

    private bool IsNeedToUpdateMaterial( Element element )
    {
        return m_internalUsedDefinitionNames.Contains( element.Name );
    }

    private Element[] m_elements;
    /// <summary>
    /// Definition-document material names, plus each new name handed out by
    /// RenameConflictingElements.
    /// </summary>
    private HashSet<string> m_internalUsedDefinitionNames;
    private bool m_needUpdateMaterialForCompoundStructure;
    private bool m_needUpdateMaterialForElement;
    private ElementType[] m_elementTypes;
    /// <summary>
    /// Lazily created stock material; null until a type first needs it.
    /// </summary>
    private Material m_stockStockMaterial;
    private Document m_document;
}
