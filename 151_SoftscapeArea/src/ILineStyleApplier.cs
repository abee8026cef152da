namespace SoftscapeArea; // the tool's own global classes: other parts hold global classes of the same names

/// <summary>
/// The base of LineStyleApplier, the sketch's line styles and view colours; nothing calls
/// the applier through it.
/// </summary>
internal interface ILineStyleApplier
{
}
