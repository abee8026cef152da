using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal interface IModeResolver
{
    /// <summary>
    /// Picks a creator by kind.
    /// </summary>
    IElementCreator ResolveMode(Controls.TopoKind p0);
}
