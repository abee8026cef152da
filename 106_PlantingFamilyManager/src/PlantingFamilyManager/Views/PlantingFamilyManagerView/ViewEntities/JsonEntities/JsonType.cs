/*
 * Per-type entries of a serialized planting group: JsonType holds a type id with its ratio amount,
 * ratio percent, NoOverlap and density, and JsonTypeWithName adds the type and family names.
 */
namespace PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities.JsonEntities
{
    /// <summary>
    /// Public properties over private fields, with nothing checked on read or write; the
    /// parameterless constructor lets Newtonsoft build it.
    /// </summary>
    public class JsonType
    {
        private string _typeId;
        private int _ratioAmount;
        private double _ratioPercent;
        private double _noOverlep;
        private double _density;
        public JsonType()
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
        /// <summary>The ratio as a whole percent (RatioPercent is a fraction: 0.5 is 50).</summary>
        [Newtonsoft.Json.JsonIgnore]
        public int RatioPercentInt => (int)System.Math.Round(_ratioPercent * 100);
        /// <summary>
        /// Stored in JSON under the property name NoOverlap, since Newtonsoft uses property names,
        /// not field names.
        /// </summary>
        public double NoOverlap
        {
            get => _noOverlep;
            set => _noOverlep = value;
        }
        public double Density
        {
            get => _density;
            set => _density = value;
        }
    }

    /// <summary>
    /// Has no RatioPercentInt, so the whole-percent view exists only on JsonType.
    /// </summary>
    public class JsonTypeWithName
    {
        private string _typeId;
        private string _typeName;
        private string _familyName;
        private int _ratioAmount;
        private double _ratioPercent;
        private double _noOverlep;
        private double _density;

        public JsonTypeWithName()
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
            get => _noOverlep;
            set => _noOverlep = value;
        }
        public string TypeName
        {
            get => _typeName;
            set => _typeName = value;
        }
        public string FamilyName
        {
            get => _familyName;
            set => _familyName = value;
        }

        public double Density
        {
            get => _density;
            set => _density = value;
        }
    }
}
