internal interface IResultProvider2
{
    /// <summary>
    /// Chooses the handler from the kind argument.
    /// </summary>
    IFailureHandler ProvideResult(Controls.TopoKind p0);
}
