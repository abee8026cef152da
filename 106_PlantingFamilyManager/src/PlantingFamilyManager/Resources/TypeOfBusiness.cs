namespace PlantingFamilyManager
{
    /// <summary>
    /// The manager's prompt texts of the new-type window, which the first commit does not hold: each text is its key.
    /// </summary>
    public static class TypeOfBusiness
    {
        public static string EnterOrSelect => "EnterOrSelect";
    }
}
