// Stand-in for the XAML behaviors library: the base of the triggers that start a behavior's actions.
namespace Microsoft.Xaml.Behaviors
{
    public abstract class TriggerBase
    {
    }
}
