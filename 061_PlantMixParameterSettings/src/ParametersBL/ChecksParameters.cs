using Autodesk.Revit.DB;

namespace PlantMixParameterSettings.ParametersBL
{
    /// <summary>
    /// Which families are scanned for parameters (those of a model category) and which parameters
    /// are offered (all but the height).
    /// </summary>
    public static class ChecksParameters
    {
        public const string Height = "Height";

        public static bool IsParameterValue(Family family)
        {
            return family.FamilyCategory != null && family.FamilyCategory.CategoryType == CategoryType.Model;
        }

        public static bool IsParameterValue(FamlParameter parameter)
        {
            return parameter.Name != Height;
        }
    }
}
