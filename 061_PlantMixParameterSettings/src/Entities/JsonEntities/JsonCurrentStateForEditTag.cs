/*
 * Plain data shapes for the JSON strings kept in the storage fields: edit-tag state, mix tags,
 * planting mix parameters, groups and their types. They hold no logic; Newtonsoft.Json builds them
 * with the parameterless constructors and fills them through the public setters. JsonGroup carries
 * the same group values as EnvPlantingGroup, with ids as strings, and adds alignment and
 * placing-method enums that are written by name rather than by number. JsonType carries TypeId as
 * a string, and it has a NoOverlap value but no Spacing.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using DisperseElementsNew.Common;
using DisperseElementsNew.Common.Entities.Data.Mix.SerializationClasses;
using PlantMixParameterSettings.Common;

namespace PlantMixParameterSettings.Entities.JsonEntities
{
	/// <summary>
	/// Combines the fields of JsonPlantingMixParameter and JsonMixTag in one object. The lists stay
	/// null until set, so JSON that lacks Attributes or Types leaves them null.
	/// </summary>
	public class JsonCurrentStateForEditTag
	{
		private List<string> _attributes;
		private List<string> _types;
		private string _separator;
		private string _tagFamily;
		private string _tagSymbol;
		
		public JsonCurrentStateForEditTag()
		{
		}
		
		public List<string> Attributes
		{
			get => _attributes;
			set => _attributes = value;
		}
		public List<string> Types
		{
			get => _types;
			set => _types = value;
		}
		public string Separator
		{
			get => _separator;
			set => _separator = value;
		}
		public string TagFamily
		{
			get => _tagFamily;
			set => _tagFamily = value;
		}
		public string TagSymbol
		{
			get => _tagSymbol;
			set => _tagSymbol = value;
		}
		
	}
	
	
	
	/// <summary>
	/// Types stays null unless set, unlike EnvPlantingGroup, which starts with an empty list.
	/// </summary>
	public class JsonGroup
	{
		private string _guidValue;
		private string _name;
		private List<JsonType> _types;
		private double _gridSize;
		private string _floorId;
		private GroupNameLogicType _alignWith;
		private PlacingMethod _placingMethod;
		private bool _createTypeSchedule;
		private string _scheduleId;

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
		/// StringEnumConverter writes the member name, so renaming a GroupNameLogicType member
		/// stops older stored JSON from reading; numeric values in JSON are still accepted on read.
		/// </summary>
		[JsonConverter(typeof(StringEnumConverter))]
		public GroupNameLogicType AlignWith
		{
			get => _alignWith;
			set => _alignWith = value;
		}
		/// <summary>
		/// PlacingMethod is converted by name in the same way, with the same effect on renamed
		/// members.
		/// </summary>
		[JsonConverter(typeof(StringEnumConverter))]
		public PlacingMethod PlacingMethod
		{
			get => _placingMethod;
			set => _placingMethod = value;
		}
		public bool CreateTypeSchedule
		{
			get => _createTypeSchedule;
			set => _createTypeSchedule = value;
		}
		public string ScheduleId
		{
			get => _scheduleId;
			set => _scheduleId = value;
		}
	}
    public class JsonMixTag
    {
        private string _tagFamily;
        private string _tagSymbol;

        public JsonMixTag()
        {
        }
        public string TagFamily
        {
            get => _tagFamily;
            set => _tagFamily = value;
        }
        public string TagSymbol
        {
            get => _tagSymbol;
            set => _tagSymbol = value;
        }
    }
	/// <summary>
	/// Attributes and Types start null and stay null if the JSON omits them.
	/// </summary>
	public class JsonPlantingMixParameter
    {
	    private List<string> _attributes;
	    private List<string> _types;
        private string _separator;

        public JsonPlantingMixParameter()
        {
        }
        public List<string> Attributes
        {
            get => _attributes;
            set => _attributes = value;
        }
        public List<string> Types
        {
            get => _types;
            set => _types = value;
        }
        
        public string Separator
        {
            get => _separator;
            set => _separator = value;
        }

    }
    /// <summary>
    /// TypeId is kept as text here rather than as an ElementId.
    /// </summary>
    public class JsonType
    {
        private string _typeId;
        private int _ratioAmount;
        private double _ratioPercent;
        private double _noOverlap;
        private double _density;
        public JsonType ()
        {
        }

        public string TypeId
        {
            get => _typeId;
            set => _typeId = value;
        }
        public int RatioAmount
        {
            get => _ratioAmount;
            set => _ratioAmount = value;
        }
        public double RatioPercent
        {
            get => _ratioPercent;
            set => _ratioPercent = value;
        }
        public double NoOverlap
        {
            get => _noOverlap;
            set => _noOverlap = value;
        }
        public double Density
        {
	        get => _density;
	        set => _density = value;
        }
    }
}
