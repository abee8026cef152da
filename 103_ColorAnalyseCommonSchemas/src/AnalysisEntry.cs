/*
 * Wraps one analysis record as a list entry. The constructor looks up the record's element in the
 * document and builds a display name from up to four parts. It also keeps the element id, the
 * analysis type and the source record for callers. The name parts are the record's type prefix,
 * the range service's schema name, the element id and the element's instance Comments parameter.
 * Empty parts are dropped before the rest are joined with spaces.
 */
using ColorAnalyseCommonSchemas.Entities.SchemaRecordsJournalNS;
using ColorAnalyseCommonSchemas.Misc;
using System.Collections.Generic;
using System.Linq;
using CommonIoCContainer = ColorAnalyseCommonSchemas.IoCContainerNS.IoCContainer;

internal sealed class AnalysisEntry
{
    private string m_Name;
    private AnalysType m_AnalysType;
    private Autodesk.Revit.DB.ElementId m_ElementId;
    private readonly AnalysisRecord m_AnalysisRecord;

    public AnalysisEntry(Autodesk.Revit.DB.Document doc, AnalysisRecord record)
    {
        // A record whose element no longer exists gets a name without the element's parts and an
        // invalid element id.
        var element = doc.GetElement(record.ColorAnalyseElementUniqueId);
        // The name is built before the element id is set, and both steps accept a null element.
        Name = GetListItemName(element, record);
        SetAnalysisType(record.AnalysType);
        SetElementId(element?.Id ?? Autodesk.Revit.DB.ElementId.InvalidElementId);
        m_AnalysisRecord = record;
    }

    public string Name
    {
        get => m_Name;
        set => m_Name = value;
    }

    public AnalysType GetAnalysisType()
    {
        return m_AnalysType;
    }
    public void SetAnalysisType(AnalysType value)
    {
        m_AnalysType = value;
    }

    public Autodesk.Revit.DB.ElementId GetElementId()
    {
        return m_ElementId;
    }

    public void SetElementId(Autodesk.Revit.DB.ElementId value)
    {
        m_ElementId = value;
    }

    public AnalysisRecord GetSourceRecord()
    {
        return m_AnalysisRecord;
    }

    public bool IsSlopeFigure()
    {
        return m_AnalysType == AnalysType.Slope;
    }

    #region PrivateHelperMethods
    /// <summary>
    /// Example: a record that is not GBS_Polish, with schema name "S1", for element 305 with empty
    /// Comments, gives the second prefix followed by "S1 305". Both prefixes end in a space, so the
    /// join leaves two spaces after the prefix.
    /// </summary>
    private string GetListItemName(Autodesk.Revit.DB.Element element, AnalysisRecord record)
    {
        var typeSufix = GetElementTypeName(record);
        var analysisType = GetAnalysTypeShortName(record);
        var elementUniqueId = GetElementUniqueId(element);
        var elementName = GetElementsCommentsParameterValue(element);

        var inputStringsArray = new List<string>{typeSufix, analysisType, elementUniqueId, elementName};
        var filteredItems = inputStringsArray.Where(item => !string.IsNullOrEmpty(item)).ToList();
        var namePrefix = string.Join(" ", filteredItems);
        return namePrefix;
    }
    private string GetElementsCommentsParameterValue(Autodesk.Revit.DB.Element element)
    {
        var paramValue = element?.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS);
        return paramValue?.AsString() ?? string.Empty;
    }

    private string GetElementUniqueId(Autodesk.Revit.DB.Element element)
    {
        // Gives the element id as text, or an empty string for a null element, so that this part
        // is filtered out of the name.
        return $@"{element?.Id}";
    }

    private string GetAnalysTypeShortName(AnalysisRecord record)
    {
        // Resolves the range service from the container on every call and asks it for the name of
        // the record's schema.
        return CommonIoCContainer.ResolveMain<IRangeService>().GetNameOfCurrentSchema(record.SchemaUniqueId);
    }

    private string GetElementTypeName(AnalysisRecord record)
    {
        if (AnalysType.GBS_Polish == record.AnalysType)
        {
            return "ΠPOTOTYΠO "; 
        }
        return "ΣΧΕΔΙΟ "; 
    }
    #endregion PrivateHelperMethods
}
