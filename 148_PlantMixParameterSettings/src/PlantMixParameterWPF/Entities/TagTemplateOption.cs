using Autodesk.Revit.DB;

namespace PlantMixParameterSettings.PlantMixParameterWPF.Entities
{
    /// <summary>
    /// Entity class for Tag template option
    /// </summary>
    public class TagTemplateOption
    {
        /// <summary> TagTemplate name </summary>
        public string Name { get; set; }
        /// <summary> Filename for tag file </summary>
        public string FileName { get; set; }
        /// <summary> Category which is permitted </summary>
        public BuiltInCategory Category { get; set; }
    }
}
