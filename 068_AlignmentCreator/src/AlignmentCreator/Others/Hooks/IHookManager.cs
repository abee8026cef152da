/*
 * Contract with one Register and one Unregister method for hooks.
 */
namespace AlignmentCreator.Others.Hooks;

public interface IHookManager
{
    void Register();
    void Unregister();
}
