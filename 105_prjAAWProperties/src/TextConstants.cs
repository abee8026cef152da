namespace prjAAWProperties; // the wall path tool's own label: 192 holds another global TextConstants

internal static class TextConstants
{
  /// <summary>
  /// Mutable static label, shared by every caller.
  /// </summary>
  public static string DefaultLabel = "";
}
