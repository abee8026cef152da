namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names
/// <summary>
/// Receives a settings payload.
/// </summary>
internal interface IHandler
{
    void Handle(SettingsPayload payload);
}
