/// <summary>
/// State store variant that exposes the pick state as a settable Target.
/// </summary>
internal sealed class TargetHolder : StateStore
{
    #region Properties

    public PickState Target { get; set; }

    #endregion
}
