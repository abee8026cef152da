/*
 * Supplies, for each document, one toposolid type for new toposolids, created on first request and
 * then cached. SetDocument must be called first; it also clears the cache, so the next request
 * creates a fresh type in the new document. Creation duplicates the document's first ToposolidType
 * under a free name and replaces its structure with one minimum-thickness structural layer, so it
 * needs an open transaction. DeleteType removes the cached type from the document.
 */
using Autodesk.Revit.DB;
using System.Linq;

internal sealed class ToposolidTypeProvider : IToposolidTypeHolder
{
    private Document _document = null;
    private ElementId _toposolidTypeForNewToposolidId = null;

    public ToposolidTypeProvider() { }

    public void SetDocument(Document _document)
    {
        this._document = _document;
        this._toposolidTypeForNewToposolidId = null;
    }

    public ElementId GetToposolidTypeForNewToposolidId()
    {
        return this._toposolidTypeForNewToposolidId ??= CreateToposolidTypeForNewToposolidId();
    }

    private ElementId CreateToposolidTypeForNewToposolidId()
    {
        var existingToposolidTypeId = GetExistingToposolidTypeId();
        return CreateToposolidTypeForNewToposolidId(existingToposolidTypeId);
    }

    private ElementId CreateToposolidTypeForNewToposolidId(ElementId existingToposolidTypeId)
    {
        var existingToposolidType = _document.GetElement(existingToposolidTypeId) as ToposolidType;
        var toposolidTypeForNewToposolid = CreateToposolidTypeForNewToposolidId(existingToposolidType);
        // The material comes from the duplicate's layer with the lowest LayerFunction value, or is
        // InvalidElementId when the duplicate has no layers.
        var materialId = toposolidTypeForNewToposolid.GetCompoundStructure().GetLayers().OrderBy(l => l.LayerFunction).FirstOrDefault()?.MaterialId ?? ElementId.InvalidElementId;
        var compoundStructure = CompoundStructure.CreateSingleLayerCompoundStructure(MaterialFunctionAssignment.Structure, CompoundStructure.GetMinimumLayerThickness(), materialId);
        // A value of -1 marks that no layer has variable thickness.
        compoundStructure.VariableLayerIndex = -1;
        compoundStructure.EndCap = EndCapCondition.NoEndCap;
        toposolidTypeForNewToposolid.SetCompoundStructure(compoundStructure);
        return toposolidTypeForNewToposolid.Id;
    }

    private ToposolidType CreateToposolidTypeForNewToposolidId(ToposolidType existingToposolidType)
    {
        var newToposolidTypename = GetNewToposolidTypeName();
        var toposolidTypeForNewToposolid = existingToposolidType.Duplicate(newToposolidTypename) as ToposolidType;
        return toposolidTypeForNewToposolid;
    }

    private string GetNewToposolidTypeName()
    {
        var toposolidTypeNames = new FilteredElementCollector(_document).OfClass(typeof(ToposolidType)).Select(type => type.Name).ToList();
        if (!toposolidTypeNames.Any(name => name.Equals(AutodeskTypeName.FloorDefault)))
            return AutodeskTypeName.FloorDefault;

        // When the base name is taken, suffixes 0 to 99 are tried in order. If the base name and
        // the name with suffix 0 both exist, the result uses suffix 1. If all hundred exist,
        // FirstOrDefault gives null.
        var availableName = Enumerable.Range(0, 100).Select(index => $"{AutodeskTypeName.FloorDefault} {index}").FirstOrDefault(name => !toposolidTypeNames.Contains(name));
        return availableName;
    }

    private ElementId GetExistingToposolidTypeId()
    {
        var existingToposolidTypeId = new FilteredElementCollector(_document).OfClass(typeof(ToposolidType)).FirstElement().Id;
        return existingToposolidTypeId;
    }

    public void DeleteType()
    {
        _document.Delete(this._toposolidTypeForNewToposolidId);
    }
}
