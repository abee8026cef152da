internal interface IScope
{
    /// <summary>
    /// Begin and End are meant to be called as a pair.
    /// </summary>
    void Begin();

    void End();
}
