using System;

namespace DorleLin.Annotations
{
  /// <summary>
  ///	Used for string.Format/AppendFormat/AppendLine and others (based on formatParameterName) in the option <b>string formatting issues</b>
  /// the parameter string containing format specifications.
  /// Example: <code>[StringFormatMethod("message")] public void ShowError(string message, params object[] args) {}</code>
  /// </summary>
  [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Delegate)]
  public sealed class StringFormatMethodAttribute : Attribute
  {
    private readonly string oj;

    /// <summary>
    /// Takes the name of the parameter that holds the format string, not the format string itself.
    /// </summary>
    public StringFormatMethodAttribute([NotNull] string formatParameterName)
    {
      oj = formatParameterName;
    }

    [NotNull]
    public string FormatParameterName => oj;
  }
}
