namespace LineScatterIoC; // the line scatter tool's own classes: other parts hold global classes of the same names
internal static class FeatureSwitches
{
    /// <summary>
    /// A static switch shared by every user of this class in the process.
    /// </summary>
    public static System.Boolean IsActive = true;
}
