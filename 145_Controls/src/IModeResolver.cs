using Autodesk.Revit.DB;

internal interface IModeResolver
{
    /// <summary>
    /// Picks a creator by kind.
    /// </summary>
    IElementCreator ResolveMode(Controls.TopoKind p0);
}
