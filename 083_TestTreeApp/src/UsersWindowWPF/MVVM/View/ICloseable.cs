/*
 * Lets a caller close a view through Close without knowing its concrete window type.
 */
namespace TestTreeApp.UsersWindowWPF.MVVM.View
{
    public interface ICloseable
    {
        void Close();
    }
}
