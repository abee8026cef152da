internal partial class Module1
{
  /// <summary>
  /// Empty entry point; running it does nothing and returns at once.
  /// </summary>
  private static void Main()
  {
  }
}
