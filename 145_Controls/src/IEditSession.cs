/// <summary>
/// Deactivate ends the session that IsActive reports on.
/// </summary>
internal interface IEditSession
{
    bool IsActive();

    object GetState();

    void Deactivate();
}
