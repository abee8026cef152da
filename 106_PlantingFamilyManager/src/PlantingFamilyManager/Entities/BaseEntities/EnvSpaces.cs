namespace PlantingFamilyManager.Entities.BaseEntities
{
    /// <summary>The blanks put between the pieces of a message.</summary>
    public static class EnvSpaces
    {
        public const string Space = " ";
    }
}
