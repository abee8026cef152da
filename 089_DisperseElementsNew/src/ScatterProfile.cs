/*
 * Plain settings container serialized with Newtonsoft.Json. Each public property reads and writes
 * its own private field without checks. PlacingMethod is written as the enum name instead of its
 * number because of StringEnumConverter.
 */
using System.Collections.Generic;
using DisperseElementsNew.Common;
using DisperseElementsNew.Common.Entities.Data.Mix.SerializationClasses;
using Newtonsoft.Json;

internal class ScatterProfile
{
    /// <summary>
    /// Guid элемента-основы, относительно которого будут проставляться другие элементы произвольной группы.
    /// </summary>
    private string guidValue;

    private string name;

    private List<JsonType> types;

    private double gridSize;

    private string floorId;

    /// <summary>
    /// Текущий режим расстановки объектов во время размещения группы.
    /// </summary>
    private PlacingMethod placingMethod;
    /// <summary>
    /// The parameterless constructor lets the JSON deserializer create an instance and fill it
    /// through the setters.
    /// </summary>
    public ScatterProfile() { }

    public string GuidValue
    {
        get => this.guidValue;
        set => this.guidValue = value;
    }

    public string Name
    {
        get => this.name;
        set => this.name = value;
    }

    public double GridSize
    {
        get => this.gridSize;
        set => this.gridSize = value;
    }

    public string FloorId
    {
        get => this.floorId;
        set => this.floorId = value;
    }

    /// <summary>
    /// The getter returns the stored list itself, so changes made by callers change the profile. It
    /// is null until set.
    /// </summary>
    public List<JsonType> Types
    {
        get => this.types;
        set => this.types = value;
    }


    [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    public PlacingMethod PlacingMethod
    {
        get => this.placingMethod;
        set => this.placingMethod = value;
    }
}
