using Autodesk.Revit.DB;

namespace PlantingFamilyManager.Entities.EnvParameters
{
    /// <summary>
    /// A family's material parameter that a form's material is associated with: its name and id in
    /// the source family, and the id of the parameter made for it in the new family.
    /// </summary>
    public class EnvFamilyAssociatedMaterialParameter
    {
        public string ParameterName { get; set; }
        public ElementId Id { get; set; }
        public ElementId NewFamilyId { get; set; }
        public EnvMaterial Material { get; set; }
    }
}
