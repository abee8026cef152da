/// <summary>
/// The keys of the wall arranger's prompts in its language file.
/// </summary>
internal static class MessageResources
{
    public const string SelectWalls = "msgSelectWalls";
}
