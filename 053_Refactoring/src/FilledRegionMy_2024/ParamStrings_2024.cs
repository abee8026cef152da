namespace FilledRegionMy_2024
{
    /// <summary>
    /// The fixed names that the terrain library compares with: the category names of the adjacent
    /// surfaces searched in linked models, and the elevation bases that are no level.
    /// </summary>
    public static class ParamStrings_2024
    {
        public const string ElBaseElBase_MeterOverSeaLevelEa = "MeterOverSeaLevel";
        public const string ElBaseProjectBasePointElevationEa = "ProjectBasePointElevation";
        public const string ElBaseSurveyPointElevationEa = "SurveyPointElevation";
        public const string FloorEa = "Floors";
        public const string HardscapesEa = "Hardscape";
        public const string RampEa = "Ramps";
        public const string RoadsEa = "Roads";
        public const string RoofEa = "Roofs";
        public const string StairsEa = "Stairs";
        public const string ToposolidEa = "Toposolid";
        public const string ToposurfaceEa = "Topography";
    }
}
