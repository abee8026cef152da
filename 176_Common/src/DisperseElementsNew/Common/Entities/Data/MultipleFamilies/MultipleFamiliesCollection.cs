/*
 * Container for the family types used by one scatter, the planting group it is linked to, and
 * whether it follows that group automatically. Serialize and Deserialize convert it to and from
 * compact JSON, returning an empty string or null instead of throwing. Setters raise
 * PropertyChanged and turn null strings and lists into empty ones.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;
using Newtonsoft.Json;

namespace DisperseElementsNew.Common.Entities.Data.MultipleFamilies;

[Serializable]
public class MultipleFamiliesCollection : INotifyPropertyChanged
{
    private List<MultipleFamiliesElement> _elements = new List<MultipleFamiliesElement>();
    private string _plantingGroupGuid = string.Empty;
    /// <summary>
    /// Defaults to true, so JSON without this key yields a collection that follows its planting
    /// group.
    /// </summary>
    private bool _automaticallyUpdateByPlantingGroup = true;
    private bool _isMultipleFamilies = false;

    public MultipleFamiliesCollection()
    {
    }

    public MultipleFamiliesCollection(IEnumerable<MultipleFamiliesElement> elements,
        bool isMultipleFamilies, string plantingGroupGuid,
        bool automaticallyUpdateByPlantingGroup)
    {
        // Copies the sequence into a new list, and sets the fields directly, so construction
        // raises no PropertyChanged.
        _elements = new List<MultipleFamiliesElement>(elements);
        _isMultipleFamilies = isMultipleFamilies;
        _plantingGroupGuid = plantingGroupGuid;
        _automaticallyUpdateByPlantingGroup = automaticallyUpdateByPlantingGroup;
    }

    [JsonProperty("elements")]
    public List<MultipleFamiliesElement> Elements
    {
        // Returns the live list, so adding or removing items raises no notification; only
        // assigning a new list does.
        get => _elements;
        set
        {
            _elements = value ?? new List<MultipleFamiliesElement>();
            OnPropertyChanged();
        }
    }

    [JsonProperty("plantingGroupGuid")]
    public string PlantingGroupGuid
    {
        get => _plantingGroupGuid;
        set
        {
            _plantingGroupGuid = value ?? string.Empty;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// The JSON key keeps its capital A, and changing it changes which stored JSON maps to this
    /// flag.
    /// </summary>
    [JsonProperty("AutomaticallyUpdateByPlantingGroup")]
    public bool AutomaticallyUpdateByPlantingGroup
    {
        get => _automaticallyUpdateByPlantingGroup;
        set
        {
            _automaticallyUpdateByPlantingGroup = value;
            OnPropertyChanged();
        }
    }

    [JsonProperty("isMultipleFamilies")]
    public bool IsMultipleFamilies
    {
        get => _isMultipleFamilies;
        set
        {
            _isMultipleFamilies = value;
            OnPropertyChanged();
        }
    }

    public string Serialize()
    {
        try
        {
            return JsonConvert.SerializeObject(this, Formatting.None);
        }
        catch (Exception)
        {
            return string.Empty;
        }
    }

    public static MultipleFamiliesCollection Deserialize(string json)
    {
        try
        {
            // Newtonsoft uses the parameterless constructor and the setters, so a key missing from
            // the JSON keeps that field's default.
            return JsonConvert.DeserializeObject<MultipleFamiliesCollection>(json);
        }
        catch (Exception)
        {
            return null;
        }
    }

    public event PropertyChangedEventHandler PropertyChanged;

    protected virtual void OnPropertyChanged(
        [CallerMemberName] string propertyName = null)
    {
        PropertyChanged?.Invoke(this,
            new PropertyChangedEventArgs(propertyName));
    }
}
