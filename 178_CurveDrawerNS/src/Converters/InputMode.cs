/*
 * The two ways an offset can be entered, as IPluginHost.GetOffsetMode reports it.
 */
namespace Converters
{
    internal enum InputMode : int
    {
        Graphical,
        Numerical
    }
}
