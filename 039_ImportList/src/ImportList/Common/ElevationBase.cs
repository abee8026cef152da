/*
 * Describes a height reference a user can pick: a named elevation tagged with its kind, plus a
 * Level when it comes from one. Get builds the full list for a document in a fixed order: project
 * base point, survey point, internal origin, then every level.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace ImportList.Common
{
    public class ElevationBase
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _Name = string.Empty;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private double _Elevation = 0;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Level _Level = null;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ElevationBaseEnum _ElevationBaseDefinition = ElevationBaseEnum.InternalOrigin;

        public ElevationBase(string name, double elevation, ElevationBaseEnum elevationBaseDefinition)
        {
            Name = name;
            Elevation = elevation;
            ElevationBaseDefinition = elevationBaseDefinition;
        }
        /// <summary>
        /// Создает экземпляр класса для уровня
        /// </summary>
        public ElevationBase(Level level )
        {
               Level = level;
             Name = level.Name;
             // Reads ProjectElevation, the same value that Get sorts levels by.
             Elevation = level.ProjectElevation;
            ElevationBaseDefinition = ElevationBaseEnum.Level;
        }

        public string Name
        {
            get => _Name;
            set => _Name = value;
        }
        public double Elevation
        {
            get => _Elevation;
            set => _Elevation = value;
        }
        public Level Level
        {
            get => _Level;
            set => _Level = value;
        }
        public ElevationBaseEnum ElevationBaseDefinition
        {
            get => _ElevationBaseDefinition;
            set => _ElevationBaseDefinition = value;
        }
        public static List<ElevationBase> Get(Document doc)
        {
            var result = new List<ElevationBase>();

            BasePoint bp = null;
            bp = BasePoint.GetProjectBasePoint(doc);
            if (bp?.IsValidObject == true)
            {
                // The base point's elevation comes from its elevation parameter, while the survey
                // point below uses the Z of its position.
                var epp = bp.get_Parameter(BuiltInParameter.BASEPOINT_ELEVATION_PARAM).AsDouble();
                result.Add(new ElevationBase(Localizer.Translate("BasePoint"), epp, ElevationBaseEnum.BasePoint));
            }
            BasePoint sp = null;
            sp = BasePoint.GetSurveyPoint(doc);
            if (sp?.IsValidObject == true)
            {
                result.Add(new ElevationBase(Localizer.Translate("SurveyPoint"), sp.Position.Z, ElevationBaseEnum.SurveyPoint));
            }

            // The internal origin is always added, with elevation 0, so the list is never empty
            // even when no base point or survey point is valid.
            var io = new ElevationBase(Localizer.Translate("InternalOrigin"), 0, ElevationBaseEnum.InternalOrigin);
            result.Add(io);

            // Levels are sorted by elevation and, on ties, by name. For example, two levels at 0
            // named L1 and A come out as A, then L1.
            var levels = new FilteredElementCollector(doc)
                          .OfClass(typeof(Level))
                          .Cast<Level>()
                          .OrderBy(x => x.ProjectElevation)
                          .ThenBy(x=>x.Name).ToList();

            levels.ForEach(x => result.Add(new ElevationBase
            (x)));

            return result;
        }
    }
}
