/*
 * Declares a contract with a single parameterless Close method.
 */
namespace EnvTopo.Entities.RevitViewNS.MVVM.View
{
    public interface IClosebale
    {
        void Close();
    }
}
