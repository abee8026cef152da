/// <summary>
/// The names of the transactions that move, rebuild and remove the edit mode's arrow handles (the
/// point handles name theirs in place).
/// </summary>
internal static class TitleResources
{
    public const string MoveArrows = "Moving arrows...";
    public const string UpdateGizmoArrows = "Updating arrows...";
    public const string DeleteGizmoArrows = "Removing arrows...";
}
