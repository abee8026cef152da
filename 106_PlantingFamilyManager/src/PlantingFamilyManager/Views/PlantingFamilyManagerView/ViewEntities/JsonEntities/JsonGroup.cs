/*
 * Plain data shapes for writing planting groups to JSON and reading them back with
 * Newtonsoft.Json; each property is a get/set over a private field with no checks. JsonGroup
 * carries a group's id, name, grid size, floor id, placing settings, schedule choice and its types
 * as JsonType entries. JsonGroupWithVersion adds RevitVersion and FloorName, carries
 * JsonTypeWithName entries and has no ScheduleId. The two enum properties in both classes are
 * written as member names rather than numbers.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities.Groups;
using System.Collections.Generic;
using PlacingMethod = DisperseElementsNew.Common.PlacingMethod;
using GroupNameLogicType = DisperseElementsNew.Common.Entities.Data.Mix.SerializationClasses.GroupNameLogicType;

namespace PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities.JsonEntities
{
    /// <summary>
    /// The constructor does no work, so a property missing from the JSON keeps its default: null
    /// for strings and Types, zero or false otherwise.
    /// </summary>
    public class JsonGroup
    {
        private string _guidValue;
        private string _name;
        private List<JsonType> _types;
        private double _gridSize;
        private string _floorId;
        private GroupNameLogicType _alignWith;
        private PlacingMethod _placingMehod;
        private bool _createTypeSchedule;
        public JsonGroup()
        {
            
        }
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
        public string FloorId
        {
            get => _floorId;
            set => _floorId = value;
        }
        public List<JsonType> Types
        {
            get => _types;
            set => _types = value;
        }
        
        /// <summary>
        /// StringEnumConverter writes the enum member's name, so stored text depends on those names
        /// staying the same, and a name with no matching member fails to read.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public GroupNameLogicType AlignWith
        {
            get => _alignWith;
            set => _alignWith = value;
        }
        [JsonConverter(typeof(StringEnumConverter))]
        public PlacingMethod PlacingMethod
        {
            get => _placingMehod;
            set => _placingMehod = value;
        }
        public bool CreateTypeSchedule
        {
            get => _createTypeSchedule;
            set => _createTypeSchedule = value;
        }
        /// <summary>
        /// ScheduleId exists only on JsonGroup, not on JsonGroupWithVersion.
        /// </summary>
        private string _scheduleId;

        public string ScheduleId
        {
            get => _scheduleId;
            set => _scheduleId = value;
        }
    }
    /// <summary>
    /// Its JSON shape differs from JsonGroup: by default Newtonsoft ignores unknown members, so
    /// reading one shape as the other silently drops ScheduleId, RevitVersion or FloorName, and the
    /// types' names.
    /// </summary>
    public class JsonGroupWithVersion
    {
        private string _revitVersion;
        private string _guidValue;
        private string _name;
        private List<JsonTypeWithName> _types;
        private double _gridSize;
        private string _floorId;
        private string _floorName;
        private GroupNameLogicType _alignWith;
        private PlacingMethod _placingMehod;
        private bool _createTypeSchedule;

        public JsonGroupWithVersion()
        {

        }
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
        public string FloorId
        {
            get => _floorId;
            set => _floorId = value;
        }
        public List<JsonTypeWithName> Types
        {
            get => _types;
            set => _types = value;
        }
        public string RevitVersion
        {
            get => _revitVersion;
            set => _revitVersion = value;
        }

        public string FloorName
        {
            get => _floorName;
            set => _floorName = value;
        }

        /// <summary>
        /// Same name-based enum writing as on JsonGroup, so the two shapes store these values
        /// alike.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public GroupNameLogicType AlignWith
        {
            get => _alignWith;
            set => _alignWith = value;
        }
        [JsonConverter(typeof(StringEnumConverter))]
        public PlacingMethod PlacingMethod
        {
            get => _placingMehod;
            set => _placingMehod = value;
        }
        public bool CreateTypeSchedule
        {
            get => _createTypeSchedule;
            set => _createTypeSchedule = value;
        }
    }
}
