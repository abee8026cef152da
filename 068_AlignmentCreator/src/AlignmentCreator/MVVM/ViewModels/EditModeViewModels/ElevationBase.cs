/*
 * Builds the list of named elevation references for a Revit document. The order is the project
 * base point entry, the survey point entry (when a shared base point exists), a fixed internal
 * zero, then every level sorted by project elevation and then name. Each entry pairs a display
 * name with an elevation in the document's internal units.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;

namespace AlignmentCreator.MVVM.ViewModels.EditModeViewModels
{
    public class ElevationBase
    {
        private string _name = string.Empty;
        private double _elevation = 0;

        public ElevationBase(string name, double elevation)
        {
            Name = name;
            Elevation = elevation;
        }

        /// <summary>
        /// A level's elevation is its ProjectElevation, measured relative to the project base
        /// point.
        /// </summary>
        public ElevationBase(Level level) 
        {
            Name = level.Name;
            Elevation = level.ProjectElevation;
        }

        public string Name 
        { 
            get { return _name; } 
            set { _name = value; } 
        }
        public double Elevation 
        { 
            get { return _elevation; } 
            set { _elevation = value; } 
        }

        public static List<ElevationBase> Get(Document doc)
        {
            List<ElevationBase> result = new List<ElevationBase>();

            // Add the values from the project base point
            if (new FilteredElementCollector(doc).WherePasses(new ElementCategoryFilter(BuiltInCategory.OST_ProjectBasePoint)).OfType<BasePoint>().First() != null)
            {
                // The project zero entry uses the Z coordinate of the project base point's
                // position.
                double fakeElevation = BasePoint.GetProjectBasePoint(doc).Position.Z;
                ElevationBase projectZeroElevation = new ElevationBase(LocalizationHelper.GetString("MVVM_ViewModels_EditModeViewModels_ProjectZero"), fakeElevation);

                result.Add(projectZeroElevation);
            }

            // Add the values from the surveyPoint
            BasePoint surveyPoint = new FilteredElementCollector(doc).OfClass(typeof(BasePoint)).Cast<BasePoint>().FirstOrDefault(a => a.IsShared == true);
            if (surveyPoint != null)
            {
                // General height + difference between the project zero and the survey zero
                double sharedElevation = surveyPoint.Position.Z - surveyPoint.get_Parameter(BuiltInParameter.BASEPOINT_ELEVATION_PARAM).AsDouble();
                ElevationBase surveyElevation = new ElevationBase(LocalizationHelper.GetString("MVVM_ViewModels_EditModeViewModels_AbsoluteZero"), sharedElevation);

                result.Add(surveyElevation);
            }

            // Always present, at elevation 0.
            ElevationBase internalElevation = new ElevationBase(LocalizationHelper.GetString("MVVM_ViewModels_EditModeViewModels_InternalZero"), 0);
            result.Add(internalElevation);

            // Add elevation levels
            List<Level> levelsInDoc = new FilteredElementCollector(doc).OfClass(typeof(Level)).Cast<Level>().OrderBy(a => a.ProjectElevation).ThenBy(a => a.Name).ToList();

            // Each level is wrapped in LevelElevationBase rather than a plain ElevationBase.
            levelsInDoc.ForEach(a => result.Add(new LevelElevationBase(a)));

            return result;
        }
    }
}
