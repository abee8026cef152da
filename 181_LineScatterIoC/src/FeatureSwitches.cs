internal static class FeatureSwitches
{
    /// <summary>
    /// A static switch shared by every user of this class in the process.
    /// </summary>
    public static System.Boolean IsActive = true;
}
