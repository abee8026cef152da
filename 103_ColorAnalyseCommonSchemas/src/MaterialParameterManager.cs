/*
 * Reads and writes shared parameters on Revit materials, identified by fixed GUIDs for the host
 * element id and a sort order, with values stored as strings. Init must run first so the document
 * and application are captured. SetParametersToMaterial records the unit type and calls
 * AddRangeMaterialParameter when the dictionary has no Range entry. It then writes each non-blank
 * value in Param enum order. GetHostId and GetOrder parse the stored string back into an int, with
 * fallback results when the parameter is missing or unreadable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ColorAnalyseCommonSchemas.Entities.DefaultMaterialManagerNS;
using ColorAnalyseCommonSchemas.Entities.ParametersManagerNS;
using Material = Autodesk.Revit.DB.Material;

internal sealed partial class MaterialParameterManager : IParametersManager
{
    private readonly IDefaultMaterialManager defaultMaterialManager;
    private Document doc;
    private Autodesk.Revit.ApplicationServices.Application uiApp;
    private UnitType analysType;
    
    private enum Param
    {
        Range,
        HostId,
        Order
    }

    /// <summary>
    /// Range has no fixed GUID here, so the first call to SetParametersToMaterial finds it absent
    /// and calls AddRangeMaterialParameter.
    /// </summary>
    private Dictionary<Param, Guid> paramDictionary = new Dictionary<Param, Guid>()
    {
        { Param.HostId, new Guid("2ac9aaad-d648-42cc-8527-2ef7043c6e70") }

        ,{ Param.Order, new Guid("367fa65b-82fa-4494-9e2f-afbe33299341") }
    };

    public MaterialParameterManager(IDefaultMaterialManager defaultMaterialManager)
    {
        this.defaultMaterialManager = defaultMaterialManager;
    }
    
    public void Init(UIApplication uIApplication)
    {
        doc = uIApplication.ActiveUIDocument.Document;
        uiApp = uIApplication.ActiveUIDocument.Application.Application;
    }
    
    public void SetParametersToMaterial(Material material, System.Collections.Generic.IList<string> valueStrings, ColorAnalyseCommonSchemas.Misc.AnalysType analysType)
    {
        // Every type other than Slope is treated as a length.
        this.analysType = analysType.Equals(ColorAnalyseCommonSchemas.Misc.AnalysType.Slope) ? UnitType.UT_Slope : UnitType.UT_Length;

        if (!paramDictionary.ContainsKey(Param.Range))
        {
            AddRangeMaterialParameter();
        }

        // valueStrings is indexed by enum position (0 Range, 1 HostId, 2 Order), so it needs at
        // least three entries. For example, a blank entry at index 1 leaves the host id parameter
        // untouched.
        Array paramValues = Enum.GetValues(typeof(Param));
        for (int i = 0; i < paramValues.Length; i++)
        {
            if (string.IsNullOrWhiteSpace(valueStrings[i]) == false)
            {
                SetParameterToMaterial(material, (Param)paramValues.GetValue(i), valueStrings[i]);
            }
        }
    }
    
    public ElementId GetHostId(Element element)
    {
        Parameter parameter = element.Parameters.Cast<Parameter>().FirstOrDefault(tryGetParameter);
        if (parameter == null) return ElementId.InvalidElementId;
        if (parameter.StorageType != StorageType.String) return ElementId.InvalidElementId;

        // A missing, non-string or non-numeric parameter gives InvalidElementId rather than an
        // exception.
        if (!int.TryParse(parameter.AsString(), out int idValue)) return ElementId.InvalidElementId;
        return new ElementId(idValue);
    }
    
    public int GetOrder(Element element)
    {
        Parameter parameter = element.Parameters.Cast<Parameter>().FirstOrDefault(tryGetOrderParameter);
        // int.MaxValue makes elements without a readable order sort after all ordered ones when
        // callers sort ascending.
        if (parameter == null) return int.MaxValue;
        if (parameter.StorageType != StorageType.String) return int.MaxValue;

        if (!int.TryParse(parameter.AsString(), out int idValue)) return int.MaxValue;
        return idValue;
    }
}
