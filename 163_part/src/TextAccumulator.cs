using System.Text;

/// <summary>
/// Collects logged lines in memory; GetText returns everything appended since the last Clear.
/// </summary>
internal sealed class TextAccumulator : ILogger
{
    private StringBuilder builder = new StringBuilder();

    public void Clear() => this.builder.Clear();

    public void AppendLine(string line) => this.builder.AppendLine(line);

    public string GetText() => this.builder.ToString();
}
