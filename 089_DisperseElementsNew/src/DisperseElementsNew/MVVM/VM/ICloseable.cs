/*
 * Single-method contract for objects a caller can close.
 */
namespace DisperseElementsNew.MVVM.VM
{
    public interface ICloseable
    {
        void Close();
    }
}
