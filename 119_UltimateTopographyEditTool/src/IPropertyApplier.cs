/// <summary>
/// Applies properties, either by default or to a name holder.
/// </summary>
internal interface IPropertyApplier
{
    void Apply();
    void ApplyTo(NameHolder nameHolder);
}
