/*
 * Lets view models close a window without depending on the window's type.
 */
namespace MBImportTopo.MVVM.VM
{
    public interface ICloseable
    {
        // ウィンドウを閉じる
        void Close();
    }

}
