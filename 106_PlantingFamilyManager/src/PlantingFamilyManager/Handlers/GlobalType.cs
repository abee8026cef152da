namespace PlantingFamilyManager.Handlers
{
    /// <summary>
    /// Whether the request loop goes on (Run) or the tool closes (Exit).
    /// </summary>
    public enum GlobalType
    {
        Run,
        Exit
    }
}
