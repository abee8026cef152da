namespace PlantMixParameterSettings.PlantMixParameterWPF
{
    /// <summary>
    /// One separator offered in the window's list; the custom entry takes the text the user types.
    /// </summary>
    public class ColumnEntry
    {
        public string Name { get; set; }

        public bool IsCustom { get; set; }
    }
}
