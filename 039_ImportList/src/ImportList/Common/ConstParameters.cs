namespace ImportList.Common
{
    /// <summary>
    /// The names the import's views sort and group by: the family picker's family and type names
    /// (properties of EnvPlantingFamilySymbol), and the table's fourth column ("B": the table
    /// readers make the tick "*", the order "№", then "A", "B" ...).
    /// </summary>
    internal static class ConstParameters
    {
        public const string FAMILY_NAME_PARAM = "PlantingFamily.Name";

        public const string TYPE_NAME_PARAM = "Name";

        public const string FOURTH_COLUMN_NAME = "B";
    }
}
