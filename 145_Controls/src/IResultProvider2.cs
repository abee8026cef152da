namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names
internal interface IResultProvider2
{
    /// <summary>
    /// Chooses the handler from the kind argument.
    /// </summary>
    IFailureHandler ProvideResult(Controls.TopoKind p0);
}
