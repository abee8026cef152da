/*
 * Plain data holder pairing a display name and file name with a Revit built-in category.
 */
using Autodesk.Revit.DB;

namespace PlantMixParameterSettings.PlantMixParameterWPF.Entities
{
    public class TagTemplateOption
    {
        #region Properties
        public string Name { get; set; }

        public string FileName { get; set; }

        public BuiltInCategory Category { get; set; }

        #endregion
    }
}
