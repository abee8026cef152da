/*
 * Holds one type's share within a planting group: the type id, a whole-number ratio, a percentage,
 * spacing and density. Each setter skips a value equal to the current one, and doubles count as
 * equal within 0.000001. EditablePercent shows the percentage rounded to a whole number for
 * editing.
 */
using System;
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;
using Newtonsoft.Json;

namespace PlantMixParameterSettings.Entities
{
    public class EnvTypeRatio 
    {
        /// <summary>
        /// The owning group is set once here and cannot be changed afterwards.
        /// </summary>
        public EnvTypeRatio(EnvPlantingGroup group)
        {
            _group = group;

        }
        private readonly EnvPlantingGroup _group;
        private Document _document;
        private ElementId _typeId;
        private int _ratioAmount;
        private double _ratioPercent;
        private double _spacing;
        private double _density;

        public ElementId TypeId
        {
            get => _typeId;
            set
            {
	            // Null is ignored, so once TypeId has been set it cannot be cleared back to null.
	            if (value == null || _typeId == value)
		            return;

	            _typeId = value;
            }
        }
        public int RatioAmount
        {
            get => _ratioAmount;
            set
            {
                if (_ratioAmount == value)
                    return;

                _ratioAmount = value;
            }
        }
        public double RatioPercent
        {
            get => _ratioPercent;
            set
            {
                if (Math.Abs(_ratioPercent - value) < 0.000001)
                    return;

                _ratioPercent = value;
            }
        }
		public double EditablePercent
        {
            // Math.Round uses round-half-to-even, so 12.5 reads as 12 and 13.5 reads as 14.
            get => Math.Round((double)_ratioPercent);
            set
            {
                // The incoming value is compared with the rounded percent. Writing 33 over a
                // stored 33.4 is therefore skipped and 33.4 is kept, while writing 34 replaces the
                // stored value outright.
                var percent = Math.Round((double)_ratioPercent);
                if (Math.Abs(percent - value) < 0.000001)
                        return;

                _ratioPercent = value;
            }
        }
        public double Spacing
        {
            get => _spacing;
            set
            {
                if (Math.Abs(_spacing - value) < 0.000001)
                    return;
                
                _spacing = value;
            }
        }
        public double Density
        {
	        get => _density;
	        set
	        {
		        if (Math.Abs(_density - value) < 0.000001)
			        return;

		        _density = value;
	        }
        }
    }
}
