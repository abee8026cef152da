internal static class TextConstants
{
  /// <summary>
  /// Mutable static label, shared by every caller.
  /// </summary>
  public static string DefaultLabel = "";
}
