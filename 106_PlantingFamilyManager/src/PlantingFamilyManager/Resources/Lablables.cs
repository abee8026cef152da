namespace PlantingFamilyManager
{
    /// <summary>
    /// The manager's labels of detail levels and display styles, which the first commit does not hold: each text is its key.
    /// </summary>
    public static class Lablables
    {
        public static string Coarse => "Coarse";
        public static string Fine => "Fine";
        public static string HiddenLine => "HiddenLine";
        public static string Medium => "Medium";
        public static string RayTrace => "RayTrace";
        public static string Realistic => "Realistic";
        public static string Shaded => "Shaded";
        public static string Wireframe => "Wireframe";
    }
}
