internal partial class Module1
{
    /// <summary>
    /// Has an empty body, so calling it does nothing.
    /// </summary>
    private static void fn()
    {
    }
}
