internal class Module1
{
    private static void fn()
    {
    }
}
