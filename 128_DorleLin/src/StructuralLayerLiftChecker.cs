/*
 * Decides whether a picked element's type has a compound layer structure that allows lifting to
 * its structural layer. Init must be called first to set the host document. References into linked
 * models resolve to the element inside the link document.
 */
using System.Linq;
using Autodesk.Revit.DB;
using DorleLin.Entities.CompoundStructureManagerNS;

sealed class StructuralLayerLiftChecker : ICompoundStructureManager
{
    private Document doc;
    public StructuralLayerLiftChecker() { }

    public void Init(Document doc)
    {
        this.doc = doc;
    }

    public bool IsSuitableForStructuralLayerLift(Reference reference)
    {
        Element element = GetElement(reference);
        var ht = element.Document.GetElement(element.GetTypeId()) as HostObjAttributes;
        if (ht == null) return false;
        return IsSuitableForStructuralLayerLift(ht);
    }

    /// <summary>
    /// Qualifies only when the core does not start at index 0 and at least one layer before the
    /// core has the Structure function. The variable layer must also be absent (index below 0) or
    /// at or after the core index. Example: core at index 2 with layer 1 set to Structure gives
    /// true for variable index 3 and false for variable index 1.
    /// </summary>
    private bool IsSuitableForStructuralLayerLift(HostObjAttributes hostObjAttributes)
    {
        var structure = hostObjAttributes.GetCompoundStructure();
        int coreLayerIndex = structure.GetFirstCoreLayerIndex();
        if (coreLayerIndex == 0) return false;
        if (Enumerable.Range(0, coreLayerIndex)
            .All(layerIndex => structure.GetLayerFunction(layerIndex) !=
                               MaterialFunctionAssignment.Structure)) return false;
        int variableLayerIndex = structure.VariableLayerIndex;
        if (variableLayerIndex < 0)
            return true;
        return variableLayerIndex >= coreLayerIndex;
    }


    /// <summary>
    /// Returns the host document for a non-linked reference. Otherwise it returns the link's
    /// document, which is null when the referenced element is not a link instance or the link is
    /// unloaded.
    /// </summary>
    private Document GetSourceDocument(Reference reference)
    {
        if (reference.LinkedElementId.Equals(ElementId.InvalidElementId)) return doc;
        var rli = doc.GetElement(reference) as RevitLinkInstance;
        return rli?.GetLinkDocument();
    }

    /// <summary>
    /// A link instance is followed into its link document through LinkedElementId; any other
    /// element is returned as picked.
    /// </summary>
    private Element GetElement(Reference reference)
    {
        Element element = doc.GetElement(reference);
        if (element is RevitLinkInstance rli)
            return rli.GetLinkDocument().GetElement(reference.LinkedElementId);
        return element;
    }


}
