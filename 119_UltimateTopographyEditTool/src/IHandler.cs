/// <summary>
/// Receives a settings payload.
/// </summary>
internal interface IHandler
{
    void Handle(SettingsPayload payload);
}
