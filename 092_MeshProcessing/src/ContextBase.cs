/// <summary>
/// The mode the editing session is in.
/// </summary>
internal interface ContextBase
{
    SessionContext Session { get; set; }
}
