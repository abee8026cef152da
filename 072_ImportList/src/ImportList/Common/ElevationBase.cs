/*
 * Describes a reference height that elevations can be measured from: the project base point, the
 * survey point, the internal origin or a level. Get builds the list for a document in a fixed
 * order. Each entry keeps its name, its elevation value and an ElevationBaseEnum telling which
 * kind it is. Only level entries also carry the Level itself.
 */
using System.Collections.Generic;
using System.Linq;

namespace ImportList.Common
{
    /// <summary>
    /// ElevationBase.
    /// </summary>
    public class ElevationBase
    {
        /// <summary>
        /// Name.
        /// </summary>
        private string _name = string.Empty;

        /// <summary>
        /// Elevation.
        /// </summary>
        private double _elevation = 0;

        /// <summary>
        /// Level.
        /// </summary>
        private Autodesk.Revit.DB.Level _level = null;

        /// <summary>
        /// Elevation base definition.
        /// </summary>
        private ElevationBaseEnum _elevationBaseDefinition = ElevationBaseEnum.InternalOrigin;

        /// <summary>
        ///  Elevation base constructor.
        /// </summary>
        /// <param name="name">Name of elevation base.</param>
        /// <param name="elevation">Elevation value.</param>
        /// <param name="elevationBaseDefinition">ElevationBaseEnum.</param>
        public ElevationBase(string name, double elevation, ElevationBaseEnum elevationBaseDefinition)
        {
            // Used for the non-level bases, so Level stays null.
            this.Name = name;
            this.Elevation = elevation;
            this.ElevationBaseDefinition = elevationBaseDefinition;
        }

        /// <summary>
        ///  Elevation base constructor.
        /// </summary>
        /// <param name="level">Autodesk.Revit.DB.Level.</param>
        public ElevationBase(Autodesk.Revit.DB.Level level)
        {
            // Level entries take their name and ProjectElevation straight from the Revit level.
            this.Level = level;
            this.Name = level.Name;
            this.Elevation = level.ProjectElevation;
            this.ElevationBaseDefinition = ElevationBaseEnum.Level;
        }

        /// <summary>
        /// Name.
        /// </summary>
        public string Name
        {
            get => _name;
            set => _name = value;
        }

        /// <summary>
        /// Elevation.
        /// </summary>
        public double Elevation
        {
            get => _elevation;
            set => _elevation = value;
        }

        /// <summary>
        /// Level.
        /// </summary>
        public Autodesk.Revit.DB.Level Level
        {
            get => _level;
            set => _level = value;
        }

        /// <summary>
        /// ElevationBaseDefinition.
        /// </summary>
        public ElevationBaseEnum ElevationBaseDefinition
        {
            get => _elevationBaseDefinition;
            set => _elevationBaseDefinition = value;
        }

        /// <summary>
        /// Gets all elevation bases for project.
        /// </summary>
        /// <param name="doc">Autodesk.Revit.DB.Document.</param>
        /// <returns>List of ElevationBase.</returns>
        public static List<ElevationBase> Get(Autodesk.Revit.DB.Document doc)
        {
            // The result is ordered as project base point, survey point, internal origin, then all
            // levels. The first two are added only when Revit returns a valid point.
            var resultList = new List<ElevationBase>();

            Autodesk.Revit.DB.BasePoint projectBasePoint = null;
            projectBasePoint = Autodesk.Revit.DB.BasePoint.GetProjectBasePoint(doc);
            if (projectBasePoint?.IsValidObject ?? false)
            {
                // The project base point contributes its BASEPOINT_ELEVATION_PARAM value, while
                // the survey point below contributes the Z of its Position, so the two heights are
                // read in different ways.
                var elevation = projectBasePoint.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.BASEPOINT_ELEVATION_PARAM).AsDouble();
                // Labels for the three fixed bases are literal strings passed through
                // MultiLan.КЕ.Tr.
                resultList.Add(new ElevationBase(MultiLan.КЕ.Tr("Базовая точка"), elevation, ElevationBaseEnum.BasePoint));
            }

            Autodesk.Revit.DB.BasePoint surveyPoint = null;
            surveyPoint = Autodesk.Revit.DB.BasePoint.GetSurveyPoint(doc);
            if (surveyPoint?.IsValidObject ?? false)
                resultList.Add(new ElevationBase(MultiLan.КЕ.Tr("Место съёмки"), surveyPoint.Position.Z, ElevationBaseEnum.SurveyPoint));

            // The internal origin is added unconditionally with elevation 0, so the list is never
            // empty.
            var elevationInternalOrigin = new ElevationBase(MultiLan.КЕ.Tr("Внутреннее начало координат"), 0, ElevationBaseEnum.InternalOrigin);
            resultList.Add(elevationInternalOrigin);

            // Levels sort by ProjectElevation and then by name. For example, levels C at -3, B at
            // 0 and A at 0 come out as C, A, B.
            var levels = new Autodesk.Revit.DB.FilteredElementCollector(doc).OfClass(typeof(Autodesk.Revit.DB.Level))
                .Cast<Autodesk.Revit.DB.Level>().OrderBy(t => t.ProjectElevation).ThenBy(t => t.Name).ToList();
            levels.ForEach(l => resultList.Add(new ElevationBase(l)));
            return resultList;
        }
    }
}
