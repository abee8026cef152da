using System.Text;

namespace PlantingAreaSchedule; // the planting area schedule's own classes: other parts hold global classes of the same names

/// <summary>
/// Collects logged lines in memory; GetText returns everything appended since the last Clear.
/// </summary>
internal sealed class TextAccumulator : ITitleSetter
{
    private StringBuilder builder = new StringBuilder();

    public void Clear() => this.builder.Clear();

    public void AppendLine(string line) => this.builder.AppendLine(line);

    public string GetText() => this.builder.ToString();
}
