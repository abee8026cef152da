/*
 * Declares a single public Close method for objects that can be closed.
 */
namespace InsertCivilData.Entities.Views.Misc.Components
{
    public interface ICloseable
    {
        void Close();
    }
}
