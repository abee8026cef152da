namespace PlantingAreaSchedule; // the planting area schedule's own classes: other parts hold global classes of the same names

internal interface ITitleSetter
{
    /// <summary>
    /// Collects the lines of a run's messages; GetText returns them since the last Clear.
    /// </summary>
    void Clear();

    void AppendLine(string line);

    string GetText();
}
