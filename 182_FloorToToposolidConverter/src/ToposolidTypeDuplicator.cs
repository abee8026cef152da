/*
 * Finds a toposolid type whose compound structure equals that of a given host type, or creates
 * one. Matching scans every ToposolidType in the source type's document. When none matches, the
 * first ToposolidType found is duplicated under a name that is not yet taken and given the
 * source's compound structure. The document field is set at the start of GetOrCreateToposolidType
 * and read by all the helpers.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

internal sealed class ToposolidTypeDuplicator:TypeIdResolver {
    private Document document;

    public ElementId GetOrCreateToposolidType(HostObjAttributes sourceType) {
        SetDocument(sourceType);
        return FindMatchingType(sourceType) ?? DuplicateType(sourceType);
    }


    private ElementId DuplicateType(HostObjAttributes sourceType) {
        ToposolidType templateType = GetFirstToposolidType();
        IList<string> existingNames = GetExistingTypeNames();
        string baseName = sourceType.Name;
        string uniqueName = GetUniqueName(baseName,existingNames);
        // A duplicate that is not a ToposolidType gets no structure set and yields a null id.
        var newType = templateType.Duplicate(uniqueName) as ToposolidType;
        newType?.SetCompoundStructure(sourceType.GetCompoundStructure());

        if(newType==null) {
            return null;
        }

        return newType.Id;
    }


    private IList<string> GetExistingTypeNames() {
        return new FilteredElementCollector(document).OfClass(typeof(ToposolidType)).Select(element => element.Name).ToList();
    }


    private string GetUniqueName(string baseName,IList<string> existingNames) {
        bool IsOtherName(string name) {
            return name!=baseName;
        }

        string CreateName(int index) {
            return baseName+" "+index;
        }

        bool IsFreeName(string name) {
            return !existingNames.Contains(name);
        }

        // The source name is kept as it is when no toposolid type already uses it.
        if(existingNames.All(IsOtherName)) {
            return baseName;
        }

        // Otherwise, numbered suffixes are tried from 0 upward. For example, with "Slab" and "Slab
        // 0" taken, the result is "Slab 1".
        return Enumerable.Range(0,int.MaxValue).Select<int, string>(CreateName).FirstOrDefault(IsFreeName);
    }


    private ToposolidType GetFirstToposolidType() {
        return new FilteredElementCollector(document).OfClass(typeof(ToposolidType)).Cast<ToposolidType>().FirstOrDefault();
    }


    private ElementId FindMatchingType(HostObjAttributes sourceType) {
        bool IsMatching(ToposolidType candidate) {
            return HasSameStructure(candidate,sourceType);
        }

        return new FilteredElementCollector(document).OfClass(typeof(ToposolidType)).Cast<ToposolidType>().FirstOrDefault(IsMatching)?.Id;
    }


    private bool HasSameStructure(ToposolidType candidate,HostObjAttributes sourceType) {
        CompoundStructure candidateStructure = candidate.GetCompoundStructure();
        CompoundStructure sourceStructure = sourceType.GetCompoundStructure();
        return AreEqual(candidateStructure,sourceStructure);
    }


    private bool AreEqual(CompoundStructure first,CompoundStructure second) {
        // The match is decided by CompoundStructure.IsEqual, so names are ignored and only the
        // layer structure counts.
        return first.IsEqual(second);
    }


    private void SetDocument(HostObjAttributes sourceType) {
        document = sourceType.Document;
    }
}
