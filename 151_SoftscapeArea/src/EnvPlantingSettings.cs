namespace SoftscapeArea; // the tool's own global classes: other parts hold global classes of the same names
using System.Linq;
using SoftscapeArea.Entities.Groups;
using PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities; // 106's planting families and groups
using PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities.Groups;
using GroupNameLogicType = DisperseElementsNew.Common.Entities.Data.Mix.SerializationClasses.GroupNameLogicType;
using PlacingMethod = DisperseElementsNew.Common.PlacingMethod;

/// <summary>
/// Envelope settings data
/// </summary>
internal class EnvPlantingSettings
{
    private EnvPlantingGroup plantingGroup;
    private BoundaryStyleType boundaryStyle;
    private double boundaryGap;
    private double averageRatio;

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="envType"></param>
    /// <param name="prefBoundaryStyle"></param>
    /// <param name="prefBoundaryGap"></param>
    internal EnvPlantingSettings(EnvPlantingGroup envType, BoundaryStyleType prefBoundaryStyle, double prefBoundaryGap)
    {
        SetPlantingGroup(envType);
        SetBoundaryStyle(prefBoundaryStyle);
        SetBoundaryGap(prefBoundaryGap);
        // The ratio is cached, so it must be refreshed after the group or its types change.
        UpdateAverageRatio();
    }

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="envType"></param>
    internal EnvPlantingSettings(EnvPlantingGroup envType)
    {
        SetPlantingGroup(envType);
        UpdateAverageRatio();
    }

    /// <summary>
    /// parameterless Constructor
    /// </summary>
    internal EnvPlantingSettings()
    {
    }

    /// <summary>
    /// Planting group
    /// </summary>
    internal EnvPlantingGroup GetPlantingGroup()
    {
        return plantingGroup;
    }

    /// <summary>
    /// Planting group
    /// </summary>
    internal void SetPlantingGroup(EnvPlantingGroup envType)
    {
        plantingGroup = envType;
    }

    /// <summary>
    /// Boundary style UI
    /// </summary>
    internal BoundaryStyleType GetBoundaryStyle()
    {
        return boundaryStyle;
    }

    /// <summary>
    /// Boundary Style UI
    /// </summary>
    internal void SetBoundaryStyle(BoundaryStyleType prefBoundaryStyle)
    {
        boundaryStyle = prefBoundaryStyle;
    }

    /// <summary>
    /// Boundary Gap
    /// </summary>
    internal double GetBoundaryGap()
    {
        return boundaryGap;
    }

    /// <summary>
    /// Boundary Gap
    /// </summary>
    internal void SetBoundaryGap(double prefBoundaryGap)
    {
        boundaryGap = prefBoundaryGap;
    }

    /// <summary>
    /// Average planting type ratio
    /// </summary>
    internal double GetAverageRatio()
    {
        return averageRatio;
    }

    /// <summary>
    /// Average planting type ratio
    /// </summary>
    private void SetAverageRatio(double plantingLayerPercentage)
    {
        averageRatio = plantingLayerPercentage;
    }

    /// <summary>
    /// Clone class env values
    /// </summary>
    /// <returns></returns>
    internal EnvPlantingSettings Clone2()
    {
        // Copies the cached ratio as is instead of recomputing it from the cloned group.
        var res = new EnvPlantingSettings();
        if (GetPlantingGroup() != null)
        {
            res.SetPlantingGroup(GetPlantingGroup().Clone());
        }

        res.SetBoundaryStyle(GetBoundaryStyle());
        res.SetBoundaryGap(GetBoundaryGap());
        res.SetAverageRatio(GetAverageRatio());

        return res;
    }

    /// <summary>
    /// Clone class set env values
    /// </summary>
    /// <param name="prefBoundaryStyle"></param>
    /// <param name="pref_gap"></param>
    internal EnvPlantingSettings WithBoundary(BoundaryStyleType prefBoundaryStyle, double pref_gap)
    {
        // Copies the group but takes a new style and gap, then recomputes the ratio.
        var res = new EnvPlantingSettings();
        if (GetPlantingGroup() != null)
        {
            res.SetPlantingGroup(GetPlantingGroup().Clone());
        }

        res.SetBoundaryStyle(prefBoundaryStyle);
        res.SetBoundaryGap(pref_gap);
        res.UpdateAverageRatio();

        return res;
    }

    /// <summary>
    /// Calculate average ratio of the planting types
    /// </summary>
    internal void UpdateAverageRatio()
    {
        // A null group, null type list or empty type list gives a ratio of 0. Example: ratios 0.2
        // and 0.6 average to 0.4.
        if (GetPlantingGroup() != null && GetPlantingGroup().Types != null && GetPlantingGroup().DisplayableTypes.Any())
        {
            SetAverageRatio(GetPlantingGroup().DisplayableTypes.Average(e => e.RatioPercent / 100));
        }
        else
        {
            SetAverageRatio(0);
        }
    }

    /// <summary>
    /// Set value from Envelope settings
    /// </summary>
    /// <param name="prefs"></param>
    internal void ApplyBoundaryDescriptor(BoundaryDescriptor prefs)
    {
        // Only style and gap are taken; the group and ratio stay unchanged.
        SetBoundaryStyle(prefs.BoundaryStyle);
        SetBoundaryGap(prefs.BoundaryGap);
    }
}
