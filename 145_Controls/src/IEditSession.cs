namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names
/// <summary>
/// Deactivate ends the session that IsActive reports on.
/// </summary>
internal interface IEditSession
{
    bool IsActive();

    object GetState();

    void Deactivate();
}
