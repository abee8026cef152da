namespace SoftscapeArea; // the tool's own global classes: other parts hold global classes of the same names
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using SoftscapeArea.Entities.Groups;
using PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities; // 106's planting families and groups
using PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities.Groups;
using GroupNameLogicType = DisperseElementsNew.Common.Entities.Data.Mix.SerializationClasses.GroupNameLogicType;
using PlacingMethod = DisperseElementsNew.Common.PlacingMethod;

/// <summary>
/// Описатель группы в массовке.
/// </summary>
internal class GroupDefinition
{
    /// <summary>
    /// Id группы.
    /// </summary>
    private string _guidValue;

    /// <summary>
    /// Имя группы.
    /// </summary>
    private string _name;

    /// <summary>
    /// Типирование.
    /// </summary>
    private List<GroupTypeEntry> _types;

    /// <summary>
    /// Размер ячейки сетки.
    /// </summary>
    private double _gridSize;

    /// <summary>
    /// Тип сетки.
    /// </summary>
    private bool _isTriangularGrid;

    /// <summary>
    /// Id массовки, к которой привязана.
    /// </summary>
    private string _floorId;

    /// <summary>
    /// Группировать по типу.
    /// </summary>
    private GroupNameLogicType _alignWith;

    /// <summary>
    /// Вариант заполнения сегментов.
    /// </summary>
    private PlacingMethod _placingMethod;

    /// <summary>
    /// Чекбокс для создания спецификации по типам для отдельной группы.
    /// </summary>
    private bool _createScheduleOnTypes;

    /// <summary>
    /// Id спецификации.
    /// </summary>
    private string _scheduleId;

    /// <summary>
    /// The id is kept as a string so it round-trips through JSON without a custom converter.
    /// </summary>
    public string GuidValue
    {
        get => _guidValue;
        set => _guidValue = value;
    }

    public string Name
    {
        get => _name;
        set => _name = value;
    }

    public double GridSize
    {
        get => _gridSize;
        set => _gridSize = value;
    }

    public bool IsTriangularGrid
    {
        get => _isTriangularGrid;
        set => _isTriangularGrid = value;
    }

    public string FloorId
    {
        get => _floorId;
        set => _floorId = value;
    }

    /// <summary>
    /// Types stays null when the JSON omits it, so callers must handle null as well as an empty
    /// list.
    /// </summary>
    public List<GroupTypeEntry> Types
    {
        get => _types;
        set => _types = value;
    }

    /// <summary>
    /// The value is written as the enum member name, not its number. Renaming a member breaks
    /// stored JSON, while reordering members does not.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public GroupNameLogicType AlignWith
    {
        get => _alignWith;
        set => _alignWith = value;
    }

    /// <summary>
    /// This also stores a name, so PlacingMethod members must keep their names for saved groups to
    /// load.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public PlacingMethod PlacingMethod
    {
        get => _placingMethod;
        set => _placingMethod = value;
    }

    /// <summary>
    /// JSON keys come from the property names, not the field names. Renaming this property changes
    /// the stored key and old data no longer maps to it.
    /// </summary>
    public bool CreateTypeSchedule
    {
        get => _createScheduleOnTypes;
        set => _createScheduleOnTypes = value;
    }

    /// <summary>
    /// The schedule id is stored as text, so the JSON does not depend on a Revit ElementId type.
    /// </summary>
    public string ScheduleId
    {
        get => _scheduleId;
        set => _scheduleId = value;
    }
}
