/*
 * Holds one planting group: its name, grid size, floor and schedule identifiers, and a list of
 * type ratios. Clone makes a separate copy whose ratio list holds new EnvTypeRatio objects owned
 * by the copy, not by the original, so editing the clone's ratios does not touch the source group.
 * Only the five listed ratio values are carried over to each new ratio.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Newtonsoft.Json;
using Autodesk.Revit.DB.Architecture;
using Newtonsoft.Json.Converters;
using PlantMixParameterSettings.Handlers;
using PlantMixParameterSettings.MainBL;

namespace PlantMixParameterSettings.Entities
{
    public class EnvPlantingGroup
    {
        private string _guidValue;
        private string _name;
        private List<EnvTypeRatio> _types;
        private double _gridSize;
        private string _floorId;
        private bool _createTypeSchedule;
        private string _scheduleId;
        public EnvPlantingGroup()
        {
            // Starts with an empty list so a newly built group has a non-null Types; the setter
            // itself accepts null.
            Types = new List<EnvTypeRatio>();
        }
        public string Name
        {
            get => _name;
            set => _name = value;
        }

        public List<EnvTypeRatio> Types
        {
            get => _types;
            set => _types = value;
        }

        public double GridSize
        {
            get => _gridSize;
            set => _gridSize = value;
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

        // Floor stuff
        public string FloorId
        {
            get => _floorId;
            set => _floorId = value;
	
        }

        public string GuidValue
        {
            get => _guidValue ;
            set => _guidValue = value;
        }
        public EnvPlantingGroup Clone()
        {
            var clonedGroup = new EnvPlantingGroup
            {
	            GuidValue = this.GuidValue,
                Name = this.Name,
                GridSize = this.GridSize,
                CreateTypeSchedule = this.CreateTypeSchedule,
                ScheduleId = this.ScheduleId,
	            FloorId = this.FloorId,
            };
            // Each copied ratio needs clonedGroup as its owner, which is why the list is built
            // after the object initializer instead of inside it. TypeId is copied as a reference
            // to the same ElementId object.
            clonedGroup.Types = new List<EnvTypeRatio>(this.Types.Select(t => new EnvTypeRatio(clonedGroup)
            {
                TypeId = t.TypeId,
                RatioAmount = t.RatioAmount,
                RatioPercent = t.RatioPercent,
                Spacing = t.Spacing, 
                Density = t.Density
            }));
            return clonedGroup;
        }
    }
}
