namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names
/// <summary>
/// Applies properties, either by default or to a name holder.
/// </summary>
internal interface IPropertyApplier
{
    void Apply();
    void ApplyTo(NameHolder nameHolder);
}
