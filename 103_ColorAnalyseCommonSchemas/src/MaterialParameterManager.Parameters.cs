using System.Linq;
using Autodesk.Revit.DB;
using Material = Autodesk.Revit.DB.Material;

/// <summary>
/// The shared parameters of the analysis materials, found by their GUIDs: the range's is the one the
/// default material tag family shows.
/// </summary>
internal sealed partial class MaterialParameterManager
{
    private void AddRangeMaterialParameter()
    {
        paramDictionary[Param.Range] = defaultMaterialManager.GetParamGuid(uiApp);
    }

    /// <summary>
    /// Writes the value into the material's shared parameter of that kind, when the material has it.
    /// </summary>
    private void SetParameterToMaterial(Material material, Param param, string value)
    {
        material.Parameters.Cast<Parameter>()
            .FirstOrDefault(parameter => parameter.IsShared && parameter.GUID.Equals(paramDictionary[param]))
            ?.Set(value);
    }

    private bool tryGetParameter(Parameter parameter)
    {
        return parameter.IsShared && parameter.GUID.Equals(paramDictionary[Param.HostId]);
    }

    private bool tryGetOrderParameter(Parameter parameter)
    {
        return parameter.IsShared && parameter.GUID.Equals(paramDictionary[Param.Order]);
    }
}
