/*
 * Single-method contract that exposes Close to types in the view-model namespace.
 */
namespace DWGRCS.MVVM.VM
{
  public interface ICloseable
  {
    void Close();
  }
}
