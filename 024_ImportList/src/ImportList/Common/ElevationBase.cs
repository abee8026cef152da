/*
 * Describes named elevation references a user can measure from, and lists those a document offers.
 * Get returns them in a fixed order: project base point, survey point, internal origin at 0.0,
 * then every level sorted by elevation and then by name. A missing or invalid point is simply left
 * out.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace ImportList.Common
{
	public class ElevationBase
	{
		public ElevationBase(string name, double elevation, ElevationBaseEnum elevationBaseDefinition)
		{
			Name = name;
			Elevation = elevation;
			ElevationBaseDefinition = elevationBaseDefinition;
		}

		/// <summary>
		/// A level-backed entry keeps the Level and stores its ProjectElevation as the elevation.
		/// </summary>
		public ElevationBase(Level level)
		{
			Level = level;
			Name = level.Name;
			Elevation = level.ProjectElevation;
			ElevationBaseDefinition = ElevationBaseEnum.Level;
		}

		public string Name { get; set; } = string.Empty;

		public double Elevation { get; set; } = 0.0;

		public Level Level { get; set; } = null;

		public ElevationBaseEnum ElevationBaseDefinition { get; set; } = ElevationBaseEnum.InternalOrigin;

		public static List<ElevationBase> Get(Document doc)
		{
			List<ElevationBase> elevations = new List<ElevationBase>();

			BasePoint projectBasePoint = BasePoint.GetProjectBasePoint(doc);
			if (projectBasePoint?.IsValidObject ?? false)
			{
				// The base point's elevation comes from its elevation parameter, while the survey
				// point below uses its position's Z.
				double projectElevation = projectBasePoint.get_Parameter(BuiltInParameter.BASEPOINT_ELEVATION_PARAM).AsDouble();
				elevations.Add(new ElevationBase(LocalizationStrings.Localize(StringLookup.GetString(98262500)), projectElevation, ElevationBaseEnum.BasePoint));
			}

			BasePoint surveyPoint = BasePoint.GetSurveyPoint(doc);
			if (surveyPoint?.IsValidObject ?? false)
			{
				elevations.Add(new ElevationBase(LocalizationStrings.Localize(StringLookup.GetString(98262515)), surveyPoint.Position.Z, ElevationBaseEnum.SurveyPoint));
			}

			// The internal origin is always added, so the list is never empty.
			ElevationBase internalOrigin = new ElevationBase(LocalizationStrings.Localize(StringLookup.GetString(98262284)), 0.0, ElevationBaseEnum.InternalOrigin);
			elevations.Add(internalOrigin);

			List<Level> levels = new FilteredElementCollector(doc)
				.OfClass(typeof(Level))
				.Cast<Level>()
				.OrderBy(level => level.Elevation)
				.ThenBy(level => level.Name)
				.ToList();
			levels.ForEach(level => elevations.Add(new ElevationBase(level)));

			return elevations;
		}
	}
}
