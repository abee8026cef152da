namespace SoftscapeArea; // the tool's own global classes: other parts hold global classes of the same names
using SoftscapeArea.Entities.Groups;
using PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities; // 106's planting families and groups
using PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities.Groups;
using GroupNameLogicType = DisperseElementsNew.Common.Entities.Data.Mix.SerializationClasses.GroupNameLogicType;
using PlacingMethod = DisperseElementsNew.Common.PlacingMethod;

internal sealed class BoundarySettings
{
    public string MixGuid;
    private BoundaryStyleType borderType;
    private double borderGap;

    /// <summary>
    /// Serialized as the enum name rather than its number.
    /// </summary>
    [Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    public BoundaryStyleType BoundaryStyle { get => borderType; set => borderType = value; }
    public double BoundaryGap { get => borderGap; set => borderGap = value; }
}
