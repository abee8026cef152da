namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names
internal interface IEnableState
{
    bool IsEnabled();
}
