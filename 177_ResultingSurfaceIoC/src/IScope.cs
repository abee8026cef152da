namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names
internal interface IScope
{
    /// <summary>
    /// Begin and End are meant to be called as a pair.
    /// </summary>
    void Begin();

    void End();
}
